/*
 * Wraps a ProjectInfo as a read-only IProjectInfo. Each property is read from the wrapped object
 * when it is accessed, so later changes to that ProjectInfo show through the adapter.
 */
using Maps.Plugins.Interfaces.Services;
using System;
using System.Diagnostics;

namespace Maps.Plugins.Data.Projects.Adapters
{
    using Fei.Applications.Perseus.Interfaces;

    /// <summary>
    /// Makes the debugger show the display name and Guid instead of the type name.
    /// </summary>
    [DebuggerDisplay("{DisplayName}, Guid: {Guid}")]
    public class ProjectInfoAdapter : IProjectInfo
    {
        private ProjectInfo projectInfo;
        public ProjectInfoAdapter(ProjectInfo projectInfo)
        {
            this.projectInfo = projectInfo;
        }
        public string Description
        {
            get { return projectInfo.Description; }
        }
        public string DisplayName
        {
            get { return projectInfo.DisplayName; }
        }
        public Guid Guid
        {
            get { return projectInfo.Guid; }
        }
        public string FileSystemLocation
        {
            get { return projectInfo.FileSystemLocation; }
        }
    }
}
