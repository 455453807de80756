// Stand-in for Perseus (host application): annotation, measurement and image pyramid layers. Not the real Perseus.
using System;
using System.Collections.Generic;
using Fei.Types;
using Maps.Common.Types;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using BaseLength = Fei.Applications.Perseus.Base.Types.Length;
using FovRectangle = Fei.Applications.Perseus.Base.Types.FovRectangle;
using Length = Fei.Types.Length;

namespace Fei.Applications.Perseus.Project
{
    /// <summary>
    /// A drawn annotation (TotalHfw x TotalVfw) with notes.
    /// </summary>
    public class AnnotationLayer : VectorGraphics.VectorGraphicsLayer
    {
        private System.Drawing.Color color;
        private Length totalHfw = new Length(0);
        private Length totalVfw = new Length(0);
        private double fillOpacity;
        private string notes;
        private bool isArea;
        private bool displayNotesInCenter;
        private AnnotationLayerMicroscopeData microscopeData;
        private bool isEllipse;
        private FontFormat fontFormat;

        public System.Drawing.Color Color { get { return color; } set { SetProperty(ref color, value); } }
        public Length TotalHfw { get { return totalHfw; } set { SetProperty(ref totalHfw, value); } }
        public Length TotalVfw { get { return totalVfw; } set { SetProperty(ref totalVfw, value); } }
        public double FillOpacity { get { return fillOpacity; } set { SetProperty(ref fillOpacity, value); } }
        public string Notes { get { return notes; } set { SetProperty(ref notes, value); } }
        public bool IsArea { get { return isArea; } set { SetProperty(ref isArea, value); } }
        public bool DisplayNotesInCenter { get { return displayNotesInCenter; } set { SetProperty(ref displayNotesInCenter, value); } }
        public AnnotationLayerMicroscopeData MicroscopeData { get { return microscopeData; } set { SetProperty(ref microscopeData, value); } }
        public bool IsEllipse { get { return isEllipse; } set { SetProperty(ref isEllipse, value); } }
        public FontFormat FontFormat { get { return fontFormat; } set { SetProperty(ref fontFormat, value); } }

        public override IFovRectangle GetVisibleBounds()
        {
            return new FovRectangle(new LengthValue(TotalHfw.Meters), new LengthValue(TotalVfw.Meters));
        }
    }

    /// <summary>
    /// The microscope an annotation was made on.
    /// </summary>
    public class AnnotationLayerMicroscopeData
    {
        public Guid PluginGuid { get; set; }
        public string ComputerName { get; set; }
        public string MicroscopeModel { get; set; }
        public Version MicroscopeVersion { get; set; }
        public Version ApplicationVersion { get; set; }
        public BaseLength? Focus { get; set; }
    }

    public enum MeasurementType
    {
        Line,
        Rectangle,
        PolyLine,
        Circle
    }

    /// <summary>
    /// A measurement drawn through points on the stage.
    /// </summary>
    public class MeasurementLayer : VisibleLayerBase
    {
        private FontFormat fontFormat;
        private MeasurementType measurementType;

        public FontFormat FontFormat { get { return fontFormat; } set { SetProperty(ref fontFormat, value); } }
        public MeasurementType MeasurementType { get { return measurementType; } set { SetProperty(ref measurementType, value); } }
        public List<PointLength> MeasurementPoints { get; } = new List<PointLength>();
    }

    /// <summary>
    /// An image stored as a pyramid, with planes and time frames.
    /// </summary>
    public class ImagePyramidLayer : VisibleLayerBase
    {
        private int numTimeFrames = 1;
        private string originalFilename;
        private int numPlanes = 1;
        private Length planeSpacing;
        private Length firstPlaneDistance;
        private int currentPlane;
        private int currentTimeFrame;
        private int referenceChannelIndex;

        public int NumTimeFrames { get { return numTimeFrames; } set { SetProperty(ref numTimeFrames, value); } }
        public string OriginalFilename { get { return originalFilename; } set { SetProperty(ref originalFilename, value); } }
        public int NumPlanes { get { return numPlanes; } set { SetProperty(ref numPlanes, value); } }
        public Length PlaneSpacing { get { return planeSpacing; } set { SetProperty(ref planeSpacing, value); } }
        public Length FirstPlaneDistance { get { return firstPlaneDistance; } set { SetProperty(ref firstPlaneDistance, value); } }
        public int CurrentPlane { get { return currentPlane; } set { SetProperty(ref currentPlane, value); } }
        public int CurrentTimeFrame { get { return currentTimeFrame; } set { SetProperty(ref currentTimeFrame, value); } }
        public int ReferenceChannelIndex { get { return referenceChannelIndex; } set { SetProperty(ref referenceChannelIndex, value); } }
        public IDictionary<int, IPlaneInfo> PlaneInfos { get; } = new Dictionary<int, IPlaneInfo>();

        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            IPlaneInfo info;
            return PlaneInfos.TryGetValue(planeIndex, out info) ? info : null;
        }
    }
}
