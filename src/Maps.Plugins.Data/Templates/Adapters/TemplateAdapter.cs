/*
 * Wraps a TileSetTemplate for plugins as an ITileSetTemplate. Reads and writes are forwarded to
 * the template, and the template's change notifications are re-raised under the adapter's own
 * property names. The template is held only through a WeakReference, so Template returns null once
 * it has been collected. Equality and hashing follow the wrapped template rather than the adapter
 * instance. TemplateDestroyed is the teardown step: it marks the adapter, detaches from the
 * template and raises Destroyed.
 */
namespace Maps.Plugins.Data.Templates.Adapters
{
    using Fei.Applications.Common;
    using Fei.Applications.Perseus.Project;
    using Maps.Plugins.Interfaces;
    using System;
    using System.Collections.Generic;

    public class TemplateAdapter : NotifyPropertyChanged, ITileSetTemplate, IEquatable<TileSetTemplate>, IEquatable<ITileSetTemplate>
    {
        private WeakReference templateRef;
        /// <summary>
        /// Captured at construction, so the hash stays fixed even after the weak reference clears,
        /// and the adapter can still be found in hashed collections.
        /// </summary>
        private readonly int hashCode;
        public TemplateAdapter(TileSetTemplate template)
        {
            IsDestroyed = false;
            templateRef = new WeakReference(template);
            hashCode = template.GetHashCode();
            // This subscription makes the template hold a reference to the adapter. The adapter
            // therefore stays alive at least as long as the template, until OnDestroyed removes
            // the handler.
            template.PropertyChanged += this.Template_PropertyChanged;
        }

        /// <summary>
        /// Only the names in the switch are re-raised; others, such as Mode or IsFactory, raise
        /// nothing here. Every event, matched or not, still goes on to
        /// ForwardNestedPropertyChanged.
        /// </summary>
        private void Template_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Guid":
                    OnPropertyChanged(nameof(Guid));
                    break;
                case "DisplayName":
                    OnPropertyChanged(nameof(DisplayName));
                    break;
                case "IsDefault":
                    OnPropertyChanged(nameof(IsDefault));
                    break;
                case "TileLayer":
                    OnPropertyChanged(nameof(TileLayer));
                    break;
                case "SerializedPluginParameters":
                    OnPropertyChanged(nameof(SerializedPluginParameters));
                    break;
                case "SerializedExternalPluginParameters":
                    OnPropertyChanged(nameof(SerializedExternalPluginParameters));
                    break;
                case "ExternalPluginParameters":
                    OnPropertyChanged(nameof(ExternalPluginParameters));
                    break;
                case "PluginParametersObject":
                    OnPropertyChanged(nameof(PluginParametersObject));
                    break;
            }
            // The sender is cast directly, so an event raised by anything other than a
            // TileSetTemplate throws InvalidCastException.
            var template = (TileSetTemplate)sender;
            ForwardNestedPropertyChanged(e, () => template.PluginParametersObject, () => this.PluginParametersObject);
        }

        /// <summary>
        /// IsDestroyed is set before OnDestroyed runs, so Destroyed handlers already see it as
        /// true.
        /// </summary>
        public void TemplateDestroyed()
        {
            IsDestroyed = true;
            OnDestroyed();
        }

        /// <summary>
        /// If the template has already been collected, there is nothing to unsubscribe from, but
        /// Destroyed is still raised.
        /// </summary>
        protected virtual void OnDestroyed()
        {
            var template = Template;
            if (template != null)
            {
                template.PropertyChanged -= this.Template_PropertyChanged;
            }
            Destroyed?.Invoke(this, EventArgs.Empty);
        }

        public TileSetTemplate Template { get { return templateRef.Target as TileSetTemplate; } }
        /// <summary>
        /// Each forwarding property resolves Template again on every access, instead of keeping a
        /// strong copy.
        /// </summary>
        public Guid Guid { get { return Template.Guid; } }

        public string DisplayName
        {
            get { return Template.DisplayName; }
            set { Template.DisplayName = value; }
        }
        public bool IsDefault
        {
            get { return Template.IsDefault; }
            set { Template.IsDefault = value; }
        }

        public string Mode
        {
            get { return Template.Mode; }
            set { Template.Mode = value; }
        }

        public ITileLayer TileLayer
        {
            // Each read passes the template's current tile layer through Adapters.CreateAdapter.
            get { return Maps.Plugins.Data.Adapters.CreateAdapter(Template.TileLayer); }
        }

        public string SerializedPluginParameters
        {
            get { return Template.SerializedPluginParameters; }
            set { Template.SerializedPluginParameters = value; }
        }
        public Dictionary<Guid, string> SerializedExternalPluginParameters
        {
            get { return Template.SerializedExternalPluginParameters; }
        }
        public object PluginParametersObject
        {
            get { return Template.PluginParametersObject; }
            set { Template.PluginParametersObject = value; }
        }

        public Dictionary<Guid, object> ExternalPluginParameters
        {
            get { return Template.ExternalPluginParameters; }
        }

        public void AddOrUpdateExternallParameters(Guid pluginGuid, object parameters)
        {
            Template.AddOrUpdateExternallParameters(pluginGuid, parameters);
        }

        public void RemoveExternallParameters(Guid pluginGuid)
        {
            Template.RemoveExternallParameters(pluginGuid);
        }

        public event EventHandler Destroyed;
        public bool IsDestroyed { get; private set; }
        public bool IsFactory { get { return Template.IsFactory;  } set { Template.IsFactory = value; } }
        #region object overrides
        /// <summary>
        /// True only for another TemplateAdapter whose Template compares equal with ==. A raw
        /// TileSetTemplate passed as object returns false here; Equals(TileSetTemplate) handles
        /// that case.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            var adapter = obj as TemplateAdapter;
            if (ReferenceEquals(adapter, null))
                return false;
            return adapter.Template == this.Template;
        }
        /// <summary>
        /// The same rule as Equals(object), reached through the interface. Any ITileSetTemplate
        /// that is not a TemplateAdapter is unequal.
        /// </summary>
        public bool Equals(ITileSetTemplate other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            var adapter = other as TemplateAdapter;
            if (ReferenceEquals(adapter, null))
                return false;
            return adapter.Template == this.Template;
        }
        /// <summary>
        /// Lets an adapter be matched directly against the template object it wraps.
        /// </summary>
        public bool Equals(TileSetTemplate other)
        {
            if (other == null)
                return false;
            return this.Template == other;
        }
        /// <summary>
        /// Returns the template's hash taken at construction, which agrees with the equality rules
        /// above while the template is unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            return hashCode;
        }
        #endregion
        #region operator overloads
        /// <summary>
        /// Chosen only when the left operand is statically a TemplateAdapter. With both operands
        /// typed as ITileSetTemplate, C# uses plain reference equality instead. ReferenceEquals
        /// covers both-null and same-instance; otherwise Equals(ITileSetTemplate) decides.
        /// </summary>
        public static bool operator ==(TemplateAdapter x, ITileSetTemplate y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (ReferenceEquals(x, null))
                return false;
            return x.Equals(y);
        }
        public static bool operator !=(TemplateAdapter x, ITileSetTemplate y)
        {
            return !(x == y);
        }
        #endregion

    }
}
