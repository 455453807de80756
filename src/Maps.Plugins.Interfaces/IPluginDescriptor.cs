using System;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     Describes a plugin.
    /// </summary>
    public interface IPluginDescriptor
    {
        Guid PluginGuid { get; }
    }
}
