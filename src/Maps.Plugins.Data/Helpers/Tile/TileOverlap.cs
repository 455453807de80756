/*
 * Holds a tile overlap that has passed range validation, or no overlap at all. Create checks a
 * percentage or a double against the layer limits and returns a Result, and a null percentage
 * succeeds with an overlap whose Value is null.
 */
using Maps.Common.Extensions;
using Maps.Plugins.Data.Helpers.Result;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Helpers.Tile
{
    public class TileOverlap
    {
        public double? Value { get; }
        
        private TileOverlap(double? value)
        {
            this.Value = value;
        }
        
        public static TileOverlap Null
        {
            get
            {
                return new TileOverlap(null);
            }
        }

        public static Result.Result<TileOverlap> Create(global::Fei.Types.Percentage percentage, ITileLayerLimits tileLayerLimits)
        {
            return percentage == null
                ? Result.Result.Ok(Null)
                : Create(percentage.ToDouble(), tileLayerLimits);
        }

        public static Result.Result<TileOverlap> Create(double value, ITileLayerLimits tileLayerLimits)
        {
            // Both bounds are inclusive: with limits 0.1 and 0.5, a value of 0.5 is accepted while
            // 0.51 fails with the range message.
            if (value >= tileLayerLimits.OverlapMin && value <= tileLayerLimits.OverlapMax)
            {
                return Result.Result.Ok(new TileOverlap(value));
            }
            else
            {
                return Result.Result.Fail<TileOverlap>
                    ($"Overlap must be between {tileLayerLimits.OverlapMin.ToFeiType()} and {tileLayerLimits.OverlapMax.ToFeiType()}");
            }
        }

    }
}
