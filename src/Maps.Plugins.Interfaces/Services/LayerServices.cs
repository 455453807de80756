using System;

namespace Maps.Plugins.Interfaces.Services
{
    /// <summary>
    ///     Checks layer names.
    /// </summary>
    public interface ILayersManagerService
    {
        /// <summary>Returns the name the layer may take in place of displayName.</summary>
        string VerifyLayerDisplayName(ILayer layer, string displayName);
    }

    /// <summary>
    ///     Gives the lock state of the layers.
    /// </summary>
    public interface ILayerLockService
    {
        ILayerLock this[Guid layerGuid] { get; }
    }

    /// <summary>
    ///     The lock state of one layer.
    /// </summary>
    public interface ILayerLock
    {
        bool IsLocked { get; }
    }
}
