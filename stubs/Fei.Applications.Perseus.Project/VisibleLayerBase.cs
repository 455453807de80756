// Stand-in for Perseus (host application): visible layers, their transforms, channels and drags. Not the real Perseus.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.SAL;
using Fei.Types;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Angle = Fei.Types.Angle;
using Length = Fei.Types.Length;
using Position = Fei.Applications.SAL.Position;

namespace Fei.Applications.Perseus.Project
{
    /// <summary>
    /// A layer drawn on the stage: position, rotation, transforms and channels.
    /// </summary>
    public class VisibleLayerBase : LayerGroupBase, IVisibleLayer
    {
        private Position stagePosition = new Position(new Quantity(0), new Quantity(0), new Quantity(0), new Quantity(0), new Quantity(0));
        private Angle layerRotation = new Angle(0, AngleUnit.Radians);
        private double? additiveOpacity;
        private bool paintOverChildren;

        public VisibleLayerBase()
        {
            TransformHistory.Changed += (sender, args) => OnPropertyChanged(nameof(TransformHistory));
        }

        public event EventHandler DragStarted;
        public event EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging;
        public event EventHandler<LayerDraggingEventArgs> Dragging;
        public event EventHandler<LayerDraggedEventArgs> DragFinished;

        public Position StagePosition { get { return stagePosition; } set { SetProperty(ref stagePosition, value); } }
        public Angle LayerRotation { get { return layerRotation; } set { SetProperty(ref layerRotation, value); } }
        public double? AdditiveOpacity { get { return additiveOpacity; } set { SetProperty(ref additiveOpacity, value); } }
        public bool PaintOverChildren { get { return paintOverChildren; } set { SetProperty(ref paintOverChildren, value); } }

        public List<Tuple<string, System.Drawing.Color>> Legend { get; } = new List<Tuple<string, System.Drawing.Color>>();
        public TransformHistory TransformHistory { get; } = new TransformHistory();
        public ObservableCollection<ChannelGroup> ChannelGroups { get; } = new ObservableCollection<ChannelGroup>();
        public ObservableCollection<ChannelDefinition> ChannelDefinitions { get; } = new ObservableCollection<ChannelDefinition>();

        /// <summary>
        /// The layer's width and height on the stage (none for a plain visible layer).
        /// </summary>
        public virtual IFovRectangle GetVisibleBounds()
        {
            return new FovRectangle(new LengthValue(0), new LengthValue(0));
        }

        /// <summary>
        /// Plays a user's drag of the layer by the given deltas.
        /// </summary>
        public void Drag(Length dx, Length dy, Angle dr)
        {
            DragStarted?.Invoke(this, EventArgs.Empty);
            PreviewDragging?.Invoke(this, new PreviewLayerDraggingEventArgs());
            if (dx.Meters != 0 || dy.Meters != 0)
            {
                Position p = StagePosition;
                StagePosition = new Position(new Quantity(p.X.Value + dx.Meters), new Quantity(p.Y.Value + dy.Meters), p.Z, p.R, p.AT);
            }
            if (dr.ToQuantity().Value != 0)
            {
                LayerRotation = new Angle(LayerRotation.ToQuantity().Value + dr.ToQuantity().Value, AngleUnit.Radians);
            }
            Dragging?.Invoke(this, new LayerDraggingEventArgs());
            DragFinished?.Invoke(this, new LayerDraggedEventArgs(dx, dy, dr));
        }
    }

    public class TransformData
    {
        public TransformData(Matrix transform, string description)
        {
            Transform = transform;
            Description = description;
        }

        public Matrix Transform { get; }
        public string Description { get; }
    }

    /// <summary>
    /// The transforms applied to a layer, in order.
    /// </summary>
    public class TransformHistory
    {
        private readonly List<TransformData> items = new List<TransformData>();

        public event EventHandler Changed;

        public void Add(TransformData transform)
        {
            items.Add(transform);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The product of the transforms in the order they were added (identity when none).
        /// </summary>
        public Matrix Aggregate()
        {
            Matrix result = Matrix.Identity;
            foreach (TransformData item in items)
            {
                result = result * item.Transform;
            }
            return result;
        }
    }

    public class ChannelDefinition : IChannelDefinition
    {
        public Guid Guid { get; } = Guid.NewGuid();
        public Guid GroupGuid { get; set; }
        public ushort UserMinPixelIntensity { get; set; }
        public ushort UserMaxPixelIntensity { get; set; }
    }

    public class ChannelGroup : IChannelGroup
    {
        public Guid Guid { get; } = Guid.NewGuid();
    }

    public class PreviewLayerDraggingEventArgs : EventArgs
    {
    }

    public class LayerDraggingEventArgs : EventArgs
    {
    }

    public class LayerDraggedEventArgs : EventArgs
    {
        public LayerDraggedEventArgs(Length xDelta, Length yDelta, Angle rDelta)
        {
            XDelta = xDelta;
            YDelta = yDelta;
            RDelta = rDelta;
        }

        public Length XDelta { get; }
        public Length YDelta { get; }
        public Angle RDelta { get; }
    }

    public class RotatedEventArgs : EventArgs
    {
    }

    public class LocationChangedEventArgs : EventArgs
    {
    }
}
