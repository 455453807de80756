namespace Maps.Plugins.Data.Layers.Adapters
{
    using Fei.Applications.Common;
    using Maps.Plugins.DataTypes;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Provides an adapter layer that presents and handle layers.
    /// </summary>
    public class LayerAdapter : NotifyPropertyChanged, ILayer, IEquatable<Fei.Applications.Perseus.Project.ILayer>, IEquatable<ILayer>
    {
        #region Private members

        /// <summary>
        /// While the layers are constant objects, it is possible to remove a layer and add
        /// it again (well, maybe not in the current version, but in the near future that
        /// will certainly be possible). When an adapter is connected to a layer object,
        /// whenever the layer is removed, the adapter should be made aware of this, and
        /// notify all the concern objects that this adapter is obsolete. Since we do not know
        /// which objects use (i.e. own) the adapter, we save it behind a weak reference.
        /// </summary>
        private bool layerDestroyed;

        /// <summary>
        /// A weak reference to the layer. Since this reference likes in the adapter
        /// that is owned by an object external to Perseus, we cannot rely on that
        /// to really own the layer, hence we chosen a weak reference.
        /// </summary>
        private WeakReference layerRef;

        /// <summary>
        /// The layer's hash code, kept as the layer may be collected while the adapter lives.
        /// </summary>
        private readonly int hashCode;

        /// <summary>
        /// Gets ILayersManagerService service
        /// </summary>
        protected ILayersManagerService layersManagerService
        {
            get
            {
                // The service is resolved on every access and never cached.
                return Maps.Common.Services.MapsServices.GetService<ILayersManagerService>();
            }
        }
        #endregion Private members

        /// <summary>
        /// Initializes a new instance of the LayerAdapter class.
        /// </summary>
        /// <param name="layer">The Fei layer.</param>
        public LayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
        {
            layerDestroyed = false;
            // Only a weak reference is held, so the adapter does not keep the layer alive. The
            // layer's PropertyChanged subscription below does keep this adapter alive until
            // OnDestroyed detaches it.
            layerRef = new WeakReference(layer);
            // The hash is captured now so it stays stable after the weak target is collected.
            // Adapters over the same layer hash alike, which matches Equals.
            hashCode = layer.GetHashCode();
            layer.PropertyChanged += this.Layer_PropertyChanged;
        }

        /// <summary>
        /// Gets the private Layer member.
        /// </summary>
        public Fei.Applications.Perseus.Project.ILayer Layer
        {
            get
            {
                // Returns null once the layer has been collected. The forwarding members below
                // dereference it without a check.
                return (Fei.Applications.Perseus.Project.ILayer)layerRef.Target;
            }
        }

        #region ILayer Members

        /// <summary>
        /// Gets or sets a string name that might be displayed to the user (as
        /// in User Interface) to describe this layer. Layers that are instances
        /// of file format (i.e. layers created from file) returns file name and
        /// extension. Thus user can rename layer according to his own needs.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Layer.DisplayName;
            }
            set
            {
                // The service is consulted only when the name actually changes. Setting the
                // current name again raises nothing.
                if (Layer.DisplayName != value)
                {
                    // The service may return a name other than the one requested, and that
                    // returned name is what gets stored.
                    string displayName = layersManagerService.VerifyLayerDisplayName(this, value);
                    Layer.DisplayName = displayName;
                }
            }
        }

        /// <summary>
        /// Gets a Guid that can be used as unique id to enable tracking and referencing this
        /// Layer later on.
        /// </summary>
        public Guid Guid { get { return Layer.Guid; } }

        /// <summary>
        /// Gets or sets a value indicating whether to expand the current layer node (as visualized in TreeView).
        /// This might be used to present layers that have a hierarchical structure.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return Layer.IsExpanded;
            }
            set
            {
                Layer.IsExpanded = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user has selected this layer or not.
        /// For example, this might be used to indicate that a user has selected this layer to do
        /// specific actions on it.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return Layer.IsSelected;
            }
            set
            {
                Layer.IsSelected = value;
            }
        }

        /// <summary>
        /// Gets or sets a value representing the relative opacity of this layer. This
        /// value might be used to create visualization where some layers are overlaid
        /// with different transparency levels.
        /// </summary>
        public Double Opacity
        {
            get
            {
                return Layer.Opacity;
            }
            set
            {
                Layer.Opacity = value;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this layer is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return Layer.Visible;
            }
            set
            {
                Layer.Visible = value;
            }
        }


        /// <summary>
        /// Gets a value indicating this layer is visible according to
        /// parent layers visibility.
        /// </summary>
        public bool ParentVisible
        {
            get { return Layer.ParentVisible; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this layer is hidden in the tree view or not.
        /// </summary>
        public bool HiddenInTreeview
        {
            get
            {
                return Layer.HiddenInTreeview;
            }
            set
            {
                Layer.HiddenInTreeview = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the layer has been destroyed or not.
        /// </summary>
        public bool IsDestroyed
        {
            get
            {
                return layerDestroyed;
            }
        }

        /// <summary>
        /// Destroyed event notify the owner of this layer when it is destroyed (i.e. removed).
        /// </summary>
        public event EventHandler Destroyed;

        /// <summary>
        /// Gets or sets a value representing operations permissions for the layer.
        /// </summary>
        public LayerPermission Permissions
        {
            get
            {
                return Layer.Permissions;
            }
            set
            {
                Layer.Permissions = value;
            }
        }

        /// <summary>
        /// DisplayNameChanged notify the clients when display name changed.
        /// </summary>
        public event System.EventHandler DisplayNameChanged;

        /// <summary>
        /// Gets the metadata for this layer.
        /// </summary>
        public IDictionary<string, string> Metadata
        {
            get
            {
                return Layer.Metadata;
            }
        }
        #endregion ILayer Members

        /// <summary>
        /// When the underlying layer changes, it will notify the layer adapters
        /// on which property has been changed. Here we handle the change and
        /// notify the adapter our clients according to the changed properity.
        /// </summary>
        /// <param name="sender">The Layer</param>
        /// <param name="e">The changed properity.</param>
        protected virtual void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each underlying property is re-raised under the same name on the adapter. Properties
            // not listed here, such as Guid and Metadata, raise no notification from the adapter.
            switch (e.PropertyName)
            {
                case "DisplayName":
                    OnPropertyChanged("DisplayName");
                    // Raised after PropertyChanged, so handlers of either event already see the
                    // new name.
                    DisplayNameChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case "IsExpanded":
                    OnPropertyChanged("IsExpanded");
                    break;
                case "IsSelected":
                    OnPropertyChanged("IsSelected");
                    break;
                case "Opacity":
                    OnPropertyChanged("Opacity");
                    break;
                case "Visible":
                    OnPropertyChanged("Visible");
                    break;
                case "ParentVisible":
                    OnPropertyChanged("ParentVisible");
                    break;
                case "HiddenInTreeview":
                    OnPropertyChanged("HiddenInTreeview");
                    break;
                case "Permissions":
                    OnPropertyChanged("Permissions");
                    break;
            }
        }

        /// <summary>
        /// When a layer is no longer valid (e.g. the user removed it), we need
        /// to let all all the object that are using this adapter know about it
        /// and update that this layer is not valid any longer.
        /// </summary>
        public void LayerDestroyed()
        {
            // The flag is set before OnDestroyed, so Destroyed handlers already read IsDestroyed
            // as true.
            layerDestroyed = true;
            OnDestroyed();
        }

        /// <summary>
        /// Called when the underlying layer is destroyed (i.e. removed and not useable any longer)
        /// </summary>
        protected virtual void OnDestroyed()
        {
            // Read the weak target once into a local, so it cannot be collected between the null
            // check and the unsubscribe.
            Fei.Applications.Perseus.Project.ILayer layer = Layer;
            if (layer != null)
            {
                // Removing this handler drops the strong reference the layer's event holds to the
                // adapter.
                layer.PropertyChanged -= Layer_PropertyChanged;
            }
            Destroyed?.Invoke(this, EventArgs.Empty);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Any object that is not a LayerAdapter becomes null here and compares unequal.
            return Equals(obj as LayerAdapter);
        }

        public bool Equals(ILayer other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            LayerAdapter layerAdapter = other as LayerAdapter;
            if (ReferenceEquals(layerAdapter, null))
            {
                return false;
            }
            // Two adapters are equal when they wrap the same layer instance. If both targets have
            // been collected, both sides are null and the adapters compare equal.
            return ReferenceEquals(layerAdapter.Layer, this.Layer);
        }

        public bool Equals(Fei.Applications.Perseus.Project.ILayer layer)
        {
            if (ReferenceEquals(layer, null))
            {
                return false;
            }
            // Lets an adapter be compared directly with a raw Perseus layer.
            return ReferenceEquals(this.Layer, layer);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public static bool operator ==(LayerAdapter x, ILayer y)
        {
            // A reference check that also makes two nulls equal. The right operand is typed
            // ILayer, so any adapter or layer interface can be compared.
            if (x as object == y as object)
            {
                return true;
            }
            if (x as object == null)
            {
                return false;
            }
            return x.Equals(y);
        }

        public static bool operator !=(LayerAdapter x, ILayer y)
        {
            return !(x == y);
        }
    }
}
