// Stand-in for Perseus (host application): the project model's layer tree. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Fei.Applications.Common;
using Maps.Plugins.DataTypes;

namespace Fei.Applications.Perseus.Project
{
    public interface ILayer : INotifyPropertyChanged
    {
        void UpdateVisibilityFromParent(bool parentReallyVisible);
        void AssignNewGuid();
        Guid ParentGuid { get; set; }
        string DisplayName { get; set; }
        Guid Guid { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        double Opacity { get; set; }
        bool Visible { get; set; }
        bool ParentVisible { get; }
        bool HiddenInTreeview { get; set; }
        LayerPermission Permissions { get; set; }
        string ProjectFileSystemPath { get; set; }
        IDictionary<string, string> Metadata { get; }
    }

    public interface ILayerGroup : ILayer
    {
        ObservableCollection<ILayer> Layers { get; }
        Guid PluginGuid { get; set; }
        string MetaDataLocation { get; }
    }

    public interface IVisibleLayer : ILayerGroup
    {
    }

    /// <summary>
    /// A plain layer of the project tree.
    /// </summary>
    public class Layer : NotifyPropertyChanged, ILayer
    {
        private Guid guid = Guid.NewGuid();
        private Guid parentGuid;
        private string displayName;
        private bool isExpanded;
        private bool isSelected;
        private double opacity = 1.0;
        private bool visible = true;
        private bool parentVisible = true;
        private bool hiddenInTreeview;
        private LayerPermission permissions = LayerPermission.Rename | LayerPermission.Move | LayerPermission.Delete;
        private string projectFileSystemPath;

        public void UpdateVisibilityFromParent(bool parentReallyVisible)
        {
            SetProperty(ref parentVisible, parentReallyVisible, nameof(ParentVisible));
        }

        public void AssignNewGuid()
        {
            SetProperty(ref guid, Guid.NewGuid(), nameof(Guid));
        }

        public Guid Guid => guid;
        public bool ParentVisible => parentVisible;
        public IDictionary<string, string> Metadata { get; } = new Dictionary<string, string>();

        public Guid ParentGuid { get { return parentGuid; } set { SetProperty(ref parentGuid, value); } }
        public string DisplayName { get { return displayName; } set { SetProperty(ref displayName, value); } }
        public bool IsExpanded { get { return isExpanded; } set { SetProperty(ref isExpanded, value); } }
        public bool IsSelected { get { return isSelected; } set { SetProperty(ref isSelected, value); } }
        public double Opacity { get { return opacity; } set { SetProperty(ref opacity, value); } }
        public bool Visible { get { return visible; } set { SetProperty(ref visible, value); } }
        public bool HiddenInTreeview { get { return hiddenInTreeview; } set { SetProperty(ref hiddenInTreeview, value); } }
        public LayerPermission Permissions { get { return permissions; } set { SetProperty(ref permissions, value); } }
        public string ProjectFileSystemPath { get { return projectFileSystemPath; } set { SetProperty(ref projectFileSystemPath, value); } }
    }

    /// <summary>
    /// The members LayerGroup and VisibleLayerBase share as layer groups.
    /// </summary>
    public abstract class LayerGroupBase : Layer, ILayerGroup
    {
        private Guid pluginGuid;
        private string metaDataLocation;

        public ObservableCollection<ILayer> Layers { get; } = new ObservableCollection<ILayer>();
        public Guid PluginGuid { get { return pluginGuid; } set { SetProperty(ref pluginGuid, value); } }
        public string MetaDataLocation { get { return metaDataLocation; } set { SetProperty(ref metaDataLocation, value); } }
    }

    /// <summary>
    /// A folder of layers. No other layer class derives from it.
    /// </summary>
    public class LayerGroup : LayerGroupBase
    {
    }

    /// <summary>
    /// The layer of a sample holder.
    /// </summary>
    public class HolderLayer : Layer, Maps.Plugins.Interfaces.IHolderInfo
    {
        private Guid holderGuid;

        public Guid HolderGuid { get { return holderGuid; } set { SetProperty(ref holderGuid, value); } }
    }

    /// <summary>
    /// A fiducial of a sample holder.
    /// </summary>
    public class FiducialInfo : Maps.Plugins.Interfaces.IFiducialInfo
    {
        public FiducialInfo(Guid fiducialGuid)
        {
            FiducialGuid = fiducialGuid;
        }

        public Guid FiducialGuid { get; }
    }
}
