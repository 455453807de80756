/*
 * Tests Adapters, which wraps Perseus project layers in plugin-facing layer interfaces and wraps
 * plugin layers as Perseus layers. CreateAdapter picks an adapter class by layer kind, gives back
 * the same instance when asked again for the same layer, and GetLayerForAdapter maps an adapter
 * back to its layer. The tests check that writes through an adapter reach the layer and that
 * change events carry the adapter's property names. They also check that removing layers from the
 * tree, or deleting tiles, destroys their adapters, that group adapters track their children, that
 * transforms compose, and that channels and their histograms are added and removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Fei.Applications.Perseus.Project;
using Fei.Applications.Perseus.Project.VectorGraphics;
using Fei.Applications.SAL;
using Fei.Types;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Xunit;
using FeiLayer = Fei.Applications.Perseus.Project.ILayer;
using PluginLayer = Maps.Plugins.Interfaces.ILayer;

namespace Maps.Plugins.Data.Tests
{
    public class LayerTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own Host
        /// and project.
        /// </summary>
        private readonly Host host = new Host();

        [Fact]
        public void CreateAdapter_GivesTheAdapterOfTheLayersKind_OncePerLayer()
        {
            // Each key is a separate layer instance, paired with the adapter class name expected
            // for it; a vector graphics layer gets the general VisibleLayerAdapter.
            var layers = new Dictionary<FeiLayer, string>
            {
                { new Layer(), "LayerAdapter" },
                { new LayerGroup(), "GroupLayerAdapter" },
                { new VectorGraphicsLayer(), "VisibleLayerAdapter" },
                { new TileLayer(), "TileLayerAdapter" },
                { new AnnotationLayer(), "AnnotationLayerAdapter" },
                { new MeasurementLayer(), "MeasurementLayerAdapter" },
                { new ImagePyramidLayer(), "ImageLayerAdapter" },
            };
            foreach (var layer in layers)
            {
                PluginLayer adapter = Adapters.CreateAdapter(host.Add(layer.Key));

                Assert.Equal(layer.Value, adapter.GetType().Name);
                // The second call passes the layer without adding it again and must return the
                // same adapter object.
                Assert.Same(adapter, Adapters.CreateAdapter(layer.Key));
                Assert.Same(layer.Key, Adapters.GetLayerForAdapter(adapter));
            }
        }

        [Fact]
        public void CreateAdapter_OfATileLayerHandedAsAVisibleLayer_IsItsTileLayerAdapter()
        {
            var tileLayer = host.Add(new TileLayer());

            // Passing the tile layer as a Perseus IVisibleLayer selects the visible-layer
            // overload. It must still give the same tile adapter as the overload that takes the
            // TileLayer.
            Fei.Applications.Perseus.Project.IVisibleLayer visible = tileLayer;
            Maps.Plugins.Interfaces.IVisibleLayer adapter = Adapters.CreateAdapter(visible);

            Assert.IsAssignableFrom<ITileLayer>(adapter);
            Assert.Same(adapter, Adapters.CreateAdapter(tileLayer));
        }

        [Fact]
        public void CreateAdapter_OfAPluginsOwnLayer_IsAPerseusLayerReadingAndWritingThroughToIt()
        {
            var pluginLayer = new PluginOnlyLayer { DisplayName = "Own" };

            // This goes the other way: a layer that exists only on the plugin side becomes a
            // Perseus ILayer.
            FeiLayer perseusLayer = Adapters.CreateAdapter(pluginLayer);
            perseusLayer.Opacity = 0.25;
            perseusLayer.DisplayName = "Renamed";

            Assert.Equal("PluginLayerAdapter", perseusLayer.GetType().Name);
            // The Guid is read from the plugin layer, and the Opacity and DisplayName set on the
            // Perseus side land in the plugin layer.
            Assert.Equal(pluginLayer.Guid, perseusLayer.Guid);
            Assert.Equal(0.25, pluginLayer.Opacity);
            Assert.Equal("Renamed", pluginLayer.DisplayName);
        }

        [Fact]
        public void LayerAdapter_PropertiesGoThrough_AndChangesAreReportedUnderTheAdaptersNames()
        {
            var layer = host.Add(new Layer { DisplayName = "Layer" });
            // A second top-level layer named Taken, so renaming the first one to Taken collides
            // and yields "Taken (2)".
            host.Add(new Layer { DisplayName = "Taken" });
            PluginLayer adapter = Adapters.CreateAdapter((FeiLayer)layer);
            var changed = new List<string>();
            ((INotifyPropertyChanged)adapter).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            int nameChanges = 0;
            // DisplayNameChanged must fire once for the rename, even though the name is changed to
            // a unique one.
            adapter.DisplayNameChanged += (sender, e) => nameChanges++;

            adapter.DisplayName = "Taken";
            adapter.Visible = false;
            adapter.Opacity = 0.5;
            adapter.IsExpanded = true;
            adapter.IsSelected = true;
            adapter.HiddenInTreeview = true;
            adapter.Permissions = LayerPermission.Rename;
            adapter.Metadata["key"] = "value";

            Assert.Equal("Taken (2)", layer.DisplayName);
            Assert.Equal(1, nameChanges);
            Assert.False(layer.Visible);
            Assert.Equal(0.5, layer.Opacity);
            Assert.True(layer.IsExpanded && layer.IsSelected && layer.HiddenInTreeview);
            Assert.Equal(LayerPermission.Rename, layer.Permissions);
            Assert.Equal("value", layer.Metadata["key"]);
            // The names follow the order of the setters above; the Metadata write reaches the
            // layer but raises no PropertyChanged.
            Assert.Equal(new[] { "DisplayName", "Visible", "Opacity", "IsExpanded", "IsSelected", "HiddenInTreeview", "Permissions" }, changed);
        }

        [Fact]
        public void RemovedLayer_HasItsAdapterDestroyed()
        {
            var layer = host.Add(new Layer());
            PluginLayer adapter = Adapters.CreateAdapter((FeiLayer)layer);
            int destroyed = 0;
            adapter.Destroyed += (sender, e) => destroyed++;

            // Only the removal from the project tree happens here, and no call is made on the
            // adapter; Destroyed must still fire exactly once.
            host.Project.Root.Layers.Remove(layer);

            Assert.True(adapter.IsDestroyed);
            Assert.Equal(1, destroyed);
        }

        [Fact]
        public void RemovedGroup_HasItsAdapterAndItsLayersAdaptersDestroyed()
        {
            var group = host.Add(new LayerGroup());
            var child = new AnnotationLayer();
            group.Layers.Add(child);
            var groupAdapter = Adapters.CreateAdapter(group);
            // The child's adapter is taken from the group adapter before removal, so the test can
            // show that it is destroyed along with the group.
            var childAdapter = groupAdapter.Layers.Single();

            host.Project.Root.Layers.Remove(group);

            Assert.True(groupAdapter.IsDestroyed);
            Assert.True(childAdapter.IsDestroyed);
        }

        [Fact]
        public void ResetTileLayerAndDeletedTile_DestroyTheirTileAdapters()
        {
            var tileLayer = host.Add(new TileLayer());
            // Gives two tiles, at [0,0] and [1,0].
            tileLayer.Resize(2, 1);
            ITileLayer adapter = Adapters.CreateAdapter(tileLayer);
            ITile kept = adapter.Tiles[0, 0];
            ITile deleted = adapter.Tiles[1, 0];

            // Shrinking to 1 by 1 drops the [1,0] tile, and only that tile's adapter is destroyed.
            adapter.Resize(1, 1);
            Assert.True(deleted.IsDestroyed);
            Assert.False(kept.IsDestroyed);

            // Reset destroys the remaining tile adapters, but the layer's own adapter stays alive.
            adapter.Reset();
            Assert.True(kept.IsDestroyed);
            Assert.False(adapter.IsDestroyed);
        }

        [Fact]
        public void GroupAdapter_LayersFollowTheGroup()
        {
            var group = host.Add(new LayerGroup());
            var first = new Layer();
            group.Layers.Add(first);
            var groupAdapter = Adapters.CreateAdapter(group);

            var second = new TileLayer();
            group.Layers.Add(second);
            // Layers keep the order in which children were added to the group. The repeated
            // CreateAdapter calls return the cached adapters, so they compare equal to the group
            // adapter's entries.
            Assert.Equal(new PluginLayer[] { Adapters.CreateAdapter((FeiLayer)first), Adapters.CreateAdapter(second) }, groupAdapter.Layers);

            // The removal goes through the Perseus group, and the adapter's list follows without
            // any call on the adapter.
            group.Layers.Remove(first);
            Assert.Equal(new PluginLayer[] { Adapters.CreateAdapter(second) }, groupAdapter.Layers);
        }

        [Fact]
        public void VisibleLayerAdapter_ReadsTheLayer_AndAppliesTransforms()
        {
            var layer = host.Add(new AnnotationLayer
            {
                StagePosition = new Position(new Quantity(0.001), new Quantity(0.002), new Quantity(0.003), new Quantity(0.5), new Quantity(0.1)),
                LayerRotation = new Angle(0.25, AngleUnit.Radians),
                TotalHfw = new Length(0.004),
                TotalVfw = new Length(0.005),
            });
            layer.Legend.Add(Tuple.Create("Gold", System.Drawing.Color.Gold));
            Maps.Plugins.Interfaces.IVisibleLayer adapter = Adapters.CreateAdapter(layer);

            adapter.PaintOverChildren = true;
            adapter.AdditiveOpacity = 0.3;
            // Transforms compose in order: a point (x, y) is shifted to (x+5, y) and then scaled
            // to (2x+10, 2y), which gives the aggregate Matrix(2,0,0,2,10,0) checked below.
            adapter.ApplyTransform(new Matrix(1, 0, 0, 1, 5, 0), "shift");
            adapter.ApplyTransform(new Matrix(2, 0, 0, 2, 0, 0), "scale");

            // The five Quantity values of the layer's position come back as a PositionValue
            // holding the same numbers.
            Assert.Equal(new PositionValue(0.001, 0.002, 0.003, 0.5, 0.1), adapter.StagePosition);
            Assert.Equal(0.25, adapter.LayerRotation.Radians);
            Assert.Equal(0.004, adapter.Width.Meters);
            Assert.Equal(0.005, adapter.Height.Meters);
            Assert.Equal(Tuple.Create("Gold", System.Drawing.Color.Gold), adapter.Legend.Single());
            Assert.True(layer.PaintOverChildren);
            Assert.Equal(0.3, layer.AdditiveOpacity);
            Assert.Equal(new Matrix(2, 0, 0, 2, 10, 0), adapter.AggregatedTransform);
        }

        [Fact]
        public void Channels_ChangeTheLayer_AndTheAdapterFollows()
        {
            var tileLayer = host.Add(new TileLayer());
            var adapter = (IMultiChannelVisibleLayer)Adapters.CreateAdapter(tileLayer);

            // CreateChannel(10, 200) registers a histogram with host.Histograms under the
            // channel's Guid, with those values as its minimum and maximum intensity.
            IChannelDefinition channel = adapter.CreateChannel(10, 200);
            var histogram = host.Histograms.GetHistogram(((ChannelDefinition)channel).Guid);
            Assert.Equal(10, histogram.MinPixelIntensity);
            Assert.Equal(200, histogram.MaxPixelIntensity);

            IChannelGroup group = adapter.CreateChannelGroup();
            adapter.AddChannelGroup(group);
            ((ChannelDefinition)channel).GroupGuid = group.Guid;
            // The first channel is tied to the group through GroupGuid before it is added; loose
            // has no group.
            adapter.AddChannel(channel);
            IChannelDefinition loose = adapter.CreateChannel();
            adapter.AddChannel(loose);
            Assert.Equal(new[] { channel, loose }, adapter.ChannelDefinitions);
            Assert.Equal(new[] { group }, adapter.ChannelGroups);

            // Removing the group also removes its channel and unregisters that channel's
            // histogram, while loose stays.
            adapter.RemoveChannelGroup(group.Guid);
            Assert.Equal(new[] { loose }, adapter.ChannelDefinitions);
            Assert.Empty(tileLayer.ChannelGroups);
            Assert.False(host.Histograms.IsRegistered(((ChannelDefinition)channel).Guid));

            adapter.RemoveChannel(loose);
            Assert.Empty(tileLayer.ChannelDefinitions);

            adapter.AddChannel(adapter.CreateChannel());
            adapter.AddChannelGroup(adapter.CreateChannelGroup());
            // ClearChannels empties both the channels and the groups.
            adapter.ClearChannels();
            Assert.Empty(adapter.ChannelDefinitions);
            Assert.Empty(adapter.ChannelGroups);
        }

        [Fact]
        public void Channels_NotOfThisApplication_AreRefused()
        {
            // The image pyramid layer's adapter is also multi-channel, so the same refusal applies
            // to it.
            var adapter = (IMultiChannelVisibleLayer)Adapters.CreateAdapter(host.Add(new ImagePyramidLayer()));

            // ForeignChannel implements the interfaces but is not the application's channel type,
            // so AddChannel and AddChannelGroup both throw ArgumentException.
            Assert.Throws<ArgumentException>(() => adapter.AddChannel(new ForeignChannel()));
            Assert.Throws<ArgumentException>(() => adapter.AddChannelGroup(new ForeignChannel()));
        }

        /// <summary>
        /// A single class implements both interfaces with only a Guid, so one instance serves both
        /// refusal checks.
        /// </summary>
        private class ForeignChannel : IChannelDefinition, IChannelGroup
        {
            public Guid Guid { get; } = Guid.NewGuid();
        }

        /// <summary>
        /// A minimal plugin layer: ParentVisible is always true, IsDestroyed is always false, and
        /// both events have empty accessors, so subscribing to them does nothing.
        /// </summary>
        private class PluginOnlyLayer : PluginLayer
        {
            public string DisplayName { get; set; }
            public Guid Guid { get; } = Guid.NewGuid();
            public bool IsExpanded { get; set; }
            public bool IsSelected { get; set; }
            public double Opacity { get; set; }
            public bool Visible { get; set; }
            public bool ParentVisible => true;
            public bool HiddenInTreeview { get; set; }
            public bool IsDestroyed => false;
            public LayerPermission Permissions { get; set; }
            public IDictionary<string, string> Metadata { get; } = new Dictionary<string, string>();
            public event EventHandler Destroyed { add { } remove { } }
            public event EventHandler DisplayNameChanged { add { } remove { } }
        }
    }
}
