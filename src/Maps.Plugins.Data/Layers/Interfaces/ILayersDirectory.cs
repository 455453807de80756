/*
 * Declares a two-way mapping between project layers, groups and tiles and their plugin-facing
 * adapters: the GetAdapter overloads go from project object to adapter, and the ...ForAdapter
 * methods go back.
 */
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Layers.Interfaces
{
    public interface ILayersDirectory
    {
        void Initialize();

        ITileLayer GetAdapter(TileLayer tileLayer);
        ITile GetAdapter(TileData tile);
        TileData GetTileForAdapter(ITile tile);

        Maps.Plugins.Interfaces.ILayerGroup GetAdapter(LayerGroup group);

        IAnnotationLayer GetAdapter(AnnotationLayer annotationLayer);
        IMeasurementLayer GetAdapter(MeasurementLayer measurementLayer);

        /// <summary>
        /// Both project and plugin namespaces define ILayerGroup and ILayer, so these signatures
        /// use full names to keep the overloads apart.
        /// </summary>
        Maps.Plugins.Interfaces.ILayerGroup GetAdapter(Fei.Applications.Perseus.Project.ILayerGroup group);

        IImageLayer GetAdapter(ImagePyramidLayer pyramidLayer);

        Maps.Plugins.Interfaces.IVisibleLayer GetAdapter(VisibleLayerBase visibleLayer);

        Maps.Plugins.Interfaces.ILayer GetAdapter(Fei.Applications.Perseus.Project.ILayer layer);
        Fei.Applications.Perseus.Project.ILayer GetLayerForAdapter(Maps.Plugins.Interfaces.ILayer adapter);
    }
}
