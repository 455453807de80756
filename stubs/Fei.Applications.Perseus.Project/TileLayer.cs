// Stand-in for Perseus (host application): tile layers and their tiles. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Fei.Applications.SAL;
using Fei.Types;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using BaseLength = Fei.Applications.Perseus.Base.Types.Length;
using FovRectangle = Fei.Applications.Perseus.Base.Types.FovRectangle;
using Length = Fei.Types.Length;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Position = Fei.Applications.SAL.Position;

namespace Fei.Applications.Perseus.Project
{
    /// <summary>
    /// A grid of tiles (Columns x Rows) acquired on the stage.
    /// </summary>
    public class TileLayer : VisibleLayerBase
    {
        private static readonly string[] dataSizeParameters = { "Columns", "Rows", "ScanResolution", "PixelFormat", "Planes", "TimeFrames" };

        private uint columns = 1;
        private uint rows = 1;
        private TileData[,] tiles = new TileData[0, 0];
        private bool autoCBCorrection;
        private bool disableAutoStitching;
        private Percentage overlapHorizontal = new Percentage(0);
        private Percentage overlapVertical = new Percentage(0);
        private ScanResolution scanResolution = new ScanResolution(1024, 1024, 8);
        private PixelFormat pixelFormat;
        private int referenceChannelIndex;
        private Length tileHfw = new Length(0);
        private TimeSpan? elapsedAcquisitionTime;
        private bool isGeneratedLayer;
        private Guid? registrationOverrideLayer;
        private MaskShape maskShape;
        private bool askToRefreshGridMask = true;
        private bool refreshGridMaskDefault;
        private volatile bool isGridMaskCurrent = true;
        private bool suspendTileUpdates;
        private int planes = 1;
        private Length planeSpacing = new Length(0);
        private Length firstPlaneDistance = new Length(0);
        private int referencePlane;
        private int displayPlane;
        private int firstPlaneIndex;
        private bool planesUnaligned;
        private int timeFrames = 1;
        private bool isSparse;
        private double? acquisitionProgress;
        private TileAcquisitionOrder tileAcquisitionOrder;

        public TileLayer()
        {
            RebuildTiles(false);
            PropertyChanged += OnOwnPropertyChanged;
        }

        public event EventHandler<RotatedEventArgs> LayerRotationChanged;
        public event EventHandler<LocationChangedEventArgs> OriginChanged;
        public event EventHandler<string> DataSizeParameterChanged;

        /// <summary>Raised for each tile that a resize drops.</summary>
        public event EventHandler<EventArgs<TileData>> TileDeleted;

        /// <summary>Raised when Reset replaced all tiles.</summary>
        public event EventHandler TilesReset;

        /// <summary>Raised when Columns or Rows changed.</summary>
        public event EventHandler GridResized;

        public uint Columns { get { return columns; } set { Resize(value, rows); } }
        public uint Rows { get { return rows; } set { Resize(columns, value); } }
        public TileData[,] Tiles => tiles;

        public bool AutoCBCorrection { get { return autoCBCorrection; } set { SetProperty(ref autoCBCorrection, value); } }
        public bool DisableAutoStitching { get { return disableAutoStitching; } set { SetProperty(ref disableAutoStitching, value); } }
        public Percentage OverlapHorizontal { get { return overlapHorizontal; } set { SetProperty(ref overlapHorizontal, value); } }
        public Percentage OverlapVertical { get { return overlapVertical; } set { SetProperty(ref overlapVertical, value); } }
        public ScanResolution ScanResolution { get { return scanResolution; } set { SetProperty(ref scanResolution, value); } }
        public PixelFormat PixelFormat { get { return pixelFormat; } set { SetProperty(ref pixelFormat, value); } }
        public int ReferenceChannelIndex { get { return referenceChannelIndex; } set { SetProperty(ref referenceChannelIndex, value); } }
        public TimeSpan? ElapsedAcquisitionTime { get { return elapsedAcquisitionTime; } set { SetProperty(ref elapsedAcquisitionTime, value); } }
        public bool IsGeneratedLayer { get { return isGeneratedLayer; } set { SetProperty(ref isGeneratedLayer, value); } }
        public Guid? RegistrationOverrideLayer { get { return registrationOverrideLayer; } set { SetProperty(ref registrationOverrideLayer, value); } }
        public MaskShape MaskShape { get { return maskShape; } set { SetProperty(ref maskShape, value); } }
        public bool AskToRefreshGridMask { get { return askToRefreshGridMask; } set { SetProperty(ref askToRefreshGridMask, value); } }
        public bool RefreshGridMaskDefault { get { return refreshGridMaskDefault; } set { SetProperty(ref refreshGridMaskDefault, value); } }
        public bool SuspendTileUpdates { get { return suspendTileUpdates; } set { SetProperty(ref suspendTileUpdates, value); } }
        public int Planes { get { return planes; } set { SetProperty(ref planes, value); } }
        public Length PlaneSpacing { get { return planeSpacing; } set { SetProperty(ref planeSpacing, value); } }
        public Length FirstPlaneDistance { get { return firstPlaneDistance; } set { SetProperty(ref firstPlaneDistance, value); } }
        public int ReferencePlane { get { return referencePlane; } set { SetProperty(ref referencePlane, value); } }
        public int DisplayPlane { get { return displayPlane; } set { SetProperty(ref displayPlane, value); } }
        public int FirstPlaneIndex { get { return firstPlaneIndex; } set { SetProperty(ref firstPlaneIndex, value); } }
        public bool PlanesUnaligned { get { return planesUnaligned; } set { SetProperty(ref planesUnaligned, value); } }
        public int TimeFrames { get { return timeFrames; } set { SetProperty(ref timeFrames, value); } }
        public bool IsSparse { get { return isSparse; } set { SetProperty(ref isSparse, value); } }
        public TileAcquisitionOrder TileAcquisitionOrder { get { return tileAcquisitionOrder; } set { SetProperty(ref tileAcquisitionOrder, value); } }
        public IDictionary<int, IPlaneInfo> PlaneInfos { get; } = new Dictionary<int, IPlaneInfo>();

