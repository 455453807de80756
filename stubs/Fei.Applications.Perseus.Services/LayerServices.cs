// Stand-in for Perseus (host application): the layers manager and layer lock services. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.Linq;
using Fei.Applications.Perseus.DataServices;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces.Services;

namespace Fei.Applications.Perseus.Services
{
    /// <summary>
    /// Checks new layer names against the other layers of the layer's group in the current project.
    /// </summary>
    public class LayersManagerService : ILayersManagerService
    {
        private readonly IProjectService projectService;

        public LayersManagerService(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        public string VerifyLayerDisplayName(Maps.Plugins.Interfaces.ILayer layer, string displayName)
        {
            PerseusProject project = projectService.CurrentProject;
            ILayerGroup group = project == null ? null : project.FindParentGroup(layer.Guid);
            if (group == null)
            {
                return displayName;
            }
            ILayer projectLayer = group.Layers.First(l => l.Guid == layer.Guid);
            return PerseusProject.GetUniqueLayerName(group, projectLayer, displayName, true);
        }
    }

    /// <summary>
    /// Whether a layer is locked; the host sets IsLocked.
    /// </summary>
    public class LayerLock : ILayerLock
    {
        public bool IsLocked { get; set; }
    }

    /// <summary>
    /// The locks of the layers, by layer guid; a lock is made, unlocked, on first use.
    /// </summary>
    public class LayerLockService : ILayerLockService
    {
        private readonly Dictionary<Guid, LayerLock> locks = new Dictionary<Guid, LayerLock>();

        public LayerLock this[Guid layerGuid]
        {
            get
            {
                lock (locks)
                {
                    LayerLock layerLock;
                    if (!locks.TryGetValue(layerGuid, out layerLock))
                    {
                        layerLock = new LayerLock();
                        locks.Add(layerGuid, layerLock);
                    }
                    return layerLock;
                }
            }
        }

        ILayerLock ILayerLockService.this[Guid layerGuid] => this[layerGuid];
    }
}
