/*
 * Translates between the application's project, layer, tile and template objects and the
 * plugin-facing interfaces, in both directions. Every conversion passes null through as null.
 * Otherwise it asks one of three static directory objects to find or build the counterpart. Which
 * directory is used is decided by a factory delegate read on each call, so SetUpDirectories can
 * send all conversions to other directory implementations, and ResetDirectories or
 * ResetLayerDirectory restores the shared defaults. Initialize prepares the layers and templates
 * directories before use.
 */
using Fei.Applications.Common;
using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.Interfaces;
using Fei.Types;
using Maps.Common.Services;
using Maps.Plugins.Data.Layers.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using System;
using Maps.Plugins.Data.Templates.Interfaces;
using Maps.Plugins.Data.Projects.Interfaces;
using Maps.Plugins.Data.Layers.Adapters;

namespace Maps.Plugins.Data
{
    using Layers;
    using Templates;
    using Projects;
    using Layers.Adapters;
    public class Adapters
    {
        /// <summary>
        /// Single default instances, created once and shared by every caller until a replacement
        /// factory is installed.
        /// </summary>
        private static readonly ILayersDirectory defaultLayersDirectory = new LayersDirectory();
        private static readonly ITemplatesDirectory defaultTemplatesDirectory = new TemplatesDirectory();
        private static readonly IProjectsDirectory defaultProjectsDirectory = new ProjectsDirectory();

        /// <summary>
        /// Each conversion calls this factory afresh through the property below, so a factory that
        /// returns a new object per call gives each conversion its own directory.
        /// </summary>
        private static Func<ILayersDirectory> layersDirectoryCreation = () => defaultLayersDirectory;

        private static ILayersDirectory layersDirectory
        {
            get { return layersDirectoryCreation(); }
        }

        private static Func<ITemplatesDirectory> templatesDirectoryCreation = () => defaultTemplatesDirectory;

        private static ITemplatesDirectory templatesDirectory
        {
            get { return templatesDirectoryCreation(); }
        }

        private static Func<IProjectsDirectory> projectsDirectoryCreation = () => defaultProjectsDirectory;

        private static IProjectsDirectory projectsDirectory
        {
            get { return projectsDirectoryCreation(); }
        }

        /// <summary>
        /// Replaces all three factories at once. The delegates are stored as given and, because the
        /// fields are static, affect every later conversion in the process.
        /// </summary>
        public static void SetUpDirectories(Func<ILayersDirectory> newLayersDirectoryCreation, Func<ITemplatesDirectory> newTemplatesDirectoryCreation, Func<IProjectsDirectory> newProjectsDirectoryCreation)
        {
            layersDirectoryCreation = newLayersDirectoryCreation;
            templatesDirectoryCreation = newTemplatesDirectoryCreation;
            projectsDirectoryCreation = newProjectsDirectoryCreation;
        }

        /// <summary>
        /// Points the factories back at the default instances; ResetLayerDirectory reaches the same
        /// state through SetUpDirectories.
        /// </summary>
        public static void ResetDirectories()
        {
            layersDirectoryCreation = () => defaultLayersDirectory;
            templatesDirectoryCreation = () => defaultTemplatesDirectory;
            projectsDirectoryCreation = () => defaultProjectsDirectory;
        }

        /// <summary>
        /// Instance method acting on static state: it initializes whichever layers and templates
        /// directories the current factories return, and the projects directory is not initialized
        /// here.
        /// </summary>
        public void Initialize()
        {
            layersDirectory.Initialize();
            templatesDirectory.Initialize();
        }

        /// <summary>
        /// No lookup is made, because the holder and fiducial objects already implement the plugin
        /// interfaces and are returned as they are.
        /// </summary>
        public static IHolderInfo CreateAdapter(HolderLayer holder)
        {
            return holder;
        }