        /// <summary>False after the layer moved, until UpdateGridMask ran.</summary>
        public bool IsGridMaskCurrent => isGridMaskCurrent;

        public Length TileHfw { get { return tileHfw; } set { SetProperty(ref tileHfw, value); } }

        public Length TileVfw => new Length(TileHfw.Meters * ScanResolution.Height / ScanResolution.Width);

        public Length TotalHfw
        {
            get { return new Length(TileHfw.Meters * Coverage(columns, OverlapHorizontal)); }
            set { TileHfw = new Length(value.Meters / Coverage(columns, OverlapHorizontal)); }
        }

        public Length TotalVfw => new Length(TileVfw.Meters * Coverage(rows, OverlapVertical));

        public Position Origin => GetTransformedOrigin();

        public double? AcquisitionProgress => acquisitionProgress;

        public bool HasAcquiredTiles => CountAcquiredTiles() > 0;

        public bool AllTilesAreAcquired => CountTiles() > 0 && CountTilesToAcquire() == 0;

        public void SetAcquisitionProgress(double? progress)
        {
            SetProperty(ref acquisitionProgress, progress, nameof(AcquisitionProgress));
        }

        public int CountTiles()
        {
            return tiles.Length;
        }

        public int CountAcquiredTiles()
        {
            return tiles.Cast<TileData>().Count(t => t.Acquired);
        }

        public int CountTilesToAcquire()
        {
            return tiles.Cast<TileData>().Count(t => !t.Acquired);
        }

        public int CountVisibleAcquiredTiles()
        {
            return Visible ? CountAcquiredTiles() : 0;
        }

        public void Resize(uint newColumns, uint newRows)
        {
            bool columnsChanged = newColumns != columns;
            bool rowsChanged = newRows != rows;
            if (!columnsChanged && !rowsChanged)
            {
                return;
            }
            columns = newColumns;
            rows = newRows;
            RebuildTiles(true);
            if (columnsChanged)
            {
                OnPropertyChanged(nameof(Columns));
            }
            if (rowsChanged)
            {
                OnPropertyChanged(nameof(Rows));
            }
            GridResized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resizes the grid and its grid mask with it.
        /// </summary>
        public void ResizeWithMask(uint newColumns, uint newRows)
        {
            Resize(newColumns, newRows);
            isGridMaskCurrent = true;
        }

        public Task UpdateGridMask()
        {
            return Task.Run(() => { isGridMaskCurrent = true; });
        }

        public Position GetTransformedOrigin()
        {
            Position p = StagePosition;
            Point origin = TransformHistory.Aggregate().Transform(new Point(p.X.Value, p.Y.Value));
            return new Position(new Quantity(origin.X), new Quantity(origin.Y), p.Z, p.R, p.AT);
        }

        public void SetTransformedOrigin(Position position)
        {
            Matrix inverse = TransformHistory.Aggregate();
            inverse.Invert();
            Point p = inverse.Transform(new Point(position.X.Value, position.Y.Value));
            StagePosition = new Position(new Quantity(p.X), new Quantity(p.Y), position.Z, position.R, position.AT);
        }

        public void SetPlaneInfo(int planeIndex, string label, BaseLength? depth)
        {
            PlaneInfos[planeIndex] = new PlaneInfo(label, depth);
            OnPropertyChanged(nameof(PlaneInfos));
        }

        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            IPlaneInfo info;
            return PlaneInfos.TryGetValue(planeIndex, out info) ? info : null;
        }

