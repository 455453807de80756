/*
 * Wraps a plugin-side layer so it can be used where the project layer interface is expected. Most
 * properties read and write straight through to the wrapped layer. ParentGuid is kept on the
 * adapter itself, and a few members return fixed values or do nothing. When the wrapped layer
 * raises PropertyChanged for a forwarded property, the adapter raises it again under the same
 * name, so bindings on the adapter see changes made directly to the plugin layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fei.Applications.Common;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Data.Layers.Adapters
{
     class PluginLayerAdapter : NotifyPropertyChanged, Fei.Applications.Perseus.Project.ILayer
    {
        Maps.Plugins.Interfaces.ILayer Layer { get; set; }

         public PluginLayerAdapter(Maps.Plugins.Interfaces.ILayer layer)
         {
             Layer = layer;
             // Change relaying is set up only when the plugin layer implements
             // INotifyPropertyChanged; otherwise the adapter never raises PropertyChanged, since
             // its setters do not raise it either.
             var notifyingLayer = layer as INotifyPropertyChanged;
             if (notifyingLayer != null)
                 notifyingLayer.PropertyChanged += Layer_PropertyChanged;
         }

        void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the names below are relayed; any other name, such as Metadata or Guid, is
            // dropped. A newly forwarded property needs its own case here before listeners are
            // notified of it.
            switch (e.PropertyName)
            {
                case "DisplayName":
                    OnPropertyChanged("DisplayName");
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
                case "HiddenInTreeview":
                    OnPropertyChanged("HiddenInTreeview");
                    break;
                case "Permissions":
                    OnPropertyChanged("Permissions");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing: visibility comes only from the wrapped layer's Visible, and ParentVisible
        /// is always true.
        /// </summary>
        public void UpdateVisibilityFromParent(bool parentReallyVisible)
         {
         }

         /// <summary>
         /// The adapter's Guid is read from the plugin layer and has no setter, so assigning a new
         /// one is not supported.
         /// </summary>
         public void AssignNewGuid()
         {
             throw new NotSupportedException();
         }

         /// <summary>
         /// Stored on the adapter, not on the wrapped layer.
         /// </summary>
         public Guid ParentGuid { get; set; }

         public string DisplayName
         {
             get { return Layer.DisplayName; }
             set { Layer.DisplayName = value; }
         }

         public System.Guid Guid
         {
             get { return Layer.Guid; }
         }

         public bool IsExpanded
         {
             get { return Layer.IsExpanded; }
             set { Layer.IsExpanded = value; }
         }

         public bool IsSelected
         {
             get { return Layer.IsSelected; }
             set { Layer.IsSelected = value; }
         }

         public double Opacity
         {
             get { return Layer.Opacity; }
             set { Layer.Opacity = value; }
         }

         public bool Visible
         {
             get { return Layer.Visible; }
             set { Layer.Visible = value; }
         }

         public bool ParentVisible
         {
             get { return true; }
         }

         public bool HiddenInTreeview
         {
             get { return Layer.HiddenInTreeview; }
             set { Layer.HiddenInTreeview = value; }
         }

         public LayerPermission Permissions
         {
             get { return Layer.Permissions; }
             set { Layer.Permissions = value; }
         }

         /// <summary>
         /// Plugin layers have no project file path here: reads give an empty string and writes are
         /// discarded.
         /// </summary>
         public string ProjectFileSystemPath
         {
             get { return string.Empty; }
             set {  }
         }

         /// <summary>
         /// Returns the same dictionary reference the wrapped layer exposes, so edits through the
         /// adapter change the plugin layer's metadata.
         /// </summary>
         public IDictionary<string, string> Metadata { get { return Layer.Metadata; } }
    }
}
