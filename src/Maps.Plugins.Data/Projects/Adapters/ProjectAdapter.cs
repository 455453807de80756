/*
 * Exposes a PerseusProject to plugins through the IProject interface. Reads pass straight through
 * to the wrapped project, and layer adapters are turned back into their underlying project layers
 * before a call is handed on. SetHolder looks the holder up on the calling thread and then assigns
 * it to the project through the dispatcher service.
 */
namespace Maps.Plugins.Data.Projects.Adapters
{
    using Fei.Applications.Perseus.HolderManager;
    using Fei.Applications.Perseus.Project;
    using Maps.Common.Services;
    using Maps.Plugins.Data;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using System;

    internal class ProjectAdapter : IProject
    {
        /// <summary>
        /// Resolved from MapsServices on every access, so each call uses whatever service is
        /// registered at that moment.
        /// </summary>
        private IHolderManagerService HolderManagerService
        {
            get
            {
                return MapsServices.GetService<IHolderManagerService>();
            }
        }
        private IDispatcherService DispatcherService
        {
            get
            {
                return MapsServices.GetService<IDispatcherService>();
            }
        }
        private PerseusProject PerseusProject { get; set; }
        public ProjectAdapter(PerseusProject perseusProject)
        {
            PerseusProject = perseusProject;
        }
        public string DisplayName
        {
            get { return PerseusProject.DisplayName; }
        }
        public Guid Guid
        {
            get { return PerseusProject.Guid; }
        }
        public string Description
        {
            get { return PerseusProject.Description; }
        }
        public string FileSystemLocation
        {
            get { return PerseusProject.FileSystemLocation; }
        }
        /// <summary>
        /// Both arguments are mapped back to their wrapped objects through
        /// Adapters.GetLayerForAdapter. The group result is cast with as, so a layer that is not a
        /// project ILayerGroup reaches the project as null.
        /// </summary>
        public void AssignUniqueLayerName(Maps.Plugins.Interfaces.ILayerGroup targetGroup, Maps.Plugins.Interfaces.ILayer newLayer)
        {
            PerseusProject.AssignUniqueLayerName(Adapters.GetLayerForAdapter(targetGroup) as Fei.Applications.Perseus.Project.ILayerGroup, Adapters.GetLayerForAdapter(newLayer),true);
        }
        public IHolderInfo Holder
        {
            get
            {
                return PerseusProject.HolderDefinition;
            }
        }

        /// <summary>
        /// If holderGuid is not among the available holders, holderDefinition stays null, and the
        /// project's holder is cleared rather than the call failing.
        /// </summary>
        public void SetHolder(Guid holderGuid)
        {
            HolderDefinition holderDefinition = null;
            if (HolderManagerService.GetHolderManager().AvailableHolders.ContainsKey(holderGuid))
            {
                holderDefinition = HolderManagerService.GetHolderManager().AvailableHolders[holderGuid];
            }
            // Only the assignment goes through the dispatcher. The holder lookup above has already
            // run on the caller's thread.
            DispatcherService.Invoke(new Action(() =>
            {
                PerseusProject.HolderDefinition = holderDefinition;
            }));
        }
    }
}
