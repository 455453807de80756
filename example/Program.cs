/*
 * Builds a host project with one group holding a tile layer and an annotation layer, registers
 * host service implementations with MapsServices, and initializes Adapters. It then prints the
 * same data as a plugin sees it through adapters. All services are registered first, then Adapters
 * is initialized, and only after that are adapters created. The last steps change the data and
 * print the result each time. It renames through an adapter, resizes through an adapter, and
 * removes a layer on the host side only.
 */
using System;
using System.IO;
using System.Linq;
using Fei.Applications.Perseus.DataServices;
using Fei.Applications.Perseus.HolderManager;
using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.Services;
using Maps.Common.Services;
using Maps.Plugins.Data;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogService;

namespace Maps.Plugins.Data.Example
{
    /// <summary>
    /// Plays the host's part (a stand-in Perseus project and its services), then prints
    /// what a plugin sees of it through <see cref="Adapters"/>.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The host's part: a project with a group holding a tile layer and an annotation layer.
            var project = new PerseusProject("Demo project", "A stand-in Perseus project", Path.Combine(Path.GetTempPath(), "maps-demo"));
            var group = new LayerGroup { DisplayName = "Sample" };
            var tileLayer = new TileLayer { DisplayName = "Overview" };
            tileLayer.Resize(3, 2);
            // Tile (0,0) is marked acquired and (1,0) queued, so the printed grid shows all three
            // states PrintGrid knows: acquired, queued and empty.
            tileLayer.Tiles[0, 0].Acquired = true;
            tileLayer.Tiles[1, 0].Queued = true;
            var annotation = new AnnotationLayer { DisplayName = "Note" };
            group.Layers.Add(tileLayer);
            group.Layers.Add(annotation);
            project.Root.Layers.Add(group);

            // The same ProjectService instance is registered as IProjectService and handed to
            // LayersManagerService, so both see the one CurrentProject.
            var projectService = new ProjectService { CurrentProject = project };
            // Each registration is keyed by the explicit type argument, not by the object's
            // runtime type. Registering the same interface twice keeps only the later service.
            MapsServices.Register<IProjectService>(projectService);
            MapsServices.Register<IProjectWatcher>(new ProjectWatcher(project));
            MapsServices.Register<ILayersManagerService>(new LayersManagerService(projectService));
            MapsServices.Register<ILayerLockService>(new LayerLockService());
            MapsServices.Register<IHistogramService>(new HistogramService());
            MapsServices.Register<IImagePyramidProvider>(new ImagePyramidProvider());
            MapsServices.Register<ITileLayerService>(new TileLayerService());
            MapsServices.Register<IHolderManagerService>(new HolderManagerService());
            MapsServices.Register<IDispatcherService>(new DispatcherService());
            MapsServices.Register<IDialogFactoryService>(new MessageBoxDialogFactory());
            MapsServices.Register<IDialogService>(new ScriptedDialogService());
            new Adapters().Initialize();

            // What a plugin sees.
            IProject projectAdapter = Adapters.CreateAdapter(project);
            Console.WriteLine($"Project: {projectAdapter.DisplayName} ({projectAdapter.Description}) in {projectAdapter.FileSystemLocation}");

            // Casting to the host ILayer selects the CreateAdapter overload for host layers.
            // Casting the result to the plugin ILayerGroup throws InvalidCastException if that
            // adapter does not implement it.
            var groupAdapter = (Maps.Plugins.Interfaces.ILayerGroup)Adapters.CreateAdapter((Fei.Applications.Perseus.Project.ILayer)group);
            // GetType().Name prints the concrete adapter class, which shows which adapter type
            // each host layer was given.
            Console.WriteLine($"Layer '{groupAdapter.DisplayName}': {groupAdapter.GetType().Name}");
            foreach (Maps.Plugins.Interfaces.ILayer layer in groupAdapter.Layers)
            {
                Console.WriteLine($"  Layer '{layer.DisplayName}': {layer.GetType().Name}");
            }

            ITileLayer tiles = Adapters.CreateAdapter(tileLayer);
            PrintGrid(tiles);

            // Single throws if the group holds no annotation layer or more than one. Here it holds
            // exactly one.
            var note = groupAdapter.Layers.OfType<IAnnotationLayer>().Single();
            // "Overview" is already the tile layer's name in the same group. The next line prints
            // whatever name the adapter reports afterwards rather than assuming the assignment
            // kept it.
            note.DisplayName = "Overview";
            Console.WriteLine($"Renamed the annotation layer to 'Overview': it is now '{note.DisplayName}'");

            tiles.Resize(2, 2);
            Console.WriteLine($"Resized the tile layer to {tiles.Columns} x {tiles.Rows}: {tiles.CountTiles()} tiles, {tiles.CountAcquiredTiles()} acquired");
            PrintGrid(tiles);

            // The handler is attached before the removal so it can observe the Destroyed event
            // raised for that removal.
            note.Destroyed += (sender, e) => Console.WriteLine($"Adapter of '{note.DisplayName}' destroyed");
            // The layer is removed from the host collection directly, not through the adapter. The
            // next line shows whether the adapter's IsDestroyed and the group adapter's Layers
            // follow the host change.
            group.Layers.Remove(annotation);
            Console.WriteLine($"Removed '{annotation.DisplayName}': IsDestroyed = {note.IsDestroyed}; the group now holds {groupAdapter.Layers.Count} layer(s)");
        }

        private static void PrintGrid(ITileLayer tiles)
        {
            Console.WriteLine($"Tile grid of '{tiles.DisplayName}' ({tiles.Columns} x {tiles.Rows}):");
            for (int row = 0; row < tiles.Rows; row++)
            {
                // Columns is a uint, so it is cast to int for Enumerable.Range. Tiles are indexed
                // column first, then row.
                var states = Enumerable.Range(0, (int)tiles.Columns).Select(column => tiles.Tiles[column, row])
                    .Select(tile => tile.Acquired ? "acquired" : tile.Queued ? "queued" : "empty");
                Console.WriteLine("  " + string.Join(" | ", states));
            }
        }
    }
}
