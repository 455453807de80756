/*
 * Maps project layers and tiles to plugin-facing adapter objects, keeping at most one live adapter
 * per layer and per tile. Each layer is keyed in a dictionary to a record, and the record's
 * subclass, picked from the layer's runtime type, decides which adapter class to build. A record
 * holds its adapter only through a weak reference and rebuilds it once the garbage collector has
 * reclaimed it. Initialize subscribes to project watcher events. The removal, reset and delete
 * handlers then drop records or tile entries and tell any live adapters that they are destroyed.
 * GetLayerForAdapter maps an adapter back to its layer by scanning the records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Maps.Plugins;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Data.Layers.Interfaces;
using Maps.Plugins.Data.Layers.Adapters;
using Maps.Plugins.Interfaces.Services;

using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.DataServices;
using Fei.Types;
using Maps.Common.Services;

namespace Maps.Plugins.Data.Layers
{
    /// <summary>
    /// Every record lookup and insertion happens under a lock on registeredLayers. The record-level
    /// locks (syncObject and tileAdapterRefs) are taken inside that lock by the GetAdapter
    /// overloads and the tile handlers.
    /// </summary>
    class LayersDirectory : ILayersDirectory
    {
        #region Private Fields and types

        /// <summary>
        /// Keyed by the project layer object itself, with one record per layer. The record's
        /// subclass is fixed by whichever GetAdapter path registers the layer first, and later
        /// calls reuse that record.
        /// </summary>
        private Dictionary<Fei.Applications.Perseus.Project.ILayer, LayerRecord> registeredLayers = new Dictionary<Fei.Applications.Perseus.Project.ILayer, LayerRecord>();

        /// <summary>
        /// Base record that pairs a project layer with a weakly held adapter. Subclasses override
        /// only CreateAdapter. Each checks for its own layer type and otherwise defers to its base,
        /// so a record given an unexpected layer still builds a more general adapter.
        /// </summary>
        private class LayerRecord
        {
            
            protected object syncObject = new object();
            /// <summary>
            /// Created with a null target and trackResurrection false. The directory never keeps an
            /// adapter alive by itself: once no caller holds the adapter it may be collected, and
            /// LayerAdapter then builds a new one.
            /// </summary>
            private WeakReference layerAdapterRef = new WeakReference(null, false);
            private Fei.Applications.Perseus.Project.ILayer layer = null;

            /// <summary>
            /// Resolved from the service locator on every access instead of being cached.
            /// </summary>
            protected ILayersManagerService layersManagerService
            {
                get { return MapsServices.GetService<ILayersManagerService>(); }
            }


            public Fei.Applications.Perseus.Project.ILayer Layer
            {
                get
                {
                    return layer;
                }
                // Assigning the same layer again does nothing. A different layer gets a freshly
                // built adapter as the weak target, and because nothing else holds that adapter it
                // may already be gone when LayerAdapter is next read.
                set
                {
                    lock (syncObject)
                    {
                        if (layer != value)
                        {
                            layer = value;
                            layerAdapterRef.Target = CreateAdapter(layer);
                        }
                    }
                }
            }

            public Maps.Plugins.Interfaces.ILayer LayerAdapter
            {
                // Returns the live adapter, or recreates it if it was collected. Locking
                // syncObject makes the read, check, create and store steps atomic, so two threads
                // arriving after a collection share one new adapter instead of each making its
                // own. Returns null when no layer has been set.
                get
                {
                    lock (syncObject)
                    {

                        if (layer == null)
                        {
                            return null;
                        }
                        Maps.Plugins.Interfaces.ILayer layerAdapter = layerAdapterRef.Target as Maps.Plugins.Interfaces.ILayer;

                        if (layerAdapter == null)
                        {
                            layerAdapter = CreateAdapter(layer);
                            layerAdapterRef.Target = layerAdapter;
                        }
                        return layerAdapter;
                    }
                }
            }

            //called when the project wathcer says the layer is gone
            //We need to remember this fact as the Layer may still be referenced by some of the adapetrs
            //in which case project.GetLayerByID will still find it and create new Layer/LayerGroup Record.
            public virtual void Disable()
            {
                lock (syncObject)
                {
                    // Only an adapter that is still alive is notified; one already collected has
                    // no holders left to inform.
                    Maps.Plugins.Interfaces.ILayer layerAdapter = layerAdapterRef.Target as Maps.Plugins.Interfaces.ILayer;
                    if (layerAdapter != null)
                    {
                        (layerAdapter as Maps.Plugins.Data.Layers.Adapters.LayerAdapter).LayerDestroyed();
                    }
                }
            }

            protected virtual Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                return new LayerAdapter(layer);
            }
        }

        /// <summary>
        /// Record for groups. It builds a GroupLayerAdapter when the layer implements ILayerGroup;
        /// otherwise it falls back to a plain LayerAdapter.
        /// </summary>
        private class LayerGroupRecord : LayerRecord
        {
            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is Fei.Applications.Perseus.Project.ILayerGroup)
                {
                    return new GroupLayerAdapter(layer);
                }
                return base.CreateAdapter(layer);
            }

            /// <summary>
            /// Typed view of Layer that reads as null when the stored layer is not a group.
            /// </summary>
            public Fei.Applications.Perseus.Project.ILayerGroup LayerGroup
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as Fei.Applications.Perseus.Project.ILayerGroup;
                }
            }
        }

        /// <summary>
        /// Record for tile layers. It also caches one weakly held TileAdapter per TileData, so the
        /// same tile yields the same adapter object for as long as anyone holds it. The project
        /// given to the constructor is passed to each TileLayerAdapter the record builds.
        /// </summary>
        private class TileLayerRecord : VisibleLayerRecord
        {
            private PerseusProject project;
            private IHistogramService histogramManager
            {
                get { return MapsServices.GetService<IHistogramService>(); }
            }

            private ILayerLockService layerLockService
            {
                get { return MapsServices.GetService<ILayerLockService>(); }
            }

            /// <summary>
            /// Keyed by the tile object. An entry stays in place after its adapter is collected,
            /// and GetTileAdapter reuses that slot. The dictionary also serves as the lock for all
            /// tile operations.
            /// </summary>
            Dictionary<TileData, WeakReference> tileAdapterRefs = new Dictionary<TileData, WeakReference>();

            public TileLayerRecord(PerseusProject project)
            {
                this.project = project;
            }

            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is TileLayer)
                {
                    return new TileLayerAdapter(layer, project);
                }
                return base.CreateAdapter(layer);
            }

            public TileLayer TileLayer
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as TileLayer;
                }
            }

            /// <summary>
            /// Covers three cases. An entry with a live target returns that target. An entry whose
            /// target was collected gets a new TileAdapter stored in the same WeakReference. A
            /// missing entry is added. For example, asking twice for tile T while the first result
            /// is still held returns the identical object both times.
            /// </summary>
            public ITile GetTileAdapter(TileData tile)
            {
                lock (tileAdapterRefs)
                {

                    TileAdapter tileAdapter;
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        WeakReference weakReference = tileAdapterRefs[tile];
                        tileAdapter = weakReference.Target as TileAdapter;
                        if (tileAdapter == null)
                        {
                            tileAdapter = new TileAdapter(tile);
                            weakReference.Target = tileAdapter;
                        }

                    }
                    else
                    {
                        tileAdapter = new TileAdapter(tile);
                        tileAdapterRefs.Add(tile, new WeakReference(tileAdapter));
                    }

                    return tileAdapter;
                }
            }

            /// <summary>
            /// The argument must be a TileAdapter; any other ITile implementation makes the cast
            /// throw InvalidCastException.
            /// </summary>
            public TileData GetTileForAdapter(ITile tileAdapter)
            {
                return ((TileAdapter)tileAdapter).TileData;
            }

            /// <summary>
            /// Used when the whole tile set is invalidated. Every live tile adapter is told it is
            /// destroyed and the cache is emptied, so later requests build new adapters while the
            /// layer record and its layer adapter stay in place.
            /// </summary>
            public void DisableTiles()
            {
                lock (tileAdapterRefs)
                {
                    foreach (WeakReference weakRef in tileAdapterRefs.Values)
                    {
                        TileAdapter tileAdapter = weakRef.Target as TileAdapter;
                        if (tileAdapter != null)
                        {
                            tileAdapter.TileDestroyed();
                        }
                    }

                    tileAdapterRefs.Clear();
                }
            }

            /// <summary>
            /// Destroys and forgets only one tile's adapter; a tile with no entry is ignored. A
            /// later GetTileAdapter call for the same tile creates a fresh adapter.
            /// </summary>
            public void DisableTile(TileData tile)
            {
                lock (tileAdapterRefs)
                {

                    TileAdapter tileAdapter;
                    if (tileAdapterRefs.ContainsKey(tile))
                    {
                        WeakReference weakReferece = tileAdapterRefs[tile];
                        tileAdapter = weakReferece.Target as TileAdapter;
                        if (tileAdapter != null)
                        {
                            tileAdapter.TileDestroyed();
                        }
                        tileAdapterRefs.Remove(tile);
                    }
                }
            }


            //called when the project wathcer says the layer is gone
            //We need to remember this fact as the Layer may still be referenced by some of the adapetrs
            //in which case project.GetLayerByID will still find it and create new Layer/LayerGroup Record.
            override public void Disable()
            {
                // Tile adapters are destroyed before the layer adapter, both under syncObject.
                // DisableTiles additionally takes the tileAdapterRefs lock inside it.
                lock (syncObject)
                {
                    DisableTiles();
                    base.Disable();
                }
            }
        }

        /// <summary>
        /// Record for annotation layers. A layer of any other type falls through to the
        /// visible-layer adapter or the plain adapter.
        /// </summary>
        private class AnnotationLayerRecord : VisibleLayerRecord
        {
            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is AnnotationLayer)
                {
                    return new AnnotationLayerAdapter(layer);
                }
                return base.CreateAdapter(layer);
            }

            public AnnotationLayer AnnotationLayer
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as AnnotationLayer;
                }
            }
        }

        /// <summary>
        /// Record for measurement layers, with the same fallback chain as the other visible-layer
        /// records.
        /// </summary>
        private class MeasurementLayerRecord : VisibleLayerRecord
        {
            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is MeasurementLayer)
                {
                    return new MeasurementLayerAdapter(layer);
                }
                return base.CreateAdapter(layer);
            }

            public MeasurementLayer MeasurementLayer
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as MeasurementLayer;
                }
            }
        }

        /// <summary>
        /// Record for image pyramid layers. The pyramid provider and the layers manager are
        /// resolved from services at the moment the adapter is built, then passed to its
        /// constructor.
        /// </summary>
        private class ImagePyramidLayerRecord : VisibleLayerRecord
        {
            private IImagePyramidProvider pyramidProvider
            {
                get { return MapsServices.GetService<IImagePyramidProvider>(); }
            }

            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is ImagePyramidLayer)
                {
                    return new ImageLayerAdapter((ImagePyramidLayer)layer, pyramidProvider, layersManagerService);
                }
                return base.CreateAdapter(layer);
            }

            public ImagePyramidLayer PyramidLayer
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as ImagePyramidLayer;
                }
            }
        }






        /// <summary>
        /// Middle of the record hierarchy; the tile, annotation, measurement and pyramid records
        /// derive from it. For a layer that is not of their own type, they fall back to a
        /// VisibleLayerAdapter when the layer derives from VisibleLayerBase, and to a plain
        /// LayerAdapter otherwise.
        /// </summary>
        private class VisibleLayerRecord : LayerRecord
        {
            override protected Maps.Plugins.Interfaces.ILayer CreateAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            {
                if (layer is VisibleLayerBase)
                {
                    return new VisibleLayerAdapter(layer);
                }
                return base.CreateAdapter(layer);
            }

            public VisibleLayerBase VisibleLayer
            {
                set
                {
                    this.Layer = value;
                }
                get
                {
                    return this.Layer as VisibleLayerBase;
                }
            }
        }



        #endregion

        #region ILayerRepository Implementation

        /// <summary>
        /// Records are cleaned up only through these events. Until Initialize has run, records stay
        /// registered after their layers leave the project.
        /// </summary>
        public void Initialize()
        {
            projectWatcher.LayerRemoved += ProjectWatcher_LayerRemoved;
            projectWatcher.GroupRemoved += ProjectWatcher_GroupRemoved;
            projectWatcher.TileLayerResized += ProjectWatcher_TileLayerResized;
            projectWatcher.TileLayerReset += ProjectWatcher_TileLayerReset;
            projectWatcher.TileDeleted += ProjectWatcher_TileDeleted;
        }

        #endregion


        /// <summary>
        /// Only the adapter of the deleted tile is destroyed; the layer's record and its other
        /// tiles are untouched. A tile layer that was never handed out as an adapter has no record
        /// and is skipped.
        /// </summary>
        void ProjectWatcher_TileDeleted(object sender, TileDeletedEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.TileLayer))
                {
                    (registeredLayers[e.TileLayer] as TileLayerRecord).DisableTile(e.Tile);
                }
            }
        }

        /// <summary>
        /// A reset invalidates every tile adapter of that layer but keeps the layer record and its
        /// layer adapter registered.
        /// </summary>
        void ProjectWatcher_TileLayerReset(object sender, TileLayerResetEventArgs e)
        {
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.TileLayer))
                {
                    (registeredLayers[e.TileLayer] as TileLayerRecord).DisableTiles();
                }
            }
        }

        /// <summary>
        /// A resize needs no action here; tile adapters and the layer record are left as they are.
        /// </summary>
        void ProjectWatcher_TileLayerResized(object sender, TileLayerResizedEventArgs e)
        {
        }


        #region Private Methods

        /// <summary>
        /// The record is removed inside the lock and disabled after leaving it, so LayerDestroyed
        /// callbacks run without registeredLayers held. Because the record is removed first, a
        /// later GetAdapter call for the same group builds a new record instead of returning the
        /// disabled adapter.
        /// </summary>
        void ProjectWatcher_GroupRemoved(object sender, GroupRemovedEventArgs e)
        {
            LayerRecord rec = null;
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.LayerGroup))
                {
                    rec = registeredLayers[e.LayerGroup];
                    registeredLayers.Remove(e.LayerGroup);
                }
            }
            if (rec != null)
            {
                rec.Disable();
            }
        }

        /// <summary>
        /// Same pattern as group removal: detach the record under the lock, then disable it outside
        /// the lock.
        /// </summary>
        void ProjectWatcher_LayerRemoved(object sender, LayerRemovedEventArgs e)
        {
            LayerRecord rec = null;
            lock (registeredLayers)
            {
                if (registeredLayers.ContainsKey(e.Layer))
                {
                    rec = registeredLayers[e.Layer];
                    registeredLayers.Remove(e.Layer);
                }
            }
            if (rec != null)
            {
                rec.Disable();
            }
        }

        #endregion




        #region ILayerRepository Members

        //Recipients of the adapter must keep reference for the adapter as long as they are using the tile layer.
        public ITileLayer GetAdapter(TileLayer tileLayer)
        {
            TileLayerRecord tileLayerRec = null;
            // Get-or-create runs under one lock so two threads cannot register the same layer
            // twice. A new record captures the project that is current at this moment and uses it
            // for its TileLayerAdapter.
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    tileLayerRec = new TileLayerRecord(projectService.CurrentProject);
                    tileLayerRec.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, tileLayerRec);


                }
                else
                {
                    tileLayerRec = registeredLayers[tileLayer] as TileLayerRecord;
                }
                return tileLayerRec.LayerAdapter as ITileLayer;
            }
        }

        public ITile GetAdapter(TileData tile)
        {
            TileLayer tileLayer;

            // Registers the tile's layer if needed, exactly as GetAdapter(TileLayer) does, then
            // asks that record for its cached tile adapter. The locks are taken in the order
            // registeredLayers, then tileAdapterRefs.
            lock (registeredLayers)
            {
                tileLayer = tile.TileLayer;
                TileLayerRecord tileRec;
                if (!registeredLayers.ContainsKey(tileLayer))
                {
                    tileRec = new TileLayerRecord(projectService.CurrentProject);
                    tileRec.TileLayer = tileLayer;
                    registeredLayers.Add(tileLayer, tileRec);

                }
                else
                {
                    tileRec = registeredLayers[tileLayer] as TileLayerRecord;
                }
                return tileRec.GetTileAdapter(tile);
            }
        }

        /// <summary>
        /// Accepts only TileAdapter instances, like TileLayerRecord.GetTileForAdapter. No
        /// dictionary lookup is needed because the adapter carries its own TileData.
        /// </summary>
        public TileData GetTileForAdapter(ITile tile)
        {
            return ((TileAdapter)tile).TileData;
        }

        public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(LayerGroup group)
        {
            LayerGroupRecord layerGrpRec = null;
            // Same get-or-create pattern as the other overloads; LayerGroupRecord.CreateAdapter
            // chooses the adapter type.
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(group))
                {
                    layerGrpRec = new LayerGroupRecord();
                    layerGrpRec.LayerGroup = group;
                    registeredLayers.Add(group, layerGrpRec);
                }
                else
                {
                    layerGrpRec = registeredLayers[group] as LayerGroupRecord;
                }
                return layerGrpRec.LayerAdapter as Maps.Plugins.Interfaces.ILayerGroup;
            }
        }

        public IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer)
        {
            AnnotationLayerRecord annotationLayerRecord = null;
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(annotationLayer))
                {
                    annotationLayerRecord = new AnnotationLayerRecord();
                    annotationLayerRecord.AnnotationLayer = annotationLayer;
                    registeredLayers.Add(annotationLayer, annotationLayerRecord);
                }
                else
                {
                    annotationLayerRecord = registeredLayers[annotationLayer] as AnnotationLayerRecord;
                }
                return annotationLayerRecord.LayerAdapter as IAnnotationLayer;
            }
        }

        public IMeasurementLayer GetAdapter(MeasurementLayer measurementLayer)
        {
            MeasurementLayerRecord measurementLayerRecord = null;
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(measurementLayer))
                {
                    measurementLayerRecord = new MeasurementLayerRecord();
                    measurementLayerRecord.MeasurementLayer = measurementLayer;
                    registeredLayers.Add(measurementLayer, measurementLayerRecord);
                }
                else
                {
                    measurementLayerRecord = registeredLayers[measurementLayer] as MeasurementLayerRecord;
                }
                return measurementLayerRecord.LayerAdapter as IMeasurementLayer;
            }
        }

        public Maps.Plugins.Interfaces.ILayerGroup GetAdapter(Fei.Applications.Perseus.Project.ILayerGroup group)
        {
            // Casting to ILayer makes overload resolution pick GetAdapter(ILayer), which
            // dispatches on the runtime type. The result is null when the adapter built is not a
            // plugin ILayerGroup.
            return GetAdapter(group as Fei.Applications.Perseus.Project.ILayer) as Maps.Plugins.Interfaces.ILayerGroup;
        }

        public IImageLayer GetAdapter(ImagePyramidLayer pyramidLayer)
        {
            ImagePyramidLayerRecord imageLayerRec = null;
            // The service lookups for the pyramid adapter happen inside this lock, when the
            // record's setter builds the adapter.
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(pyramidLayer))
                {
                    imageLayerRec = new ImagePyramidLayerRecord();
                    imageLayerRec.PyramidLayer = pyramidLayer;
                    registeredLayers.Add(pyramidLayer, imageLayerRec);
                }
                else
                {
                    imageLayerRec = registeredLayers[pyramidLayer] as ImagePyramidLayerRecord;
                }
                return imageLayerRec.LayerAdapter as IImageLayer;
            }
        }

        public Maps.Plugins.Interfaces.IVisibleLayer GetAdapter(VisibleLayerBase visibleLayer)
        {
            VisibleLayerRecord visualLayerRec = null;
            // Used directly for plain visible layers and as the last typed branch of
            // GetAdapter(ILayer).
            lock (registeredLayers)
            {
                if (!registeredLayers.ContainsKey(visibleLayer))
                {
                    visualLayerRec = new VisibleLayerRecord();
                    visualLayerRec.VisibleLayer = visibleLayer;
                    registeredLayers.Add(visibleLayer, visualLayerRec);
                }
                else
                {
                    visualLayerRec = registeredLayers[visibleLayer] as VisibleLayerRecord;
                }
                return visualLayerRec.LayerAdapter as Maps.Plugins.Interfaces.IVisibleLayer;
            }
        }

        /// <summary>
        /// Resolved through the service locator on each use, so Initialize subscribes to whichever
        /// watcher is registered when it runs.
        /// </summary>
        private IProjectWatcher projectWatcher
        {
            get { return MapsServices.GetService<IProjectWatcher>(); }
        }

        private IProjectService projectService
        {
            get { return MapsServices.GetService<IProjectService>(); }
        }

        #endregion

        #region IMapsLayersController Members
        public Maps.Plugins.Interfaces.ILayer GetAdapter(Fei.Applications.Perseus.Project.ILayer layer)
        {
            // Dispatches on the runtime type to the typed overloads. When a layer matches more
            // than one test the first match wins, so the specific types are tried before the
            // general VisibleLayerBase. For example, a TileLayer stops at the second test and gets
            // a TileLayerRecord.
            LayerGroup group = layer as LayerGroup;
            if (group != null) return GetAdapter(group);

            TileLayer tileLayer = layer as TileLayer;
            if (tileLayer != null) return GetAdapter(tileLayer);

            MeasurementLayer measurementLayer = layer as MeasurementLayer;
            if (measurementLayer != null) return GetAdapter(measurementLayer);

            AnnotationLayer annotationLayer = layer as AnnotationLayer;
            if (annotationLayer != null) return GetAdapter(annotationLayer);

            ImagePyramidLayer pyramidLayer = layer as ImagePyramidLayer;
            if (pyramidLayer != null) return GetAdapter(pyramidLayer);

            VisibleLayerBase visibleLayer = layer as VisibleLayerBase;
            if (visibleLayer != null) return GetAdapter(visibleLayer);



            lock (registeredLayers)
            {

                // Handles group implementations other than LayerGroup here, creating a
                // LayerGroupRecord directly.
                Fei.Applications.Perseus.Project.ILayerGroup layerGroup = layer as Fei.Applications.Perseus.Project.ILayerGroup;
                if (layerGroup != null)
                {
                    LayerGroupRecord layerGroupRec = null;
                    if (!registeredLayers.ContainsKey(layerGroup))
                    {
                        layerGroupRec = new LayerGroupRecord();
                        layerGroupRec.LayerGroup = layerGroup;
                        registeredLayers.Add(layerGroup, layerGroupRec);
                    }
                    else
                    {
                        layerGroupRec = registeredLayers[layerGroup] as LayerGroupRecord;
                    }
                    return layerGroupRec.LayerAdapter as Maps.Plugins.Interfaces.ILayerGroup;
                }

                // Any layer that matched none of the tests gets a base LayerRecord and a plain
                // LayerAdapter.
                LayerRecord layerRec = null;


                //For now every Layer instance has one and only LayerAdapter instance
                if (!registeredLayers.ContainsKey(layer))
                {
                    layerRec = new LayerRecord();
                    layerRec.Layer = layer;
                    registeredLayers.Add(layer, layerRec);
                }
                else
                {
                    layerRec = registeredLayers[layer];
                }
                return layerRec.LayerAdapter;
            }

        }

        public Fei.Applications.Perseus.Project.ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer adapter)
        {
            lock (registeredLayers)
            {
                // Linear scan over all records that compares references. Reading LayerAdapter may
                // rebuild adapters that were collected. Such new objects cannot equal the
                // argument, so a held adapter matches only its own record. Returns null for an
                // adapter whose record has been removed.
                LayerRecord layerRec = registeredLayers.Values.FirstOrDefault(rec => rec.LayerAdapter == adapter);
                if (layerRec != null)
                {
                    return layerRec.Layer;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
