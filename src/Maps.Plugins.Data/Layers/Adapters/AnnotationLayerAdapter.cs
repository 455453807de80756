namespace Maps.Plugins.Data.Layers.Adapters
{
    using System;
    using System.Windows.Media;
    using Fei.Applications.Perseus.Base.Types;
    using Fei.Applications.Perseus.Project;
    using Maps.Common.Extensions;
    using Maps.Plugins.DataTypes;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.VectorGraphics;
    using FeiTypes = Fei.Types;

    /// <summary>
    /// Provides an adapter layer that presents and handle annotation layers
    /// </summary>
    public class AnnotationLayerAdapter : VisibleLayerAdapter, IAnnotationLayer
    {
        #region Notification Events

        public event EventHandler DragStarted;

        public event EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging;

        public event EventHandler<LayerDraggingEventArgs> Dragging;

        public event EventHandler<LayerDraggedEventArgs> DragFinished;

        #endregion

        private AnnotationLayerMicroscopeDataAdapter microscopeDataAdapter;

        /// <summary>
        /// The layer must be an AnnotationLayer, otherwise the subscriptions throw. Drag events are
        /// re-raised with the adapter as sender. The lambdas tie the adapter's lifetime to the
        /// layer's.
        /// </summary>
        public AnnotationLayerAdapter(Fei.Applications.Perseus.Project.ILayer layer)
            : base(layer)
        {
            AnnotationLayer.DragStarted += (sender, args) => { DragStarted?.Invoke(this, args); };
            AnnotationLayer.PreviewDragging += (sender, args) => { PreviewDragging?.Invoke(this, args); };
            AnnotationLayer.Dragging += (sender, args) => { Dragging?.Invoke(this, args); };
            AnnotationLayer.DragFinished += (sender, args) => { DragFinished?.Invoke(this, args); };
        }

        /// <summary>
        /// Convert the Project properties to the public interface
        /// </summary>
        protected override void Layer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Project property names are mapped to the names of this interface. For example,
            // TotalHfw is raised as Width.
            base.Layer_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "MicroscopeData":
                    // Drops the cached adapter so the next read wraps the new data.
                    microscopeDataAdapter = null;
                    OnPropertyChanged("MicroscopeData");
                    break;
                case "Color":
                    OnPropertyChanged("Color");
                    break;
                case "TotalHfw":
                    OnPropertyChanged("Width");
                    break;
                case "TotalVfw":
                    OnPropertyChanged("Height");
                    break;
                // Origin and StageRotation are both read from StagePosition, so both are raised.
                case "StagePosition":
                    OnPropertyChanged("Origin");
                    OnPropertyChanged("StageRotation");
                    break;
                case "LayerRotation":
                    OnPropertyChanged("Rotation");
                    break;
                case "FillOpacity":
                    OnPropertyChanged("FillOpacity");
                    break;
            }
        }

        /// <summary>
        /// Gets the private AnnotationLayer member.
        /// </summary>
        protected AnnotationLayer AnnotationLayer
        {
            get
            {
                return this.Layer as AnnotationLayer;
            }
        }

        /// <summary>
        /// Gets or sets the color of the layer.
        /// </summary>
        /// <value>The color.</value>
        public System.Drawing.Color Color
        {
            get { return AnnotationLayer.Color; }
            set { AnnotationLayer.Color = value; }
        }

        /// <summary>
        /// Gets or sets the with of the layer.
        /// </summary>
        /// <value>The width.</value>
        public Length Width
        {
            get { return AnnotationLayer.TotalHfw.ToBaseType(); }
            set { AnnotationLayer.TotalHfw = value.ToFeiType(); }
        }

        /// <summary>
        /// Gets or sets the height of the layer.
        /// </summary>
        /// <value>The height.</value>
        public Length Height
        {
            get { return AnnotationLayer.TotalVfw.ToBaseType(); }
            set { AnnotationLayer.TotalVfw = value.ToFeiType(); }
        }

        /// <summary>
        /// Gets or sets the rotation of the layer.
        /// </summary>
        /// <value>The rotation.</value>
        public Angle Rotation
        {
            get { return AnnotationLayer.LayerRotation.ToBaseType(); }
            set { AnnotationLayer.LayerRotation = value.ToFeiType(); }
        }

        /// <summary>
        /// Gets or sets the origin of the layer.
        /// </summary>
        /// <value>The origin.</value>
        public Position Origin
        {
            get { return AnnotationLayer.StagePosition.ToBaseType(); }
            set { AnnotationLayer.StagePosition = value.ToSal(); }
        }
        
        /// <summary>
        /// Gets or sets the stage rotation of the layer.
        /// </summary>
        /// <value>The stage rotation.</value>
        public Angle StageRotation
        {
            get { return AnnotationLayer.StagePosition.GetRotation().ToBaseType(); }
            set 
            {
                // The whole position is replaced, keeping X, Y, Z and AT and swapping only the
                // rotation, so the layer sees a single StagePosition change.
                AnnotationLayer.StagePosition = new Fei.Applications.SAL.Position(AnnotationLayer.StagePosition.X,
                    AnnotationLayer.StagePosition.Y,
                    AnnotationLayer.StagePosition.Z,
                    value.ToFeiType().ToQuantity(),
                    AnnotationLayer.StagePosition.AT);
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the annotation fill color.
        /// </summary>
        /// <value>The opacity.</value>
        public double FillOpacity
        {
            get { return AnnotationLayer.FillOpacity; }
            set { AnnotationLayer.FillOpacity = value; }
        }

        /// <summary>
        /// Gets or sets the notes of the annotatoin.
        /// </summary>
        /// <value>The notes.</value>
        public string Notes
        {
            get { return AnnotationLayer.Notes; }
            set { AnnotationLayer.Notes = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is area.
        /// </summary>
        /// <value><c>true</c> if this instance is area; otherwise, <c>false</c>.</value>
        public bool IsArea
        {
            get { return AnnotationLayer.IsArea; }
        }

        public bool DisplayNotesInCenter
        {
            get
            {
                return AnnotationLayer.DisplayNotesInCenter;
            }
            set
            {
                AnnotationLayer.DisplayNotesInCenter = value;
            }
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                // Matrix is a struct, so every read composes the transform history into a fresh
                // copy.
                return AnnotationLayer.TransformHistory.Aggregate();

            }
        }

        /// <summary>
        /// Gets the transformed origin.
        /// </summary>
        /// <returns></returns>
        public Position GetTransformedOrigin()
        {
            // X and Y are transformed in meters. Z, R and the tilts pass through unchanged. X and
            // Y must have values.
            System.Windows.Point[] tempPoints = new System.Windows.Point[] { new System.Windows.Point( Origin.X.Value.Meters , Origin.Y.Value.Meters )};
            Transform.Transform(tempPoints);
            return new Position( new Length(tempPoints[0].X), new Length(tempPoints[0].Y), Origin.Z, Origin.R, Origin.AT, Origin.BT);
        }

        /// <summary>
        /// Sets the transformed origin.
        /// </summary>
        /// <param name="pos">The position.</param>
        public void SetTransformedOrigin(Position pos)
        {
            // This is the inverse of GetTransformedOrigin. Invert throws when the composed
            // transform is singular. Example: with a translation of (1e-3, 0) m, a position of
            // (5e-3, 2e-3) m stores Origin (4e-3, 2e-3) m.
            System.Windows.Point[] tempPoints = new System.Windows.Point[] {new System.Windows.Point( pos.X.Value.Meters , pos.Y.Value.Meters)};
            Matrix inverse = Transform;
            inverse.Invert();
            inverse.Transform(tempPoints);
            Origin = new Position( new Length(tempPoints[0].X), new Length(tempPoints[0].Y), Origin.Z, Origin.R, Origin.AT, Origin.BT);
        }

        public IAnnotationLayerMicroscopeData MicroscopeData
        {
            get
            {
                // The adapter is created lazily and cached until the layer raises MicroscopeData.
                // It is null when the layer has no microscope data.
                if (microscopeDataAdapter == null && AnnotationLayer.MicroscopeData != null)
                {
                    microscopeDataAdapter = new AnnotationLayerMicroscopeDataAdapter(AnnotationLayer.MicroscopeData);
                }
                return this.microscopeDataAdapter;
            }
        }

        public bool IsEllipse
        {
            get
            {
                return AnnotationLayer.IsEllipse;
            }
            set
            {
                AnnotationLayer.IsEllipse = value;
            }
        }

        /// <summary>
        /// Gets or sets the font format of the layer.
        /// </summary>
        public Maps.Common.Types.FontFormat FontFormat
        {
            get
            {
                return AnnotationLayer.FontFormat;
            }
            set
            {
                AnnotationLayer.FontFormat = value;
            }
        }

        /// <summary>
        /// Getter for VectorGraphics
        /// </summary>
        public System.Collections.Generic.List<VectorGraphicsObject> VectorGraphics
        {
            get
            {
                // The explicit cast throws InvalidCastException if the layer is not a
                // VectorGraphicsLayer.
                return ((Fei.Applications.Perseus.Project.VectorGraphics.VectorGraphicsLayer)AnnotationLayer).VectorGraphics;
            }
        }

        /// <summary>
        /// Gets the Minimum Default Visible Length of the VectorGraphicsLayer
        /// </summary>
        public Length? MinVisibleLength
        {
            get
            {
                return ((Fei.Applications.Perseus.Project.VectorGraphics.VectorGraphicsLayer)AnnotationLayer).MinVisibleLength;
            }
            set
            {
                ((Fei.Applications.Perseus.Project.VectorGraphics.VectorGraphicsLayer)AnnotationLayer).MinVisibleLength = value;
            }
        }
    }
}