        /// <summary>
        /// Deletes the layer's data (folder &lt;project folder&gt;/&lt;layer guid&gt;) and replaces all tiles by fresh ones.
        /// </summary>
        public void Reset(string projectFileSystemLocation)
        {
            string folder = Path.Combine(projectFileSystemLocation, Guid.ToString());
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            RebuildTiles(false);
            TilesReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Deletes the data of one plane (folder &lt;project folder&gt;/&lt;layer guid&gt;/Plane&lt;index&gt;) when asked to.
        /// </summary>
        public void ResetPlane(int planeIndex, bool deleteFiles, PerseusProject project)
        {
            string folder = Path.Combine(project.FileSystemLocation, Guid.ToString(), "Plane" + planeIndex);
            if (deleteFiles && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        public override IFovRectangle GetVisibleBounds()
        {
            return new FovRectangle(new LengthValue(TotalHfw.Meters), new LengthValue(TotalVfw.Meters));
        }

        internal void TileAcquiredChanging(TileData tile, bool acquired)
        {
            bool hadAcquired = HasAcquiredTiles;
            bool allAcquired = AllTilesAreAcquired;
            tile.SetAcquired(acquired);
            RaiseAcquiredChanges(hadAcquired, allAcquired);
        }

        private static double Coverage(uint count, Percentage overlap)
        {
            return 1 + ((double)count - 1) * (1 - overlap.ToDouble());
        }

        // Builds the Columns x Rows grid; keeps the tiles still inside when keepTiles, deleting the others.
        private void RebuildTiles(bool keepTiles)
        {
            bool hadAcquired = HasAcquiredTiles;
            bool allAcquired = AllTilesAreAcquired;
            TileData[,] old = tiles;
            TileData[,] grid = new TileData[columns, rows];
            for (int c = 0; c < columns; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    bool kept = keepTiles && c < old.GetLength(0) && r < old.GetLength(1);
                    grid[c, r] = kept ? old[c, r] : new TileData(this, c, r);
                }
            }
            tiles = grid;
            if (keepTiles)
            {
                foreach (TileData tile in old)
                {
                    if (tile.Column >= columns || tile.Row >= rows)
                    {
                        TileDeleted?.Invoke(this, new EventArgs<TileData>(tile));
                    }
                }
            }
            RaiseAcquiredChanges(hadAcquired, allAcquired);
        }

        private void RaiseAcquiredChanges(bool hadAcquired, bool allAcquired)
        {
            if (hadAcquired != HasAcquiredTiles)
            {
                OnPropertyChanged(nameof(HasAcquiredTiles));
            }
            if (allAcquired != AllTilesAreAcquired)
            {
                OnPropertyChanged(nameof(AllTilesAreAcquired));
            }
        }

        // Raises what follows from a change: the derived sizes, the origin, the rotation and data-size events.
        private void OnOwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(StagePosition):
                case nameof(TransformHistory):
                    isGridMaskCurrent = false;
                    OnPropertyChanged(nameof(Origin));
                    OriginChanged?.Invoke(this, new LocationChangedEventArgs());
                    break;
                case nameof(LayerRotation):
                    isGridMaskCurrent = false;
                    LayerRotationChanged?.Invoke(this, new RotatedEventArgs());
                    break;
                case nameof(TileHfw):
                    OnPropertyChanged(nameof(TileVfw));
                    OnPropertyChanged(nameof(TotalHfw));
                    OnPropertyChanged(nameof(TotalVfw));
                    break;
                case nameof(ScanResolution):
                    OnPropertyChanged(nameof(TileVfw));
                    OnPropertyChanged(nameof(TotalVfw));
                    break;
                case nameof(Columns):
                case nameof(OverlapHorizontal):
                    OnPropertyChanged(nameof(TotalHfw));
                    break;
                case nameof(Rows):
                case nameof(OverlapVertical):
                    OnPropertyChanged(nameof(TotalVfw));
                    break;
            }
            if (dataSizeParameters.Contains(e.PropertyName))
            {
                DataSizeParameterChanged?.Invoke(this, e.PropertyName);
            }
        }
    }

    /// <summary>
    /// One tile of a tile layer's grid, at [Column, Row].
    /// </summary>
    public class TileData
    {
        private bool acquired;

        public TileData(TileLayer tileLayer, int column, int row)
        {
            TileLayer = tileLayer;
            Column = column;
            Row = row;
        }

        public TileLayer TileLayer { get; }
        public int Column { get; }
        public int Row { get; }
        public bool InProgress { get; set; }
        public bool Queued { get; set; }

        public bool Acquired
        {
            get { return acquired; }
            set
            {
                if (acquired != value)
                {
                    TileLayer.TileAcquiredChanging(this, value);
                }
            }
        }

        internal void SetAcquired(bool value)
        {
            acquired = value;
        }
    }

    public class PlaneInfo : IPlaneInfo
    {
        public PlaneInfo(string label, BaseLength? depth)
        {
            Label = label;
            Depth = depth;
        }

        public string Label { get; }
        public BaseLength? Depth { get; }
    }
}
