using System;
using System.Collections.Generic;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     One tile of a tile layer.
    /// </summary>
    public interface ITile
    {
        Guid TileLayerGuid { get; }

        int Column { get; }

        int Row { get; }

        bool InProgress { get; set; }

        bool Queued { get; set; }

        bool Acquired { get; set; }

        /// <summary>True once the tile has been deleted.</summary>
        bool IsDestroyed { get; }

        event EventHandler Destroyed;
    }

    /// <summary>
    ///     The tiles of a tile layer.
    /// </summary>
    public interface ITiles : IEnumerable<ITile>
    {
        ITile this[int column, int row] { get; }
    }
}
