/*
 * Tests the image, annotation and measurement adapters. Pixel sizes come from a pyramid registered
 * under the layer's Guid. Plane and position values are written through to the Perseus layer.
 * Drags and changes are passed on as adapter events. Origins are converted through an applied
 * rotation, and measurement types are mapped to the plugin enum, with an unsupported type
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Applications.Perseus.Project;
using Maps.Common.Pyramid;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Xunit;
using FeiAngle = Fei.Types.Angle;
using FeiLength = Fei.Types.Length;

namespace Maps.Plugins.Data.Tests
{
    public class OtherLayerTests
    {
        private readonly Host host = new Host();

        [Fact]
        public void ImageLayer_ReadsThePyramidSizeAndThePlanes()
        {
            var layer = host.Add(new ImagePyramidLayer { NumTimeFrames = 4 });
            var planeInfo = new PlaneInfo("Top", null);
            // Plane infos are indexed by plane number; plane 1 is the one read back below.
            layer.PlaneInfos[1] = planeInfo;
            // The adapter reads its pixel width and height from the pyramid registered under the
            // layer's Guid, here 640 by 480.
            host.Pyramids.Register(layer.Guid, new ImagePyramid(new System.Drawing.Size(640, 480)));
            IImageLayer image = Adapters.CreateAdapter(layer);

            image.PlaneSpacing = new LengthValue(2e-6);
            image.CurrentPlane = 1;

            Assert.Equal(640, image.WidthInPixels);
            Assert.Equal(480, image.HeightInPixels);
            Assert.Equal(4, image.NumTimeFrames);
            Assert.Equal(2e-6, layer.PlaneSpacing.Meters);
            Assert.Equal(1, layer.CurrentPlane);
            Assert.Same(planeInfo, image.GetPlaneInfo(1));
        }

        [Fact]
        public void ImageLayer_WithoutPyramidOrPlaneSpacing_GivesZero()
        {
            // With no pyramid registered and no plane spacing set, the sizes and distances read as
            // zero instead of throwing.
            IImageLayer image = Adapters.CreateAdapter(host.Add(new ImagePyramidLayer()));

            Assert.Equal(0, image.WidthInPixels);
            Assert.Equal(0, image.HeightInPixels);
            Assert.Equal(0, image.PlaneSpacing.Meters);
            Assert.Equal(0, image.FirstPlaneDistance.Meters);
        }

        [Fact]
        public void AnnotationLayer_WritesThrough_AndPassesOnChangesAndDrags()
        {
            var layer = host.Add(new AnnotationLayer { MicroscopeData = new AnnotationLayerMicroscopeData { MicroscopeModel = "Helios" } });
            IAnnotationLayer annotation = Adapters.CreateAdapter(layer);
            var changed = new HashSet<string>();
            ((INotifyPropertyChanged)annotation).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            object dragged = null;
            // Records the event's sender, which must be the annotation adapter and not the Perseus
            // layer.
            annotation.DragFinished += (s, e) => dragged = s;

            annotation.Width = new Length(3e-4);
            annotation.StageRotation = new Angle(0.5);
            // Dragging the Perseus layer 1 mm in X must move the adapter's Origin X to 1e-3 m and
            // report an Origin change.
            layer.Drag(new FeiLength(1e-3), new FeiLength(0), new FeiAngle(0, Fei.Types.AngleUnit.Radians));

            Assert.Equal(3e-4, layer.TotalHfw.Meters);
            Assert.Equal(0.5, layer.StagePosition.R.Value);
            Assert.Equal(1e-3, annotation.Origin.X.Value.Meters);
            Assert.Equal("Helios", annotation.MicroscopeData.MicroscopeModel);
            // This is a superset check, so other property names may also be reported.
            Assert.Superset(new HashSet<string> { "Width", "Origin", "StageRotation" }, changed);
            Assert.Same(annotation, dragged);
        }

        [Fact]
        public void TransformedOrigin_SetAndGot_AgreeThroughARotation()
        {
            IAnnotationLayer annotation = Adapters.CreateAdapter(host.Add(new AnnotationLayer()));
            var rotation = Matrix.Identity;
            // WPF's Matrix.Rotate(90) maps a point (x, y) to (-y, x).
            rotation.Rotate(90);
            annotation.ApplyTransform(rotation, "Rotate");

            // The origin is stored untransformed: (2 mm, -1 mm) rotated by 90 degrees gives the
            // requested (1 mm, 2 mm). The 12-digit precision allows for the rounding in cos 90°.
            annotation.SetTransformedOrigin(new Position(new Length(1e-3), new Length(2e-3)));

            Position transformed = annotation.GetTransformedOrigin();
            Assert.Equal(1e-3, transformed.X.Value.Meters, 12);
            Assert.Equal(2e-3, transformed.Y.Value.Meters, 12);
            Assert.Equal(2e-3, annotation.Origin.X.Value.Meters, 12);
            Assert.Equal(-1e-3, annotation.Origin.Y.Value.Meters, 12);
        }

        [Fact]
        public void MeasurementLayer_GivesItsTypeAndItsPointsAsPositions()
        {
            var layer = host.Add(new MeasurementLayer { MeasurementType = Fei.Applications.Perseus.Project.MeasurementType.PolyLine });
            // A point of (1 mm, -2 mm) comes back as a Position with those X and Y lengths.
            layer.MeasurementPoints.Add(new Fei.Types.PointLength(new FeiLength(1e-3), new FeiLength(-2e-3)));
            IMeasurementLayer measurement = Adapters.CreateAdapter(layer);

            Position point = measurement.Points.Single();

            Assert.Equal(Maps.Plugins.Interfaces.MeasurementType.PolyLine, measurement.MeasurementType);
            Assert.Equal(1e-3, point.X.Value.Meters);
            Assert.Equal(-2e-3, point.Y.Value.Meters);
        }

        [Fact]
        public void MeasurementLayer_OfAnUnsupportedType_ThrowsNotSupported()
        {
            var layer = host.Add(new MeasurementLayer { MeasurementType = Fei.Applications.Perseus.Project.MeasurementType.Circle });

            // Circle has no plugin-side counterpart. The lambda both creates the adapter and reads
            // MeasurementType, so either step may throw NotSupportedException.
            Assert.Throws<NotSupportedException>(() => Adapters.CreateAdapter(layer).MeasurementType);
        }
    }
}
