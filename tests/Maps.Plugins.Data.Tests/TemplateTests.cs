/*
 * Checks the adapter that wraps a tile-set template: one adapter per template, writes that land on
 * the template, property changes forwarded under the adapter's names, and destruction when the
 * template leaves the host. xUnit builds a new instance for each test, so every test starts from a
 * fresh Host holding only the "Overview" template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fei.Applications.Perseus.Project;
using Maps.Plugins.Interfaces;
using Xunit;

namespace Maps.Plugins.Data.Tests
{
    public class TemplateTests
    {
        private readonly Host host = new Host();
        private readonly TileSetTemplate template = new TileSetTemplate { DisplayName = "Overview" };

        public TemplateTests()
        {
            // The template is registered before any adapter exists; the removal test needs it in
            // TileLayers so there is something to remove.
            host.TileLayers.AddTemplate(template);
        }

        [Fact]
        public void TemplateAdapter_IsOnePerTemplate_WritesThrough_AndGivesTheTemplateBack()
        {
            ITileSetTemplate adapter = Adapters.CreateAdapter(template);
            var plugin = Guid.NewGuid();

            adapter.DisplayName = "Fast";
            adapter.Mode = "Snake";
            adapter.AddOrUpdateExternallParameters(plugin, "first");
            // A second call with the same plugin Guid replaces the stored value, so "second" is
            // expected below, not "first".
            adapter.AddOrUpdateExternallParameters(plugin, "second");

            // Identity holds because CreateAdapter returns the cached adapter for a template
            // rather than a new wrapper.
            Assert.Same(adapter, Adapters.CreateAdapter(template));
            Assert.Same(template, Adapters.GetTemplateForAdapter(adapter));
            Assert.Equal("Fast", template.DisplayName);
            Assert.Equal("Snake", template.Mode);
            Assert.Equal("second", adapter.ExternalPluginParameters[plugin]);
            Assert.Same(Adapters.CreateAdapter(template.TileLayer), adapter.TileLayer);
            adapter.RemoveExternallParameters(plugin);
            // The template's own dictionary ends up empty, which shows the adapter edits the
            // template's collection rather than a copy.
            Assert.Empty(template.ExternalPluginParameters);
        }

        [Fact]
        public void TemplateChanges_ArePassedOnUnderTheAdaptersNames()
        {
            var adapter = (INotifyPropertyChanged)Adapters.CreateAdapter(template);
            var changed = new List<string>();
            adapter.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var parameters = new Layer();

            template.TileLayer = new TileLayer();
            template.PluginParametersObject = parameters;
            parameters.DisplayName = "Changed";

            // The order is compared too, and a change inside the parameters object arrives as the
            // dotted name "PluginParametersObject.DisplayName".
            Assert.Equal(new[] { "TileLayer", "PluginParametersObject", "PluginParametersObject.DisplayName" }, changed);
        }

        [Fact]
        public void RemovedTemplate_DestroysItsAdapter()
        {
            ITileSetTemplate adapter = Adapters.CreateAdapter(template);
            bool destroyed = false;
            adapter.Destroyed += (s, e) => destroyed = true;

            // Removing through the host is enough; the adapter reports IsDestroyed and also raises
            // Destroyed.
            host.TileLayers.RemoveTemplate(template);

            Assert.True(adapter.IsDestroyed);
            Assert.True(destroyed);
        }
    }
}
