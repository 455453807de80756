// Stand-in for Perseus (host application): the tile set templates service. Not the real Perseus.
using System;
using System.Collections.Generic;
using Fei.Applications.Perseus.Project;

namespace Fei.Applications.Perseus.Interfaces
{
    public interface ITileLayerService
    {
        event EventHandler<Fei.EventArgs<TileSetTemplate>> TemplateAdded;

        event EventHandler<Fei.EventArgs<TileSetTemplate>> TemplateRemoved;
    }

    /// <summary>
    /// Holds the templates the host adds, and tells when one is added or removed.
    /// </summary>
    public class TileLayerService : ITileLayerService
    {
        private readonly List<TileSetTemplate> templates = new List<TileSetTemplate>();

        public event EventHandler<Fei.EventArgs<TileSetTemplate>> TemplateAdded;

        public event EventHandler<Fei.EventArgs<TileSetTemplate>> TemplateRemoved;

        public void AddTemplate(TileSetTemplate template)
        {
            templates.Add(template);
            TemplateAdded?.Invoke(this, new Fei.EventArgs<TileSetTemplate>(template));
        }

        public void RemoveTemplate(TileSetTemplate template)
        {
            if (templates.Remove(template))
            {
                TemplateRemoved?.Invoke(this, new Fei.EventArgs<TileSetTemplate>(template));
            }
        }
    }
}
