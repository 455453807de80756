/*
 * Wraps a project tile layer behind the plugin ITileLayer interface, converting values between Fei
 * and plugin types on each get and set, so the adapter itself stores almost nothing but the
 * project reference and the Tiles wrapper. The constructor builds Tiles and re-raises the wrapped
 * layer's drag, rotation, origin and data-size notifications with the adapter as sender.
 * Layer_PropertyChanged turns each property-name change from the wrapped layer into the adapter's
 * own property name, and also raises the tile-completion and progress events. When a drag really
 * moved or rotated a layer that has a grid mask and no acquired tiles, the mask may be rebuilt on
 * a background task, asking the user first if the layer is set to ask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.Interfaces;
using Fei.Applications.Perseus.Project;
using Fei.Applications.SAL;
using Fei.Types;
using Maps.Common.Extensions;
using Maps.Common.Services;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;
using TileLayer = Fei.Applications.Perseus.Project.TileLayer;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Angle = Fei.Applications.Perseus.Base.Types.Angle;
using Length = Fei.Applications.Perseus.Base.Types.Length;

namespace Maps.Plugins.Data.Layers.Adapters
{
    /// <summary>
    ///     Plugin data type for <see cref="TileLayer" />.
    ///     <remarks>
    ///         Converts Fei <see cref="Fei.Applications.Perseus.Base.Types" /> to
    ///         <see cref="Maps.Plugins.DataTypes" />.
    ///     </remarks>
    /// </summary>
    [DebuggerDisplay("[{" + nameof(DisplayName) + "}]")]
    public class TileLayerAdapter : MultiChannelVisibleLayerAdapter, ITileLayer
    {
        /// <summary>
        /// The 'as' cast yields null when the wrapped layer is not a TileLayer, and every member
        /// below dereferences it without a check, so this adapter must only wrap tile layers.
        /// </summary>
        protected TileLayer TileLayer => Layer as TileLayer;
        /// <summary>
        /// Each service is looked up from MapsServices on every access, not held in a field.
        /// </summary>
        private IHistogramService histogramService => MapsServices.GetService<IHistogramService>();

        /// <summary>
        /// Lock state is looked up by this layer's Guid in the lock service on every read.
        /// </summary>
        public bool IsLocked => layerLockService[Guid].IsLocked;

        private ILayerLockService layerLockService => MapsServices.GetService<ILayerLockService>();

        private IDialogFactoryService dialogFactoryService => MapsServices.GetService<IDialogFactoryService>();

        private IDialogService dialogService => MapsServices.GetService<IDialogService>();

        public bool AutoHistogramEqualization
        {
            get => TileLayer.AutoCBCorrection;
            set => TileLayer.AutoCBCorrection = value;
        }

        public bool DisableAutoStitching
        {
            get => TileLayer.DisableAutoStitching;
            set => TileLayer.DisableAutoStitching = value;
        }

        public uint Columns
        {
            get => TileLayer.Columns;
            set => TileLayer.Columns = value;
        }

        public uint Rows
        {
            get => TileLayer.Rows;
            set => TileLayer.Rows = value;
        }

        /// <summary>
        /// Reads and writes go through the transformed origin, so values are in the layer's
        /// transformed coordinates rather than the raw TileLayer.Origin.
        /// </summary>
        public PositionValue Origin
        {
            get => TileLayer.GetTransformedOrigin().ToPluginType();
            set => TileLayer.SetTransformedOrigin(value.ToSal());
        }

        /// <summary>
        /// A settable delegate, not an event: assigning replaces any earlier handler; the
        /// constructor forwards the wrapped layer's OriginChanged into it.
        /// </summary>
        public EventHandler<LocationChangedEventArgs> OriginChanged { get; set; }

        public AngleValue ScanRotation
        {
            get => TileLayer.LayerRotation.ToPluginType();
            set => TileLayer.LayerRotation = value.ToFeiType();
        }

        public double HorizontalOverlap
        {
            get => TileLayer.OverlapHorizontal.ToDouble();
            set
            {
                // A converted overlap whose raw value is negative infinity is stored as 0%; any
                // other value, negatives included, is stored unchanged.
                var newOverlap = value.ToFeiType();
                TileLayer.OverlapHorizontal = double.IsNegativeInfinity(newOverlap.RawValue)
                    ? new Percentage(0)
                    : newOverlap;
            }
        }

        public double VerticalOverlap
        {
            get => TileLayer.OverlapVertical.ToDouble();
            set
            {
                var newOverlap = value.ToFeiType();

                // Same negative-infinity guard as HorizontalOverlap.
                TileLayer.OverlapVertical = double.IsNegativeInfinity(newOverlap.RawValue)
                    ? new Percentage(0)
                    : newOverlap;
            }
        }

        /// <summary>
        /// Read-only; the tile size changes through SetScanResolution, and a change is reported for
        /// both width and height from the ScanResolution case in Layer_PropertyChanged.
        /// </summary>
        public int TilePixelWidth => TileLayer.ScanResolution.Width;

        public int TilePixelHeight => TileLayer.ScanResolution.Height;

        public PixelFormat PixelFormat
        {
            get => TileLayer.PixelFormat;
            set => TileLayer.PixelFormat = value;
        }

        public int ReferenceChannelIndex
        {
            get => TileLayer.ReferenceChannelIndex;
            set => TileLayer.ReferenceChannelIndex = value;
        }

        public LengthValue TileHfw
        {
            get => PluginTypeConversions.ToPluginType(TileLayer.TileHfw);
            set => TileLayer.TileHfw = PluginTypeConversions.ToFeiType(value);
        }

        public LengthValue TotalHfw
        {
            get => TileLayer.TotalHfw.ToBaseType().ToPluginType();
            set => TileLayer.TotalHfw = value.ToFeiType();
        }

        public LengthValue TotalVfw => TileLayer.TotalVfw.ToPluginType();

        /// <summary>
        /// Created once in the constructor over the wrapped layer and told of destruction in
        /// OnDestroyed.
        /// </summary>
        public ITiles Tiles { get; }

        public bool HasAcquiredTiles => TileLayer.HasAcquiredTiles;

        public bool AllTilesAreAcquired => TileLayer.AllTilesAreAcquired;
        /// <summary>
        /// Raised from Layer_PropertyChanged right after the AllTilesAreAcquired property
        /// notification.
        /// </summary>
        public event EventHandler AllTilesAreAcquiredChanged;
        public TimeSpan? ElapsedAcquisitionTime => TileLayer.ElapsedAcquisitionTime;

        public bool IsGeneratedLayer => TileLayer.IsGeneratedLayer;
        public Guid? RegistrationOverrideLayer
        {
            get => TileLayer.RegistrationOverrideLayer;
            set => TileLayer.RegistrationOverrideLayer = value;
        }
        public void Resize(uint newColumns, uint newRows)
        {
            TileLayer.Resize(newColumns, newRows);
        }

        public MaskShape MaskShape
        {
            get => TileLayer.MaskShape;
            set => TileLayer.MaskShape = value;
        }

        /// <summary>
        /// Copies the Queued flag of each tile yielded by Tiles onto the wrapped layer's tile at
        /// the same column and row, pushing flags set through the wrapper back into the layer.
        /// </summary>
        public void UpdateQueuedState()
        {
            foreach(var tile in Tiles)
            {
                TileLayer.Tiles[tile.Column, tile.Row].Queued = tile.Queued;
            }
        }

        public void ResizeWithMask(uint newColumns, uint newRows)
        {
            TileLayer.ResizeWithMask(newColumns, newRows);
        }

        /// <summary>
        /// Replaces a plain forward of the wrapped layer's DragFinished. A release with X, Y and
        /// rotation deltas all Empty skips the mask refresh, but DragFinished is still forwarded in
        /// every case.
        /// </summary>
        private void OnDragFinished(object sender, LayerDraggedEventArgs args)
        {
            if (args.XDelta.ToBaseType() != Length.Empty ||
                args.YDelta.ToBaseType() != Length.Empty ||
                args.RDelta.ToBaseType() != Angle.Empty)
            {
                TryRefreshGridMask();
            }

            DragFinished?.Invoke(this, args);
        }

        /// <summary>
        /// Acts only for a Grid mask on a layer with no acquired tiles. If AskToRefreshGridMask is
        /// set the user is asked: Yes refreshes; No sets RefreshGridMaskDefault to false, so the
        /// second test fails too and nothing runs. If not asking, the stored default alone decides.
        /// </summary>
        public void TryRefreshGridMask()
        {
            if (TileLayer.MaskShape == MaskShape.Grid && !TileLayer.HasAcquiredTiles)
            {
                if ((TileLayer.AskToRefreshGridMask && AskForTileLayerMaskRefresh()) ||
                    TileLayer.RefreshGridMaskDefault)
                {
                    // The refresh is started on the thread pool and not awaited, so this method
                    // returns before the mask is updated.
                    Task.Run(() => RefreshGridMaskWithWaitingDialog());
                }
            }
        }

        /// <summary>
        /// The waiting dialog is disposed by the using block once UpdateGridMask's task completes
        /// or throws.
        /// </summary>
        private async void RefreshGridMaskWithWaitingDialog()
        {
            using(dialogService.ShowWaitingDialog("Updating mask", "Updating tile layer mask. Please wait..."))
            {
                await TileLayer.UpdateGridMask();
            }
        }

        /// <summary>
        /// Shows a Yes/No warning with a "don't ask again" box. Checking the box clears
        /// AskToRefreshGridMask, and the answer always becomes RefreshGridMaskDefault; e.g. Yes
        /// with the box checked makes later drags refresh silently. Returns that answer.
        /// </summary>
        private bool AskForTileLayerMaskRefresh()
        {
            var dialog = dialogFactoryService.CreateSimpleMessageBoxDialog(
                "Grid mask data obsolete",
                "Grid mask is no more correlated with the grid, do you want to update it ?",
                ButtonPreset.YesNo,
                DialogIcon.Warning);
            dialog.IsNotAgainVisible = true;
            dialogService.ShowCustomDialog(dialog);
            TileLayer.AskToRefreshGridMask = !dialog.IsNotAgainChecked;
            TileLayer.RefreshGridMaskDefault = dialog.Result == Result.Yes;
            return TileLayer.RefreshGridMaskDefault;
        }

        public bool SuspendTileUpdates
        {
            get => TileLayer.SuspendTileUpdates;
            set => TileLayer.SuspendTileUpdates = value;
        }

        public int CountTilesToAcquire()
        {
            return TileLayer.CountTilesToAcquire();
        }

        public int CountAcquiredTiles()
        {
            return TileLayer.CountAcquiredTiles();
        }

        public int CountVisibleAcquiredTiles()
        {
            return TileLayer.CountVisibleAcquiredTiles();
        }

        public int CountTiles()
        {
            return TileLayer.CountTiles();
        }

        public uint Planes
        {
            // In the default unchecked context the casts wrap: a set of 3000000000 becomes
            // -1294967296, and a negative Planes reads back as a large uint.
            get => (uint) TileLayer.Planes;
            set => TileLayer.Planes = (int) value;
        }

        public LengthValue PlaneSpacing {
            get => TileLayer.PlaneSpacing.ToPluginType();
            set => TileLayer.PlaneSpacing = value.ToFeiType();
        }

        public LengthValue FirstPlaneDistance {
            get => TileLayer.FirstPlaneDistance.ToPluginType();
            set => TileLayer.FirstPlaneDistance = value.ToFeiType();
        }

        public int ReferencePlaneIndex {
            get => TileLayer.ReferencePlane;
            set => TileLayer.ReferencePlane = value;
        }

        public int DisplayPlaneIndex {
            get => TileLayer.DisplayPlane;
            set => TileLayer.DisplayPlane = value;
        }

        public int FirstPlaneIndex {
            get => TileLayer.FirstPlaneIndex;
            set => TileLayer.FirstPlaneIndex = value;
        }

        public IDictionary<int, IPlaneInfo> PlaneInfos => TileLayer.PlaneInfos;

        public bool PlanesUnaligned {
            get => TileLayer.PlanesUnaligned;
            set => TileLayer.PlanesUnaligned = value;
        }

        public uint TimeFrames {
            // Same unchecked int/uint casting as Planes.
            get => (uint) TileLayer.TimeFrames;
            set => TileLayer.TimeFrames = (int) value;
        }

        public LengthValue TileVfw => TileLayer.TileVfw.ToPluginType();

        /// <summary>
        /// A null depth is passed through as null; only a present depth is converted with
        /// ToBaseType.
        /// </summary>
        public void SetPlaneInfo(int planeIndex, string label, LengthValue? depth = null)
        {
            if (depth == null)
            {
                TileLayer.SetPlaneInfo(planeIndex, label, null);
                return;
            }

            TileLayer.SetPlaneInfo(planeIndex, label, depth.Value.ToBaseType());
        }

        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            return TileLayer.GetPlaneInfo(planeIndex);
        }

        public bool IsSparse => TileLayer.IsSparse;

        public void Reset()
        {
            // Resets the whole layer against the project's file-system location, which is why the
            // constructor keeps the project.
            TileLayer.Reset(project.FileSystemLocation);
        }

        public void ResetPlane(int planeIndex)
        {
            // Passes the held project along with the plane index.
            TileLayer.ResetPlane(planeIndex, true, project);
        }

        public double? AcquisitionProgress
        {
            get => TileLayer.AcquisitionProgress;
            // The setter calls SetAcquisitionProgress rather than assigning; the change comes back
            // through Layer_PropertyChanged, which also raises AcquisitionProgressChanged.
            set => TileLayer.SetAcquisitionProgress(value);
        }

        public event EventHandler<ProgressEventArgs> AcquisitionProgressChanged;
        /// <summary>
        /// These are settable delegate properties, not events, so assigning one replaces any
        /// earlier handler; the constructor feeds the wrapped layer's matching notifications into
        /// them.
        /// </summary>
        public EventHandler DragStarted { get; set; }
        public EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging { get; set; }
        public EventHandler<LayerDraggingEventArgs> Dragging { get; set; }
        public EventHandler<LayerDraggedEventArgs> DragFinished { get; set; }
        public EventHandler<RotatedEventArgs> ScanRotationChanged { get; set; }
        public EventHandler<PropertyChangedEventArgs> AcquisitionParameterChanged { get; set; }
        public EventHandler<string> DataSizeParameterChanged { get; set; }

        public TileAcquisitionOrder TileAcquisitionOrder
        {
            get => TileLayer.TileAcquisitionOrder;
            set => TileLayer.TileAcquisitionOrder = value;
        }

        /// <summary>
        /// Used only by Reset and ResetPlane.
        /// </summary>
        private readonly PerseusProject project;

        /// <summary>
        /// Each handler re-raises with this adapter as sender so listeners see the plugin type
        /// rather than the project layer; DragFinished goes through OnDragFinished so a grid-mask
        /// refresh can run first.
        /// </summary>
        public TileLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer, PerseusProject project)
            : base(layer)
        {
            this.project = project;
            // Built before any subscription, and after base(layer), so TileLayer is already
            // available.
            Tiles = new Tiles(TileLayer);
            TileLayer.DragStarted += (sender, args) => DragStarted?.Invoke(this, args);
            TileLayer.PreviewDragging += (sender, args) => PreviewDragging?.Invoke(this, args);
            TileLayer.Dragging += (sender, args) => Dragging?.Invoke(this, args);
            TileLayer.DragFinished += OnDragFinished;
            TileLayer.LayerRotationChanged += (sender, args) => ScanRotationChanged?.Invoke(this, args);
            TileLayer.OriginChanged += (sender, args) => OriginChanged?.Invoke(this, args);
            TileLayer.DataSizeParameterChanged += (sender, args) => DataSizeParameterChanged?.Invoke(this, args);
        }

        /// <inheritdoc />
        public void SetScanResolution(int width, int height)
        {
            // Replaces width and height while keeping the current depth.
            TileLayer.ScanResolution = new ScanResolution(width, height, TileLayer.ScanResolution.Depth);
        }

        /// <inheritdoc />
        public void GetScanResolution(out int width, out int height)
        {
            width = TileLayer.ScanResolution.Width;
            height = TileLayer.ScanResolution.Height;
        }
        /// <summary>
        /// The base cleanup runs first, then the Tiles wrapper is told the layer is gone.
        /// </summary>
        protected override void OnDestroyed()
        {
            base.OnDestroyed();
            (Tiles as Tiles)?.LayerDestroyed();
        }

        /// <summary>
        /// The base handler runs first for shared properties. Names that differ are translated,
        /// e.g. AutoCBCorrection to AutoHistogramEqualization and LayerRotation to ScanRotation; a
        /// name not listed raises nothing here.
        /// </summary>
        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(TileLayer.AutoCBCorrection):
                    OnPropertyChanged(nameof(AutoHistogramEqualization));
                    break;
                case nameof(TileLayer.DisableAutoStitching):
                    OnPropertyChanged(nameof(DisableAutoStitching));
                    break;
                case nameof(TileLayer.Columns):
                    OnPropertyChanged(nameof(Columns));
                    break;
                case nameof(TileLayer.Rows):
                    OnPropertyChanged(nameof(Rows));
                    break;
                case nameof(TileLayer.Origin):
                    OnPropertyChanged(nameof(Origin));
                    break;
                case nameof(TileLayer.LayerRotation):
                    OnPropertyChanged(nameof(ScanRotation));
                    break;
                case nameof(TileLayer.OverlapHorizontal):
                    OnPropertyChanged(nameof(HorizontalOverlap));
                    break;
                case nameof(TileLayer.OverlapVertical):
                    OnPropertyChanged(nameof(VerticalOverlap));
                    break;
                case nameof(TileLayer.ScanResolution):
                    // One ScanResolution change is reported as two adapter properties.
                    OnPropertyChanged(nameof(TilePixelWidth));
                    OnPropertyChanged(nameof(TilePixelHeight));
                    break;
                case nameof(TileLayer.PixelFormat):
                    OnPropertyChanged(nameof(PixelFormat));
                    break;
                case nameof(TileLayer.ReferenceChannelIndex):
                    OnPropertyChanged(nameof(ReferenceChannelIndex));
                    break;
                case nameof(TileLayer.TileHfw):
                    OnPropertyChanged(nameof(TileHfw));
                    break;
                case nameof(TileLayer.TileVfw):
                    OnPropertyChanged(nameof(TileVfw));
                    break;

                case nameof(TileLayer.TotalHfw):
                    OnPropertyChanged(nameof(TotalHfw));
                    break;
                case nameof(TileLayer.TotalVfw):
                    OnPropertyChanged(nameof(TotalVfw));
                    break;
                case nameof(TileLayer.HasAcquiredTiles):
                    OnPropertyChanged(nameof(HasAcquiredTiles));
                    break;
                case nameof(TileLayer.AllTilesAreAcquired):
                    OnPropertyChanged(nameof(AllTilesAreAcquired));
                    // The dedicated event follows the PropertyChanged notification, in that order.
                    AllTilesAreAcquiredChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case nameof(TileLayer.IsGeneratedLayer):
                    OnPropertyChanged(nameof(IsGeneratedLayer));
                    break;
                case nameof(TileLayer.RegistrationOverrideLayer):
                    OnPropertyChanged(nameof(RegistrationOverrideLayer));
                    break;
                case nameof(TileLayer.MaskShape):
                    OnPropertyChanged(nameof(MaskShape));
                    break;
                case nameof(TileLayer.SuspendTileUpdates):
                    OnPropertyChanged(nameof(SuspendTileUpdates));
                    break;
                case nameof(TileLayer.Planes):
                    OnPropertyChanged(nameof(Planes));
                    break;
                case nameof(TileLayer.PlaneSpacing):
                    OnPropertyChanged(nameof(PlaneSpacing));
                    break;
                case nameof(TileLayer.FirstPlaneDistance):
                    OnPropertyChanged(nameof(FirstPlaneDistance));
                    break;
                case nameof(TileLayer.ReferencePlane):
                    OnPropertyChanged(nameof(ReferencePlaneIndex));
                    break;
                case nameof(TileLayer.DisplayPlane):
                    OnPropertyChanged(nameof(DisplayPlaneIndex));
                    break;
                case nameof(TileLayer.PlaneInfos):
                    OnPropertyChanged(nameof(PlaneInfos));
                    break;
                case nameof(TileLayer.PlanesUnaligned):
                    OnPropertyChanged(nameof(PlanesUnaligned));
                    break;
                case nameof(TileLayer.TimeFrames):
                    OnPropertyChanged(nameof(TimeFrames));
                    break;
                case nameof(TileLayer.IsSparse):
                    OnPropertyChanged(nameof(IsSparse));
                    break;
                case nameof(TileLayer.AcquisitionProgress):
                    OnPropertyChanged(nameof(AcquisitionProgress));
                    // The event carries the value re-read from the wrapped layer at the time of
                    // the change.
                    AcquisitionProgressChanged?.Invoke(this, new ProgressEventArgs(TileLayer.AcquisitionProgress));
                    break;
                case nameof(TileLayer.TransformHistory):
                    // AggregatedTransform is derived from the transform history, so a history
                    // change is reported as a change of that property.
                    OnPropertyChanged(nameof(AggregatedTransform));
                    break;
                case nameof(TileLayer.ElapsedAcquisitionTime):
                    OnPropertyChanged(nameof(ElapsedAcquisitionTime));
                    break;
                case nameof(TileLayer.TileAcquisitionOrder):
                    OnPropertyChanged(nameof(TileAcquisitionOrder));
                    break;
            }
        }

        /// <summary>
        /// Gives the wrapped TileLayer; a null adapter throws NullReferenceException here because
        /// the property is read on it.
        /// </summary>
        public static implicit operator TileLayer(TileLayerAdapter tlAdapter)
        {
            return tlAdapter.TileLayer;
        }

        #region Overrides

        /// <summary>
        /// Two different adapter objects are equal when they wrap the same TileLayer instance; any
        /// non-adapter object is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var adapter = obj as TileLayerAdapter;

            if (ReferenceEquals(adapter, null))
            {
                return false;
            }

            return ReferenceEquals(TileLayer, adapter.TileLayer);
        }

        /// <summary>
        /// An ITileLayer that is not a TileLayerAdapter is never equal, even if it describes the
        /// same layer.
        /// </summary>
        public bool Equals(ITileLayer other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            var adapter = other as TileLayerAdapter;

            if (ReferenceEquals(adapter, null))
            {
                return false;
            }

            return ReferenceEquals(TileLayer, adapter.TileLayer);
        }

        /// <summary>
        /// Compares the wrapped layer with a project TileLayer by reference.
        /// </summary>
        public bool Equals(TileLayer other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return ReferenceEquals(TileLayer, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Both null gives true through ReferenceEquals; a null x with non-null y gives false;
        /// otherwise the ITileLayer overload of Equals decides, so adapters over one layer compare
        /// equal.
        /// </summary>
        public static bool operator ==(TileLayerAdapter x, ITileLayer y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }

            return x.Equals(y);
        }

        /// <summary>
        /// Defined as the negation of ==, so the null cases match.
        /// </summary>
        public static bool operator !=(TileLayerAdapter x, ITileLayer y)
        {
            return !(x == y);
        }

        #endregion
    }
}
