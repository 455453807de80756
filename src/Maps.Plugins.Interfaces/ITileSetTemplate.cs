using System;
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A saved tile set setup that new tile layers can be made from.
    /// </summary>
    public interface ITileSetTemplate
    {
        Guid Guid { get; }

        string DisplayName { get; set; }

        bool IsDefault { get; set; }

        string Mode { get; set; }

        ITileLayer TileLayer { get; }

        string SerializedPluginParameters { get; set; }

        Dictionary<Guid, string> SerializedExternalPluginParameters { get; }

        object PluginParametersObject { get; set; }

        /// <summary>Parameters other plugins stored in the template, by plugin guid.</summary>
        Dictionary<Guid, object> ExternalPluginParameters { get; }

        void AddOrUpdateExternallParameters(Guid pluginGuid, object parameters);

        void RemoveExternallParameters(Guid pluginGuid);

        event EventHandler Destroyed;

        bool IsDestroyed { get; }

        bool IsFactory { get; set; }
    }
}
