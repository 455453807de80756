using System;

namespace Maps.Plugins.DataTypes
{
    /// <summary>
    /// Operations a user may perform on a layer.
    /// </summary>
    [Flags]
    public enum LayerPermission
    {
        None = 0,
        Rename = 1,
        Move = 2,
        Delete = 4
    }

    /// <summary>
    /// Shape of the mask of a tile layer.
    /// </summary>
    public enum MaskShape
    {
        None,
        Grid
    }

    /// <summary>
    /// Order in which the tiles of a tile layer are acquired.
    /// </summary>
    public enum TileAcquisitionOrder
    {
        RowByRow,
        Snake
    }
}