        public static IFiducialInfo CreateAdapter(FiducialInfo fiducial)
        {
            return fiducial;
        }
        public static IProject CreateAdapter(PerseusProject perseusProject)
        {
            if (perseusProject == null)
                return null;
            return projectsDirectory.GetAdapter(perseusProject);
        }
        public static PerseusProject GetProjectFromAdapter(IProject project)
        {
            if (project == null)
                return null;
            return projectsDirectory.GetProjectForAdapter(project);
        }
        /// <summary>
        /// Prefers the original application layer if the directory knows this adapter, and
        /// otherwise wraps the plugin layer in a new PluginLayerAdapter, so the result is never
        /// null for a non-null input.
        /// </summary>
        public static Fei.Applications.Perseus.Project.ILayer CreateAdapter(Maps.Plugins.Interfaces.ILayer layer)
        {
            if (layer == null)
                return null;

            var perseusLayer = layersDirectory.GetLayerForAdapter(layer);
            if (perseusLayer != null)
                return perseusLayer;

            return new PluginLayerAdapter(layer);
        }

        public static ITile CreateAdapter(TileData tile)
        {
            if (tile == null)
                return null;
            return layersDirectory.GetAdapter(tile);
        }
        /// <summary>
        /// Reverse direction of the overload above: maps a plugin tile back to its TileData through
        /// the layers directory.
        /// </summary>
        public static TileData CreateAdapter(ITile tile)
        {
            if (tile == null)
                return null;
            return layersDirectory.GetTileForAdapter(tile);
        }
        public static ITileLayer CreateAdapter(TileLayer tileLayer)
        {
            if (tileLayer == null)
                return null;
            return layersDirectory.GetAdapter(tileLayer);
        }
        public static Maps.Plugins.Interfaces.ILayerGroup CreateAdapter(Fei.Applications.Perseus.Project.ILayerGroup layerGroup)
        {
            if (layerGroup == null)
                return null;
            return layersDirectory.GetAdapter(layerGroup);
        }

        public static IImageLayer CreateAdapter(ImagePyramidLayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetAdapter(layer);
        }

        public static Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetAdapter(layer);
        }

        /// <summary>
        /// The layer is looked up as a plain ILayer, and if the adapter found does not implement
        /// IVisibleLayer, the as-cast yields null.
        /// </summary>
        public static Maps.Plugins.Interfaces.IVisibleLayer CreateAdapter(Fei.Applications.Perseus.Project.IVisibleLayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetAdapter((Fei.Applications.Perseus.Project.ILayer)layer) as Maps.Plugins.Interfaces.IVisibleLayer;
        }

        public static IAnnotationLayer CreateAdapter(AnnotationLayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetAdapter(layer);
        }

        public static IMeasurementLayer CreateAdapter(MeasurementLayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetAdapter(layer);
        }

        public static ITileSetTemplate CreateAdapter(TileSetTemplate template)
        {
            if (template == null)
                return null;
            return templatesDirectory.GetAdapter(template);
        }

        public static void ResetLayerDirectory()
        {
            SetUpDirectories(() => defaultLayersDirectory, () => defaultTemplatesDirectory, () => defaultProjectsDirectory);
        }

        /// <summary>
        /// Returns null both for a null adapter and when the stored layer is not a TileLayer,
        /// because of the as-cast.
        /// </summary>
        public static TileLayer GetTileLayerForAdapter(ITileLayer tileLayerAdapter)
        {
            if (tileLayerAdapter == null)
                return null;
            return layersDirectory.GetLayerForAdapter(tileLayerAdapter) as TileLayer;
        }

        public static Fei.Applications.Perseus.Project.ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer layer)
        {
            if (layer == null)
                return null;
            return layersDirectory.GetLayerForAdapter(layer);
        }

        /// <summary>
        /// Template lookups go to the templates directory, not the layers directory.
        /// </summary>
        public static TileSetTemplate GetTemplateForAdapter(ITileSetTemplate templateAdapter)
        {
            if (templateAdapter == null)
                return null;
            return templatesDirectory.GetTemplateForAdapter(templateAdapter);
        }
    }
}
