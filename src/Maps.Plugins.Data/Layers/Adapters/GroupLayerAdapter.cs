namespace Maps.Plugins.Data.Layers.Adapters
{
    using System;
    using System.Collections.Specialized;
    using System.Collections.ObjectModel;
    using Maps.Plugins.Interfaces;
    using Fei.Applications.Perseus.Base.Types;

    /// <summary>
    /// Provides an adapter layer that presents and handle layers.
    /// </summary>
    public class GroupLayerAdapter : LayerAdapter, ILayerGroup
    {
        #region Private members

        /// <summary>
        /// Layers returns this same instance, so client bindings stay valid across refreshes.
        /// </summary>
        public ReadOnlyObservableCollection<ILayer> readOnlyLayers;
        private ObservableCollection<ILayer> layers;

        /// <summary>
        /// Gets the private Layer member.
        /// </summary>
        private Fei.Applications.Perseus.Project.ILayerGroup LayerGroup
        {
            get
            {
                return Layer as Fei.Applications.Perseus.Project.ILayerGroup;
            }
        }
        #endregion Private members

        /// <summary>
        /// Initializes a new instance of the GroupLayerAdapter class.
        /// </summary>
        /// <param name="layer">The Fei layer.</param>
        public GroupLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            : base(layer)
        {
            layers = new ObservableCollection<ILayer>();
            // Clients get only this read-only view. Changes made to the private list still reach
            // them through its collection and property change events.
            readOnlyLayers = new ReadOnlyObservableCollection<ILayer>(layers);
            // The wrapped layer must implement the Perseus ILayerGroup, or LayerGroup is null and
            // this line throws. The handler stays attached until OnDestroyed removes it.
            LayerGroup.Layers.CollectionChanged += new NotifyCollectionChangedEventHandler(LayerGroup_Layers_CollectionChanged);
            RefreshLayers();
        }

        /// <summary>
        /// When the underlying layer changes, it will notify the layer adapters
        /// on which property has been changed. Here we handle the change and
        /// notify the adapter our clients according to the changed properity.
        /// </summary>
        /// <param name="sender">The Layer</param>
        /// <param name="e">The changed properity.</param>
        protected override void Layer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call forwards the common layer properties; only the group-specific names
            // are handled here.
            base.Layer_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "PluginGuid":
                    OnPropertyChanged("PluginGuid");
                    break;
                case "MetaDataLocation":
                    OnPropertyChanged("MetaDataLocation");
                    break;
                default:
                    break;
            }
        }

        #region ILayerPluginInfo Members

        /// <summary>
        /// Gets or sets the unique Guid of the plugin DLL that created this layer.
        /// </summary>
        public Guid PluginGuid
        {
            get
            {
                return this.LayerGroup.PluginGuid;
            }
            set
            {
                this.LayerGroup.PluginGuid = value;
            }
        }

        #endregion

        #region ILayerGroup Members

        /// <summary>
        /// Gets the location of the metadata of this layer group.
        /// </summary>
        /// <value>The metadata location.</value>
        public string MetaDataLocation
        {
            get
            {
                return LayerGroup.MetaDataLocation;
            }
        }

        public string ProjectFileSystemPath { get { return LayerGroup.ProjectFileSystemPath;} }
        /// <summary>
        /// Gets the layer list for this layer group.
        /// </summary>
        /// <value>The layer list.</value>
        public ReadOnlyObservableCollection<ILayer> Layers
        {
            get { return readOnlyLayers; }
        }

        private void LayerGroup_Layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshLayers();
        }

        protected override void OnDestroyed()
        {
            // Detach from the group's collection before base.OnDestroyed raises Destroyed, so no
            // refresh runs on a destroyed adapter.
            LayerGroup.Layers.CollectionChanged -= new NotifyCollectionChangedEventHandler(LayerGroup_Layers_CollectionChanged);
            base.OnDestroyed();
        }

        /// <summary>
        /// Rebuilds the whole list on any change to the group, whatever the change was. Subscribers
        /// see one Reset followed by one Add per child, in the group's order. Each child gets a new
        /// adapter instance. Because adapters compare by wrapped layer, the new ones still equal
        /// the ones they replace.
        /// </summary>
        private void RefreshLayers()
        {
            this.layers.Clear();
            foreach (Fei.Applications.Perseus.Project.ILayer layer in LayerGroup.Layers)
            {
                ILayer layerAdapter =  Maps.Plugins.Data.Adapters.CreateAdapter(layer);
                layers.Add(layerAdapter);
            }
        }

        #endregion
    }
}
