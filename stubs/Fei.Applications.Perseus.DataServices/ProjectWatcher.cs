// Stand-in for Perseus (host application): the project service and the project watcher. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Fei.Applications.Perseus.Project;

namespace Fei.Applications.Perseus.DataServices
{
    public interface IProjectService
    {
        PerseusProject CurrentProject { get; }
    }

    public interface IProjectWatcher
    {
        event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        event EventHandler<TileLayerResizedEventArgs> TileLayerResized;
        event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        event EventHandler<TileDeletedEventArgs> TileDeleted;
    }

    public class LayerRemovedEventArgs : EventArgs
    {
        public LayerRemovedEventArgs(ILayer layer)
        {
            Layer = layer;
        }

        public ILayer Layer { get; }
    }

    public class GroupRemovedEventArgs : EventArgs
    {
        public GroupRemovedEventArgs(ILayerGroup layerGroup)
        {
            LayerGroup = layerGroup;
        }

        public ILayerGroup LayerGroup { get; }
    }

    public class TileLayerResizedEventArgs : EventArgs
    {
    }

    public class TileLayerResetEventArgs : EventArgs
    {
        public TileLayerResetEventArgs(TileLayer tileLayer)
        {
            TileLayer = tileLayer;
        }

        public TileLayer TileLayer { get; }
    }

    public class TileDeletedEventArgs : EventArgs
    {
        public TileDeletedEventArgs(TileLayer tileLayer, TileData tile)
        {
            TileLayer = tileLayer;
            Tile = tile;
        }

        public TileLayer TileLayer { get; }
        public TileData Tile { get; }
    }

    /// <summary>
    /// The project the host has open; the host sets it.
    /// </summary>
    public class ProjectService : IProjectService
    {
        public PerseusProject CurrentProject { get; set; }
    }

    /// <summary>
    /// Watches a project's layer tree: reports each layer that leaves it (descendants included)
    /// and the tile layers' resets, resizes and deleted tiles.
    /// </summary>
    public class ProjectWatcher : IProjectWatcher
    {
        // The children each watched group had at its last change, and the handler watching it.
        private readonly Dictionary<ILayerGroup, List<ILayer>> children = new Dictionary<ILayerGroup, List<ILayer>>();
        private readonly Dictionary<ILayerGroup, NotifyCollectionChangedEventHandler> handlers = new Dictionary<ILayerGroup, NotifyCollectionChangedEventHandler>();

        public ProjectWatcher(PerseusProject project)
        {
            Attach(project.Root);
        }

        public event EventHandler<LayerRemovedEventArgs> LayerRemoved;
        public event EventHandler<GroupRemovedEventArgs> GroupRemoved;
        public event EventHandler<TileLayerResizedEventArgs> TileLayerResized;
        public event EventHandler<TileLayerResetEventArgs> TileLayerReset;
        public event EventHandler<TileDeletedEventArgs> TileDeleted;

        private void Attach(ILayer layer)
        {
            TileLayer tileLayer = layer as TileLayer;
            if (tileLayer != null)
            {
                tileLayer.TileDeleted += TileLayer_TileDeleted;
                tileLayer.TilesReset += TileLayer_TilesReset;
                tileLayer.GridResized += TileLayer_GridResized;
            }
            ILayerGroup group = layer as ILayerGroup;
            if (group == null || handlers.ContainsKey(group))
            {
                return;
            }
            NotifyCollectionChangedEventHandler handler = (sender, e) => Update(group);
            handlers[group] = handler;
            children[group] = group.Layers.ToList();
            group.Layers.CollectionChanged += handler;
            foreach (ILayer child in children[group])
            {
                Attach(child);
            }
        }

        private void Update(ILayerGroup group)
        {
            List<ILayer> before = children[group];
            List<ILayer> now = group.Layers.ToList();
            children[group] = now;
            foreach (ILayer layer in before.Except(now).ToList())
            {
                Detach(layer);
            }
            foreach (ILayer layer in now.Except(before).ToList())
            {
                Attach(layer);
            }
        }

        private void Detach(ILayer layer)
        {
            TileLayer tileLayer = layer as TileLayer;
            if (tileLayer != null)
            {
                tileLayer.TileDeleted -= TileLayer_TileDeleted;
                tileLayer.TilesReset -= TileLayer_TilesReset;
                tileLayer.GridResized -= TileLayer_GridResized;
            }
            if (layer is LayerGroup)
            {
                GroupRemoved?.Invoke(this, new GroupRemovedEventArgs((LayerGroup)layer));
            }
            else
            {
                LayerRemoved?.Invoke(this, new LayerRemovedEventArgs(layer));
            }
            ILayerGroup group = layer as ILayerGroup;
            if (group != null && handlers.ContainsKey(group))
            {
                group.Layers.CollectionChanged -= handlers[group];
                List<ILayer> descendants = children[group];
                handlers.Remove(group);
                children.Remove(group);
                foreach (ILayer child in descendants)
                {
                    Detach(child);
                }
            }
        }

        private void TileLayer_TileDeleted(object sender, EventArgs<TileData> e)
        {
            TileDeleted?.Invoke(this, new TileDeletedEventArgs((TileLayer)sender, e.Data));
        }

        private void TileLayer_TilesReset(object sender, EventArgs e)
        {
            TileLayerReset?.Invoke(this, new TileLayerResetEventArgs((TileLayer)sender));
        }

        private void TileLayer_GridResized(object sender, EventArgs e)
        {
            TileLayerResized?.Invoke(this, new TileLayerResizedEventArgs());
        }
    }
}
