// Stand-in for Perseus (host application): the project and its tile-set templates. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Fei.Applications.Common;
using Fei.Applications.Perseus.HolderManager;

namespace Fei.Applications.Perseus.Project
{
    /// <summary>
    /// A Perseus project: a layer tree (under Root) stored in a folder.
    /// </summary>
    public class PerseusProject : NotifyPropertyChanged
    {
        private HolderDefinition holderDefinition;

        public PerseusProject(string displayName, string description, string fileSystemLocation)
        {
            DisplayName = displayName;
            Description = description;
            FileSystemLocation = fileSystemLocation;
            Root = new LayerGroup { DisplayName = displayName, ProjectFileSystemPath = fileSystemLocation };
        }

        public Guid Guid { get; } = Guid.NewGuid();
        public string DisplayName { get; }
        public string Description { get; }
        public string FileSystemLocation { get; }

        /// <summary>The group at the top of the layer tree.</summary>
        public LayerGroup Root { get; }

        public HolderDefinition HolderDefinition { get { return holderDefinition; } set { SetProperty(ref holderDefinition, value); } }

        /// <summary>
        /// Renames newLayer so that no other layer of targetGroup has its name.
        /// </summary>
        public void AssignUniqueLayerName(ILayerGroup targetGroup, ILayer newLayer, bool ignoreCase)
        {
            newLayer.DisplayName = GetUniqueLayerName(targetGroup, newLayer, newLayer.DisplayName, ignoreCase);
        }

        /// <summary>
        /// The name, or the first of "name (2)", "name (3)", ... that no layer of the group but the given one has.
        /// </summary>
        public static string GetUniqueLayerName(ILayerGroup group, ILayer layer, string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            string candidate = name;
            for (int i = 2; group.Layers.Any(l => l != layer && string.Equals(l.DisplayName, candidate, comparison)); i++)
            {
                candidate = name + " (" + i + ")";
            }
            return candidate;
        }

        /// <summary>
        /// The group of the tree that holds the layer of that guid, or null.
        /// </summary>
        public ILayerGroup FindParentGroup(Guid layerGuid)
        {
            return FindParentGroup(Root, layerGuid);
        }

        private static ILayerGroup FindParentGroup(ILayerGroup group, Guid layerGuid)
        {
            foreach (ILayer layer in group.Layers)
            {
                if (layer.Guid == layerGuid)
                {
                    return group;
                }
                ILayerGroup subGroup = layer as ILayerGroup;
                ILayerGroup found = subGroup == null ? null : FindParentGroup(subGroup, layerGuid);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A stored tile layer set-up, with the parameters of the plugins that use it.
    /// </summary>
    public class TileSetTemplate : NotifyPropertyChanged
    {
        private string displayName;
        private bool isDefault;
        private string mode;
        private TileLayer tileLayer = new TileLayer();
        private string serializedPluginParameters;
        private object pluginParametersObject;
        private bool isFactory;

        public Guid Guid { get; } = Guid.NewGuid();
        public string DisplayName { get { return displayName; } set { SetProperty(ref displayName, value); } }
        public bool IsDefault { get { return isDefault; } set { SetProperty(ref isDefault, value); } }
        public string Mode { get { return mode; } set { SetProperty(ref mode, value); } }
        public TileLayer TileLayer { get { return tileLayer; } set { SetProperty(ref tileLayer, value); } }
        public string SerializedPluginParameters { get { return serializedPluginParameters; } set { SetProperty(ref serializedPluginParameters, value); } }
        public Dictionary<Guid, string> SerializedExternalPluginParameters { get; } = new Dictionary<Guid, string>();
        public Dictionary<Guid, object> ExternalPluginParameters { get; } = new Dictionary<Guid, object>();
        public bool IsFactory { get { return isFactory; } set { SetProperty(ref isFactory, value); } }

        /// <summary>
        /// The plugin's parameters; their own changes are passed on as "PluginParametersObject.&lt;name&gt;".
        /// </summary>
        public object PluginParametersObject
        {
            get { return pluginParametersObject; }
            set
            {
                INotifyPropertyChanged old = pluginParametersObject as INotifyPropertyChanged;
                if (SetProperty(ref pluginParametersObject, value))
                {
                    if (old != null)
                    {
                        old.PropertyChanged -= PluginParameters_PropertyChanged;
                    }
                    INotifyPropertyChanged now = value as INotifyPropertyChanged;
                    if (now != null)
                    {
                        now.PropertyChanged += PluginParameters_PropertyChanged;
                    }
                }
            }
        }

        public void AddOrUpdateExternallParameters(Guid pluginGuid, object parameters)
        {
            ExternalPluginParameters[pluginGuid] = parameters;
            OnPropertyChanged(nameof(ExternalPluginParameters));
        }

        public void RemoveExternallParameters(Guid pluginGuid)
        {
            if (ExternalPluginParameters.Remove(pluginGuid))
            {
                OnPropertyChanged(nameof(ExternalPluginParameters));
            }
        }

        private void PluginParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(PluginParametersObject) + "." + e.PropertyName);
        }
    }
}
