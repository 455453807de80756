/*
 * Declares what a plugin can read and change on an annotation layer. This covers drag events,
 * geometry (size, rotation, origin, stage rotation, transform), appearance, notes, vector graphics
 * and the microscope the annotation was made with. The origin can be read or written either
 * directly or with Transform applied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.Project;
using Maps.Common.Types;
using Maps.Plugins.Interfaces.VectorGraphics;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer with a user drawing (shape, notes, vector graphics).
    /// </summary>
    public interface IAnnotationLayer : IVisibleLayer
    {
        /// <summary>
        /// These are real events, so outside code can only add or remove handlers. ITileLayer
        /// exposes the same handler types as settable properties, which can be replaced wholesale.
        /// </summary>
        event EventHandler DragStarted;

        event EventHandler<PreviewLayerDraggingEventArgs> PreviewDragging;

        event EventHandler<LayerDraggingEventArgs> Dragging;

        event EventHandler<LayerDraggedEventArgs> DragFinished;

        System.Drawing.Color Color { get; set; }

        /// <summary>
        /// The new keyword hides IVisibleLayer.Width, a get-only LengthValue, behind a settable
        /// Length. Code holding the layer as IVisibleLayer still gets the LengthValue member, and
        /// an implementation must supply both.
        /// </summary>
        new Length Width { get; set; }

        /// <summary>
        /// Hides IVisibleLayer.Height in the same way as Width: a settable Length here, a get-only
        /// LengthValue through IVisibleLayer.
        /// </summary>
        new Length Height { get; set; }

        Angle Rotation { get; set; }

        Position Origin { get; set; }

        Angle StageRotation { get; set; }

        /// <summary>Opacity of the fill colour.</summary>
        double FillOpacity { get; set; }

        string Notes { get; set; }

        bool IsArea { get; }

        bool DisplayNotesInCenter { get; set; }

        Matrix Transform { get; }

        /// <summary>The origin with <see cref="Transform"/> applied.</summary>
        Position GetTransformedOrigin();

        /// <summary>
        /// This is the write counterpart of GetTransformedOrigin; Origin itself is the position
        /// without Transform.
        /// </summary>
        void SetTransformedOrigin(Position pos);

        IAnnotationLayerMicroscopeData MicroscopeData { get; }

        bool IsEllipse { get; set; }

        FontFormat FontFormat { get; set; }

        List<VectorGraphicsObject> VectorGraphics { get; }

        Length? MinVisibleLength { get; set; }
    }

    /// <summary>
    ///     The microscope an annotation was made with.
    /// </summary>
    public interface IAnnotationLayerMicroscopeData
    {
        Guid PluginGuid { get; set; }

        string ComputerName { get; set; }

        string MicroscopeModel { get; set; }

        Version MicroscopeVersion { get; set; }

        Version ApplicationVersion { get; set; }

        Length? Focus { get; set; }
    }
}
