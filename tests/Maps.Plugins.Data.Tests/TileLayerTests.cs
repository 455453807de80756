/*
 * Exercises the adapter over a TileLayer added to a fresh Host. The tests cover settings written
 * through to the layer, derived sizes, overlap storage, grid resizing and tile counts, deleting
 * data folders on reset, tile adapters and their lifetime, and the grid-mask question after a
 * drag. Drag moves the layer directly. MaskUpdates waits for the mask refresh, which finishes on
 * another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Fei.Applications.Perseus.Project;
using Fei.Types;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Xunit;

namespace Maps.Plugins.Data.Tests
{
    public class TileLayerTests
    {
        private readonly Host host = new Host();
        private readonly TileLayer layer;
        private readonly ITileLayer adapter;

        public TileLayerTests()
        {
            // The layer is first added to the host, so lock, project folder and dialog lookups by
            // its Guid all resolve.
            layer = host.Add(new TileLayer { DisplayName = "Tiles" });
            adapter = Adapters.CreateAdapter(layer);
        }

        [Fact]
        public void Settings_WriteThroughToTheLayer_AndItsChangesReachTheAdapter()
        {
            var changed = new HashSet<string>();
            ((INotifyPropertyChanged)adapter).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            adapter.Columns = 3;
            adapter.TileHfw = new LengthValue(1e-4);
            adapter.HorizontalOverlap = 0.2;
            adapter.SetScanResolution(2048, 1024);
            adapter.Planes = 3;
            layer.AutoCBCorrection = true;
            // The lock is stored in the host's LayerLocks under the layer's Guid, not on the
            // layer, yet the adapter reads it.
            host.LayerLocks[layer.Guid].IsLocked = true;

            Assert.Equal(1e-4, layer.TileHfw.Meters);
            // Three tiles of 1e-4 m with 0.2 overlap at the two seams: 3e-4 - 2*0.2*1e-4 = 2.6e-4
            // m, compared to 12 places.
            Assert.Equal(2.6e-4, adapter.TotalHfw.Meters, 12);
            // The vertical field width follows the 2048x1024 pixel ratio: 1e-4 * 1024/2048 = 5e-5
            // m.
            Assert.Equal(5e-5, adapter.TileVfw.Meters, 12);
            Assert.Equal(1024, adapter.TilePixelHeight);
            Assert.Equal(3, layer.Planes);
            Assert.True(adapter.IsLocked);
            // The set of changed names must contain every listed name; AutoCBCorrection on the
            // layer comes through as "AutoHistogramEqualization", and SetScanResolution raises
            // "TilePixelWidth".
            Assert.Superset(new HashSet<string> { "Columns", "TileHfw", "TotalHfw", "HorizontalOverlap", "TilePixelWidth", "Planes", "AutoHistogramEqualization" }, changed);
        }

        [Fact]
        public void LengthAngleOriginAndOverlap_ReadBackUnchanged()
        {
            var origin = new PositionValue(1.1e-3, -2.3e-3, 4.5e-6, 0.7, -0.1);
            adapter.TileHfw = new LengthValue(1.234567e-5);
            adapter.ScanRotation = new AngleValue(0.123456789);
            adapter.Origin = origin;
            adapter.VerticalOverlap = 0.15;

            // These are exact comparisons, so the conversions to length, angle and position must
            // not round.
            Assert.Equal(1.234567e-5, adapter.TileHfw.Meters);
            Assert.Equal(0.123456789, adapter.ScanRotation.Radians);
            Assert.Equal(origin, adapter.Origin);
            Assert.Equal(0.15, adapter.VerticalOverlap);
        }

        [Fact]
        public void Overlap_NegativeInfinity_IsStoredAsZero()
        {
            adapter.HorizontalOverlap = 0.2;
            adapter.VerticalOverlap = 0.2;
            // Negative infinity overwrites the earlier 0.2 and reaches the layer as a raw zero.
            adapter.HorizontalOverlap = double.NegativeInfinity;
            adapter.VerticalOverlap = double.NegativeInfinity;

            Assert.Equal(0, layer.OverlapHorizontal.RawValue);
            Assert.Equal(0, layer.OverlapVertical.RawValue);
        }

        [Fact]
        public void Resize_ChangesTheTileGridAndTheCounts()
        {
            adapter.Resize(3, 2);
            adapter.Tiles[0, 0].Acquired = true;
            adapter.Tiles[2, 1].Acquired = true;
            // CountTiles counts the whole 3x2 grid whether or not a tile is acquired.
            Assert.Equal(6, adapter.CountTiles());

            // Indexing is [column, row], so shrinking to 2x2 drops column 2 and the acquired tile
            // [2,1]: 1 acquired and 3 left of 4.
            adapter.Resize(2, 2);

            Assert.Equal(2u, adapter.Columns);
            Assert.Equal(4, adapter.Tiles.Count());
            Assert.Equal(1, adapter.CountAcquiredTiles());
            Assert.Equal(3, adapter.CountTilesToAcquire());
        }

        [Fact]
        public void ResetAndResetPlane_DeleteTheLayersDataInTheProjectFolder()
        {
            // The layer's data lives in a folder named by its Guid inside the project folder, with
            // one subfolder per plane.
            string folder = Path.Combine(host.Project.FileSystemLocation, layer.Guid.ToString());
            Directory.CreateDirectory(Path.Combine(folder, "Plane1"));
            adapter.Tiles[0, 0].Acquired = true;

            // ResetPlane(1) deletes only Plane1; Reset then deletes the whole folder and clears
            // the acquired flags.
            adapter.ResetPlane(1);
            Assert.False(Directory.Exists(Path.Combine(folder, "Plane1")));
            adapter.Reset();

            Assert.False(Directory.Exists(folder));
            Assert.Equal(0, adapter.CountAcquiredTiles());
        }

        [Fact]
        public void AcquisitionProgressChanged_ReachesThePluginWithTheAdapterAsSender()
        {
            object sender = null;
            double? progress = null;
            // The sender is captured to show that the adapter, not the layer, raises the event.
            adapter.AcquisitionProgressChanged += (s, e) => { sender = s; progress = e.Progress; };

            adapter.AcquisitionProgress = 0.5;

            Assert.Equal(0.5, progress);
            Assert.Same(adapter, sender);
        }

        [Fact]
        public void Tiles_WriteThroughToTheLayersTiles()
        {
            adapter.Resize(2, 2);
            ITile tile = adapter.Tiles[1, 0];

            tile.Queued = true;
            tile.Acquired = true;

            Assert.Equal(1, tile.Column);
            Assert.True(layer.Tiles[1, 0].Queued);
            Assert.True(layer.HasAcquiredTiles);
        }

        [Fact]
        public void Tile_HasOneAdapter_ThatGivesTheTileBack()
        {
            adapter.Resize(2, 2);
            ITile tile = adapter.Tiles[1, 1];

            // Indexing twice and enumerating give the same tile adapter, and [1,1] is the last
            // tile enumerated.
            Assert.Same(tile, adapter.Tiles[1, 1]);
            Assert.Same(tile, adapter.Tiles.Last());
            Assert.Same(layer.Tiles[1, 1], Adapters.CreateAdapter(tile));
        }

        [Fact]
        public void TileAdapter_KeepsItsHashCode_AfterItsDeletedTileIsCollected()
        {
            // The tile comes from a non-inlined helper, so this frame holds no reference to the
            // removed tile's data during the collection.
            ITile tile = DeletedTile();
            int hash = tile.GetHashCode();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // After collection the adapter's TileData is null, so it does not keep the removed
            // tile alive, yet its hash code stays the same.
            Assert.Null(((Layers.Adapters.TileAdapter)tile).TileData);
            Assert.Equal(hash, tile.GetHashCode());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ITile DeletedTile()
        {
            // A 2x1 grid shrunk to 1x1 removes column 1, so the returned adapter wraps a deleted
            // tile.
            adapter.Resize(2, 1);
            ITile tile = adapter.Tiles[1, 0];
            adapter.Resize(1, 1);
            return tile;
        }

        [Fact]
        public void DragFinished_OfAMovedGridMaskedLayer_AsksAndOnYesUpdatesTheMask()
        {
            object sender = null;
            adapter.DragFinished += (s, e) => sender = s;
            layer.MaskShape = MaskShape.Grid;
            host.Dialogs.Answer = Result.Yes;

            Drag(1e-3);

            // Only one question is shown. Because the answer was Yes, the refresh runs in the
            // background, and MaskUpdates waits for it.
            Assert.Single(host.Dialogs.ShownDialogs);
            Assert.True(MaskUpdates(1));
            Assert.Same(adapter, sender);
        }

        [Fact]
        public void GridMask_IsLeftOnNo_AndAskedAgainNextTime()
        {
            layer.MaskShape = MaskShape.Grid;
            host.Dialogs.Answer = Result.No;

            Drag(1e-3);
            Drag(1e-3);

            // A No answer starts no refresh: no waiting dialog appears, the mask stays stale, and
            // the next drag asks again.
            Assert.Equal(2, host.Dialogs.ShownDialogs.Count);
            Assert.Empty(host.Dialogs.WaitingDialogs);
            Assert.False(layer.IsGridMaskCurrent);
        }

        [Fact]
        public void GridMask_AfterDoNotAskAgain_IsRefreshedWithoutAsking()
        {
            layer.MaskShape = MaskShape.Grid;
            host.Dialogs.Answer = Result.Yes;
            host.Dialogs.AnswerDoNotAskAgain = true;

            Drag(1e-3);
            Assert.True(MaskUpdates(1));
            // With do-not-ask-again set, the second drag refreshes without a question, which gives
            // a second waiting dialog but still one shown dialog.
            Drag(1e-3);

            Assert.Single(host.Dialogs.ShownDialogs);
            Assert.True(MaskUpdates(2));
        }

        [Fact]
        public void GridMask_NoQuestion_WithAcquiredTilesOrWithoutMove()
        {
            layer.MaskShape = MaskShape.Grid;
            // Acquired tiles suppress the question, and so does a zero move after they are
            // cleared.
            layer.Tiles[0, 0].Acquired = true;
            Drag(1e-3);
            layer.Tiles[0, 0].Acquired = false;
            Drag(0);

            Assert.Empty(host.Dialogs.ShownDialogs);
        }

        private void Drag(double meters)
        {
            // Only the first length varies; the second length and the rotation stay zero.
            layer.Drag(new Length(meters), new Length(0), new Angle(0, AngleUnit.Radians));
        }

        // The refresh runs in Task.Run: waits until the count-th waiting dialog closed.
        private bool MaskUpdates(int count)
        {
            var dialogs = host.Dialogs.WaitingDialogs;
            // Waits up to 5000 ms for exactly count waiting dialogs with the last one closed; the
            // null check covers an entry not yet filled. The mask must then be current.
            return SpinWait.SpinUntil(() => dialogs.Count == count && dialogs[count - 1]?.IsClosed == true, 5000)
                && layer.IsGridMaskCurrent;
        }
    }
}
