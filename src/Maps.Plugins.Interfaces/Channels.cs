using System;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     Information on one focus plane of a layer.
    /// </summary>
    public interface IPlaneInfo
    {
    }

    /// <summary>
    ///     One channel of a multi-channel layer.
    /// </summary>
    public interface IChannelDefinition
    {
    }

    /// <summary>
    ///     A group of channels of a multi-channel layer.
    /// </summary>
    public interface IChannelGroup
    {
        Guid Guid { get; }
    }

    /// <summary>
    ///     The size of a field of view.
    /// </summary>
    public interface IFovRectangle
    {
        LengthValue Width { get; }

        LengthValue Height { get; }
    }
}
