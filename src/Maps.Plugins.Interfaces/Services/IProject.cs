using System;

namespace Maps.Plugins.Interfaces.Services
{
    /// <summary>
    ///     The open project, as plugins see it.
    /// </summary>
    public interface IProject
    {
        string DisplayName { get; }

        Guid Guid { get; }

        string Description { get; }

        string FileSystemLocation { get; }

        /// <summary>Gives newLayer a name that is unique within targetGroup.</summary>
        void AssignUniqueLayerName(ILayerGroup targetGroup, ILayer newLayer);

        IHolderInfo Holder { get; }

        void SetHolder(Guid holderGuid);
    }

    /// <summary>
    ///     Summary of a known project (open or not).
    /// </summary>
    public interface IProjectInfo
    {
        string DisplayName { get; }

        Guid Guid { get; }

        string Description { get; }

        string FileSystemLocation { get; }
    }
}
