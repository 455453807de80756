/*
 * Exposes a project visible layer through the plugin IVisibleLayer interface, converting position
 * and rotation to plugin types, copying the legend into a new list on each read and appending
 * transforms to the layer's history. Layer_PropertyChanged relays four property names after the
 * base handler; Width, Height, Legend and AggregatedTransform are computed on each read and get no
 * notification here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Fei.Applications.Perseus.Project;
using Maps.Common.Extensions;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Color = System.Drawing.Color;

namespace Maps.Plugins.Data.Layers.Adapters
{
    /// <summary>
    ///     Class containing all properties of the VisibleLayerBase inside one class.
    /// </summary>
    public class VisibleLayerAdapter : GroupLayerAdapter, Maps.Plugins.Interfaces.IVisibleLayer
    {
        /// <summary>
        /// The 'as' cast is null when the wrapped layer is not a VisibleLayerBase, and members
        /// below use it unchecked.
        /// </summary>
        protected VisibleLayerBase VisibleLayer => Layer as VisibleLayerBase;

        public VisibleLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            : base(layer)
        {
        }

        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(VisibleLayer.StagePosition):
                    OnPropertyChanged(nameof(StagePosition));
                    break;
                case nameof(VisibleLayer.LayerRotation):
                    OnPropertyChanged(nameof(LayerRotation));
                    break;
                case nameof(VisibleLayer.AdditiveOpacity):
                    OnPropertyChanged(nameof(AdditiveOpacity));
                    break;
                case nameof(VisibleLayer.PaintOverChildren):
                    OnPropertyChanged(nameof(PaintOverChildren));
                    break;
            }
        }

        /// <inheritdoc />
        public List<Tuple<string, Color>> Legend =>
            VisibleLayer.Legend
                        .Select(tuple =>
                                    new Tuple<string, Color>(tuple.Item1,
                                                             tuple.Item2))
                        .ToList();

        /// <inheritdoc />
        public PositionValue StagePosition => VisibleLayer.StagePosition.ToPluginType();

        /// <inheritdoc />
        public AngleValue LayerRotation => VisibleLayer.LayerRotation.ToPluginType();

        /// <inheritdoc />
        public LengthValue Width => VisibleLayer.GetVisibleBounds().Width;

        /// <inheritdoc />
        public LengthValue Height => VisibleLayer.GetVisibleBounds().Height;

        /// <inheritdoc />
        public bool PaintOverChildren
        {
            get => VisibleLayer.PaintOverChildren;
            set => VisibleLayer.PaintOverChildren = value;
        }

        /// <inheritdoc />
        public Matrix AggregatedTransform => VisibleLayer.TransformHistory.Aggregate();

        /// <inheritdoc />
        public void ApplyTransform(Matrix transform, string description)
        {
            // Each call appends to the history, and AggregatedTransform folds the whole history,
            // so every added matrix enters the aggregate.
            VisibleLayer.TransformHistory.Add(new TransformData(transform, description));
        }

        /// <inheritdoc />
        public double? AdditiveOpacity {
            // Nullable, so null is passed straight through to the wrapped layer.
            get => VisibleLayer.AdditiveOpacity;
            set => VisibleLayer.AdditiveOpacity = value;
        }

        /// <inheritdoc />
        public IFovRectangle GetVisibleBounds()
        {
            // Bounds are recomputed on each call; Width and Height each call GetVisibleBounds
            // separately.
            return VisibleLayer.GetVisibleBounds();
        }
    }
}
