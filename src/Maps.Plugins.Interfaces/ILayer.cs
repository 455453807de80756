using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer of a project, as plugins see it.
    /// </summary>
    public interface ILayer
    {
        string DisplayName { get; set; }

        Guid Guid { get; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        double Opacity { get; set; }

        bool Visible { get; set; }

        /// <summary>True when the parent layers are visible.</summary>
        bool ParentVisible { get; }

        bool HiddenInTreeview { get; set; }

        /// <summary>True once the layer has been removed from the project.</summary>
        bool IsDestroyed { get; }

        event EventHandler Destroyed;

        LayerPermission Permissions { get; set; }

        event EventHandler DisplayNameChanged;

        IDictionary<string, string> Metadata { get; }
    }

    /// <summary>
    ///     A layer that holds child layers.
    /// </summary>
    public interface ILayerGroup : ILayer
    {
        /// <summary>Guid of the plugin that created this layer.</summary>
        Guid PluginGuid { get; set; }

        string MetaDataLocation { get; }

        string ProjectFileSystemPath { get; }

        ReadOnlyObservableCollection<ILayer> Layers { get; }
    }
}
