using System;
using System.Collections.Generic;

namespace Maps.Common.Services
{
    /// <summary>
    /// The services the host application registers for the plugins' data layer.
    /// </summary>
    public static class MapsServices
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the service the host provides for <typeparamref name="T"/>, replacing an earlier one.
        /// </summary>
        public static void Register<T>(T service)
        {
            lock (services)
            {
                services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// Gets the registered service of type <typeparamref name="T"/>, or null when none is registered.
        /// </summary>
        public static T GetService<T>()
        {
            lock (services)
            {
                object service;
                return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
            }
        }
    }

    /// <summary>
    /// Runs actions on the host application's UI thread.
    /// </summary>
    public interface IDispatcherService
    {
        void Invoke(Action action);
    }
}
