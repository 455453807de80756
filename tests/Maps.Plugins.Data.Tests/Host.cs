/*
 * Creates a Perseus project in a new GUID-named folder under the temp path, registers it and a set
 * of services with MapsServices, and then initializes the adapters. MapsServices and Adapters are
 * reached only through static calls, so test classes running in parallel could replace each
 * other's registrations. The assembly attribute turns parallel test runs off for that reason.
 * Tests reach the registered instances through the Host properties, such as Histograms, Pyramids
 * and Holders, and place layers in the tree with Add.
 */
using System;
using System.IO;
using Fei.Applications.Perseus.DataServices;
using Fei.Applications.Perseus.HolderManager;
using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.Services;
using Maps.Common.Services;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Maps.Plugins.Data.Tests
{
    /// <summary>
    /// The host's part, as the example plays it: a stand-in Perseus project, its services
    /// registered with MapsServices, and the adapters initialized.
    /// </summary>
    public class Host
    {
        public Host()
        {
            Project = new PerseusProject("Project", "A test project", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            // The same ProjectService instance is both registered and handed to
            // LayersManagerService, so both see the same CurrentProject.
            var projectService = new ProjectService { CurrentProject = Project };
            MapsServices.Register<IProjectService>(projectService);
            MapsServices.Register<IProjectWatcher>(new ProjectWatcher(Project));
            MapsServices.Register<ILayersManagerService>(new LayersManagerService(projectService));
            // Auto-property initializers run before the constructor body, so LayerLocks and the
            // properties after it already hold their instances here.
            MapsServices.Register<ILayerLockService>(LayerLocks);
            MapsServices.Register<IHistogramService>(Histograms);
            MapsServices.Register<IImagePyramidProvider>(Pyramids);
            MapsServices.Register<ITileLayerService>(TileLayers);
            MapsServices.Register<IHolderManagerService>(Holders);
            MapsServices.Register<IDispatcherService>(new DispatcherService());
            MapsServices.Register<IDialogFactoryService>(new MessageBoxDialogFactory());
            MapsServices.Register<IDialogService>(Dialogs);
            new Adapters().Initialize();
        }

        public PerseusProject Project { get; }
        public LayerLockService LayerLocks { get; } = new LayerLockService();
        public HistogramService Histograms { get; } = new HistogramService();
        public ImagePyramidProvider Pyramids { get; } = new ImagePyramidProvider();
        public TileLayerService TileLayers { get; } = new TileLayerService();
        public HolderManagerService Holders { get; } = new HolderManagerService();
        public ScriptedDialogService Dialogs { get; } = new ScriptedDialogService();

        /// <summary>
        /// Puts the layer at the top of the project's tree.
        /// </summary>
        public T Add<T>(T layer) where T : Fei.Applications.Perseus.Project.ILayer
        {
            // Returns the layer under its own type, so a caller can add a new layer and keep using
            // it as its concrete class in one expression.
            Project.Root.Layers.Add(layer);
            return layer;
        }
    }
}
