using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer showing an image pyramid, e.g. an imported image.
    /// </summary>
    public interface IImageLayer : IMultiChannelVisibleLayer
    {
        /// <summary>Height of the full-resolution image.</summary>
        int HeightInPixels { get; }

        /// <summary>Width of the full-resolution image.</summary>
        int WidthInPixels { get; }

        int NumTimeFrames { get; }

        string OriginalFilename { get; }

        int NumPlanes { get; set; }

        /// <summary>Distance between two focus planes.</summary>
        LengthValue PlaneSpacing { get; set; }

        /// <summary>Distance of the first plane to the reference plane.</summary>
        LengthValue FirstPlaneDistance { get; set; }

        IPlaneInfo GetPlaneInfo(int planeIndex);

        /// <summary>The plane shown.</summary>
        int CurrentPlane { get; set; }

        /// <summary>The time frame shown.</summary>
        int CurrentTimeFrame { get; set; }

        int ReferenceChannelIndex { get; set; }
    }
}
