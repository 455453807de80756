/*
 * Exposes a tile layer's tile grid through the ITiles plugin interface. Each TileData is turned
 * into an ITile through Maps.Plugins.Data.Adapters.CreateAdapter at the moment it is indexed or
 * enumerated, and no adapters are cached here.
 */
using System.Collections.Generic;
using System.Windows;

using Maps.Plugins.Interfaces;


using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.Interfaces;

namespace Maps.Plugins.Data.Layers
{
    class Tiles : ITiles
    {
        TileLayer TileLayer { get; set; }

        public Tiles(TileLayer tileLayer)
        {
            TileLayer = tileLayer;
        }

        /// <summary>
        /// Drops the layer reference; the indexer and both enumerators read TileLayer afresh on
        /// every call.
        /// </summary>
        public void LayerDestroyed()
        {
            TileLayer = null;
        }

        #region ITiles Members

        public ITile this[int column, int row]
        {
            get
            {
                return Maps.Plugins.Data.Adapters.CreateAdapter(TileLayer.Tiles[column, row]);
               
            }
        }

        #endregion


        #region IEnumerable<ITile> Members

        public IEnumerator<ITile> GetEnumerator()
        {
            foreach (TileData tile in TileLayer.Tiles)
            {
                yield return Maps.Plugins.Data.Adapters.CreateAdapter(tile);
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Repeats the generic enumerator's loop instead of delegating to it.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {

            foreach (TileData tile in TileLayer.Tiles)
            {
                yield return Maps.Plugins.Data.Adapters.CreateAdapter(tile);
            }
        }

        #endregion
    }

}
