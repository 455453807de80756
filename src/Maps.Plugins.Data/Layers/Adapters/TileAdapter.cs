/*
 * Wraps a tile's data through a weak reference, so the adapter can outlive the tile without
 * keeping it in memory. Column, Row and the progress flags read and write through to the live
 * TileData. The layer Guid and hash code are captured once at construction, so they stay available
 * after the tile is collected. Two adapters are equal when they point at the same live TileData,
 * and TileDestroyed lets the owner mark the adapter and notify Destroyed subscribers.
 */
using System;
using System.Diagnostics;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Layers.Adapters
{
    [DebuggerDisplay("[{Column},{Row}]")]
    public class TileAdapter : ITile
    {
        readonly WeakReference tileRef;
        readonly int hashCode;
        private bool tileDestroyed;
        public TileAdapter(TileData tile)
        {
            // The weak reference lets the tile be garbage-collected while adapters to it still
            // exist; TileData then returns null.
            tileRef = new WeakReference(tile);
            // Taken now so GetHashCode stays constant in hash-based collections even after the
            // tile is gone.
            hashCode = tile.GetHashCode();
            TileLayerGuid = tile.TileLayer.Guid;
        }

        public void TileDestroyed()
        {
            tileDestroyed = true;
            OnDestroyed();
        }

        public bool IsDestroyed { get { return tileDestroyed; } }

        private void OnDestroyed()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = Destroyed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler Destroyed;

        public TileData TileData
        {
            // Null once the tile is collected; Column, Row and the flag properties then throw
            // NullReferenceException.
            get { return tileRef.Target as TileData; }
        }

        public Guid TileLayerGuid { get; private set; }

        public int Column { get { return TileData.Column; } }

        public int Row { get { return TileData.Row; } }

        public bool InProgress { get { return TileData.InProgress; } set { TileData.InProgress = value; } }

        public bool Queued { get { return TileData.Queued; } set { TileData.Queued = value; } }

        public bool Acquired { get { return TileData.Acquired; } set { TileData.Acquired = value; } }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            var tileObj = obj as TileAdapter;
            if (tileObj == null)
                return false;

            // An adapter whose tile has been collected is equal only to itself, through the
            // reference check above.
            if (tileObj.TileData == null)
                return false;

            return TileData == tileObj.TileData;
        }

        public bool Equals(ITile other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;
            var tileAdapter = other as TileAdapter;
            if (tileAdapter == null)
                return false;

            if (tileAdapter.TileData == null)
                return false;

            return TileData == tileAdapter.TileData;
        }

        public bool Equals(TileData other)
        {
            if (other == null)
                return false;

            return TileData == other;
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public static bool operator ==(TileAdapter x, ITile y)
        {
            // Both being the same reference, including both null, gives true; a null left side
            // with a non-null right gives false; otherwise the ITile overload of Equals decides.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)x == null))
            {
                return false;
            }

            return x.Equals(y);
        }

        public static bool operator !=(TileAdapter x, ITile y)
        {
            return !(x == y);
        }
    }
}
