// Stand-in for Perseus (host application): the property-change base class. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Fei.Applications.Common
{
    /// <summary>
    /// Base class of the objects that raise <see cref="INotifyPropertyChanged.PropertyChanged"/>.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Passes on a change "Own.Nested" of an object held by <paramref name="ownProperty"/>,
        /// as long as <paramref name="nestedSource"/> still gives that object.
        /// </summary>
        protected void ForwardNestedPropertyChanged(PropertyChangedEventArgs e, Func<object> nestedSource, Expression<Func<object>> ownProperty)
        {
            Expression body = ownProperty.Body;
            UnaryExpression conversion = body as UnaryExpression;
            if (conversion != null)
            {
                body = conversion.Operand;
            }
            string prefix = ((MemberExpression)body).Member.Name + ".";
            if (e.PropertyName != null && e.PropertyName.StartsWith(prefix, StringComparison.Ordinal) && nestedSource() != null)
            {
                OnPropertyChanged(e.PropertyName);
            }
        }
    }
}
