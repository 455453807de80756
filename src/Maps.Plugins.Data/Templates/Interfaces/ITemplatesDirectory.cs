/*
 * Declares a two-way mapping between project tile-set templates and plugin ITileSetTemplate
 * adapters.
 */
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Templates.Interfaces
{
    public interface ITemplatesDirectory
    {
        void Initialize();
        ITileSetTemplate GetAdapter(TileSetTemplate template);
        TileSetTemplate GetTemplateForAdapter(ITileSetTemplate adapter);
    }
}
