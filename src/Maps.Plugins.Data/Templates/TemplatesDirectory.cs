/*
 * Keeps one TemplateAdapter per TileSetTemplate, mapping in both directions in the same way as the
 * project directory. It also tears adapters down when the tile layer service reports that a
 * template was removed. Records hold the template strongly and the adapter weakly, and rebuild the
 * adapter on demand. Initialize must run before removals are noticed; until then, removed
 * templates stay registered and their adapters are never notified.
 */
namespace Maps.Plugins.Data.Templates
{
    using Maps.Plugins.Data.Templates.Adapters;
    using Maps.Plugins.Data.Templates.Interfaces;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using Maps.Common.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fei.Applications.Perseus.Project;
    using Fei.Applications.Perseus.Interfaces;
    using Fei;

    /// <summary>
    /// This maintains a map between the perseus app object entities and the adapter 
    /// objects.
    /// </summary>
    internal class TemplatesDirectory : ITemplatesDirectory
    {
        private ITileLayerService tileLayerService
        {
            get
            {
                return MapsServices.GetService<ITileLayerService>();
            }
        }
        private Dictionary<TileSetTemplate, TemplateRecord> registeredTemplates = new Dictionary<TileSetTemplate, TemplateRecord>();
        public TemplatesDirectory()
        {

        }

        /// <summary>
        /// Only subscribes to the service events. Calling it twice attaches each handler twice, so
        /// a removal runs twice; the second run finds no key and does nothing.
        /// </summary>
        public void Initialize()
        {
            tileLayerService.TemplateAdded += TileLayerManager_TemplateAdded;
            tileLayerService.TemplateRemoved += TileLayerManager_TemplateRemoved;
        }

        /// <summary>
        /// Does nothing: adapters are created lazily by GetAdapter, not when a template is added.
        /// </summary>
        private void TileLayerManager_TemplateAdded(object sender, EventArgs<TileSetTemplate> e)
        {
        }

        /// <summary>
        /// The record is removed and then disabled under the registry lock. A GetAdapter call after
        /// this point therefore builds a fresh record and adapter instead of returning the
        /// destroyed one. Templates that were never registered are ignored.
        /// </summary>
        private void TileLayerManager_TemplateRemoved(object sender, EventArgs<TileSetTemplate> e)
        {
            lock (registeredTemplates)
            {
                if (registeredTemplates.ContainsKey(e.Data))
                {
                    var templateRecord = registeredTemplates[e.Data];
                    registeredTemplates.Remove(e.Data);
                    templateRecord.Disable();
                }
            }
        }

        /// <summary>
        /// The first request creates and registers a record, and later requests reuse it. After a
        /// removal the template is no longer a key, so a new adapter is made.
        /// </summary>
        public ITileSetTemplate GetAdapter(TileSetTemplate template)
        {
            lock (registeredTemplates)
            {
                TemplateRecord record;
                if (!registeredTemplates.ContainsKey(template))
                {
                    record = new TemplateRecord();
                    record.Template = template;
                    registeredTemplates.Add(template, record);
                }
                else
                {
                    record = registeredTemplates[template];
                }
                return record.TemplateAdapter;
            }
        }

        /// <summary>
        /// The lambda compares two ITileSetTemplate values, so it uses reference equality rather
        /// than TemplateAdapter's operator. Reading TemplateAdapter on each record also rebuilds
        /// any adapter that was collected.
        /// </summary>
        public TileSetTemplate GetTemplateForAdapter(ITileSetTemplate adapter)
        {
            lock (registeredTemplates)
            {
                var record = registeredTemplates.Values.FirstOrDefault(rec => rec.TemplateAdapter == adapter);
                if (record != null)
                    return record.Template;
                return null;
            }
        }

        private class TemplateRecord
        {
            private TileSetTemplate template;
            /// <summary>
            /// Assigning a different template replaces the adapter immediately; assigning the same
            /// one keeps the current adapter.
            /// </summary>
            public TileSetTemplate Template
            {
                get { return template; }
                set
                {
                    lock (syncObject)
                    {
                        if (template != value)
                        {
                            template = value;
                            templateAdapterRef.Target = CreateAdapter(template);
                        }
                    }
                }
            }
            /// <summary>
            /// Returns null until a template is set. Otherwise it returns the live adapter, or
            /// creates and stores a new one if the old one was collected.
            /// </summary>
            public ITileSetTemplate TemplateAdapter
            {
                get 
                {
                    lock (syncObject)
                    {
                        if (template == null)
                            return null;
                        var adapter = templateAdapterRef.Target as ITileSetTemplate;
                        if (adapter == null)
                        {
                            adapter = CreateAdapter(template);
                            templateAdapterRef.Target = adapter;
                        }
                        return adapter;
                    }
                }
            }

            /// <summary>
            /// Only an adapter that is still alive is told its template is gone. A collected
            /// adapter has no listeners left to inform.
            /// </summary>
            public virtual void Disable()
            {
                lock (syncObject)
                {
                    var adapter = templateAdapterRef.Target as ITileSetTemplate;
                    if (adapter != null)
                    {
                        (adapter as TemplateAdapter).TemplateDestroyed();
                    }
                }
            }

            protected virtual ITileSetTemplate CreateAdapter(TileSetTemplate template)
            {
                return new TemplateAdapter(template);
            }
            protected object syncObject = new object();
            /// <summary>
            /// Weak, so the record never keeps an adapter alive by itself.
            /// </summary>
            private WeakReference templateAdapterRef = new WeakReference(null);
        }
    }
}
