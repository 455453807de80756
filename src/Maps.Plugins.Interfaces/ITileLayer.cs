/*
 * Describes what a plugin can read and change on a tile layer. It covers the tile grid (Columns by
 * Rows, indexed through Tiles), overlap and field width, focus planes and time frames, channel
 * handling inherited from IMultiChannelVisibleLayer, and acquisition progress. Notifications come
 * in two kinds: true events, and delegate-valued properties that callers read and assign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer made of a grid of tiles that the microscope acquires.
    /// </summary>
    public interface ITileLayer : IMultiChannelVisibleLayer
    {
        bool IsLocked { get; }

        bool AutoHistogramEqualization { get; set; }

        bool DisableAutoStitching { get; set; }

        /// <summary>
        /// Columns and Rows are uint, so a negative size cannot be expressed. Loops driven by int,
        /// such as Enumerable.Range, need a cast.
        /// </summary>
        uint Columns { get; set; }

        uint Rows { get; set; }

        PositionValue Origin { get; set; }

        /// <summary>
        /// This is a settable delegate, not an event. Assigning it replaces every handler already
        /// attached, and += reads, combines and writes the property back.
        /// </summary>
        EventHandler<LocationChangedEventArgs> OriginChanged { get; set; }

        AngleValue ScanRotation { get; set; }

        /// <summary>Overlap as a fraction (0.1 = 10 %).</summary>
        double HorizontalOverlap { get; set; }

        /// <summary>Overlap as a fraction (0.1 = 10 %).</summary>
        double VerticalOverlap { get; set; }

        int TilePixelWidth { get; }

        int TilePixelHeight { get; }

        System.Drawing.Imaging.PixelFormat PixelFormat { get; set; }

        int ReferenceChannelIndex { get; set; }

        LengthValue TileHfw { get; set; }

        LengthValue TotalHfw { get; set; }

        LengthValue TotalVfw { get; }

        /// <summary>
        /// Tiles are indexed [column, row], the same order as the Resize arguments.
        /// </summary>
        ITiles Tiles { get; }

        bool HasAcquiredTiles { get; }

        bool AllTilesAreAcquired { get; }

        event EventHandler AllTilesAreAcquiredChanged;

        TimeSpan? ElapsedAcquisitionTime { get; }

        bool IsGeneratedLayer { get; }

        Guid? RegistrationOverrideLayer { get; set; }

        /// <summary>
        /// Arguments are columns first, then rows. ResizeWithMask takes the same order.
        /// </summary>
        void Resize(uint newColumns, uint newRows);

        MaskShape MaskShape { get; set; }

        void UpdateQueuedState();

        void ResizeWithMask(uint newColumns, uint newRows);

        /// <summary>Refreshes the grid mask if it is stale, asking the user when the layer says so.</summary>
        void TryRefreshGridMask();

        bool SuspendTileUpdates { get; set; }

        /// <summary>
        /// The counts are int although the grid dimensions are uint.
        /// </summary>
        int CountTilesToAcquire();

        int CountAcquiredTiles();

        int CountVisibleAcquiredTiles();

        int CountTiles();

        uint Planes { get; set; }

        LengthValue PlaneSpacing { get; set; }

        LengthValue FirstPlaneDistance { get; set; }

        int ReferencePlaneIndex { get; set; }

        int DisplayPlaneIndex { get; set; }

        int FirstPlaneIndex { get; set; }

        IDictionary<int, IPlaneInfo> PlaneInfos { get; }

        bool PlanesUnaligned { get; set; }

        uint TimeFrames { get; set; }

        LengthValue TileVfw { get; }

        /// <summary>
        /// depth is optional and defaults to null.
        /// </summary>
        void SetPlaneInfo(int planeIndex, string label, LengthValue? depth = null);

        IPlaneInfo GetPlaneInfo(int planeIndex);

        bool IsSparse { get; }

        void Reset();

        void ResetPlane(int planeIndex);

        /// <summary>
        /// Nullable, matching ProgressEventArgs.Progress, which AcquisitionProgressChanged carries.
        /// </summary>
        double? AcquisitionProgress { get; set; }

        event EventHandler<ProgressEventArgs> AcquisitionProgressChanged;

        /// <summary>
        /// Like OriginChanged, these handler properties are plain delegates. Setting one replaces
        /// the previous handlers rather than adding to them.
        /// </summary>
        EventHandler DragStarted { get; set; }

        EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }

        EventHandler<LayerDraggingEventArgs> Dragging { get; set; }

        EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }

        EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }

        EventHandler<PropertyChangedEventArgs> AcquisitionParameterChanged { get; set; }

        EventHandler<string> DataSizeParameterChanged { get; set; }

        TileAcquisitionOrder TileAcquisitionOrder { get; set; }

        void SetScanResolution(int width, int height);

        /// <summary>
        /// This returns through out parameters in the same width-then-height order that
        /// SetScanResolution takes.
        /// </summary>
        void GetScanResolution(out int width, out int height);
    }

    /// <summary>
    ///     The limits a tile layer's settings must keep.
    /// </summary>
    public interface ITileLayerLimits
    {
        /// <summary>Smallest overlap, as a fraction.</summary>
        double OverlapMin { get; }

        /// <summary>Largest overlap, as a fraction.</summary>
        double OverlapMax { get; }
    }
}
