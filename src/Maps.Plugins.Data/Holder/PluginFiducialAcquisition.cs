/*
 * Holds a fixed record of one fiducial acquisition: the image file path, untyped acquisition
 * parameters, stage position, field of view, pixel resolution and pixel size, all set once in the
 * constructor behind private setters.
 */
using Fei.Applications.Perseus.Base.Types;
using Maps.Plugins.Interfaces;

namespace Maps.Plugins.Data.Holder
{
    /// <summary>
    /// Informations about the fiducial acquisition.
    /// </summary>
    public class AcquisitionInfo : IFiducialAcquisitionInfo
    {
        public FovRectangle FOV { get; private set; }

        public SizeLength PixelSize { get; private set; }

        public Position StagePosition { get; private set; }

        /// <summary>
        /// Stores every argument as given without validation; the width argument comes before the
        /// height in the parameter list.
        /// </summary>
        public AcquisitionInfo(string filePath, object parameters, 
            Position stagePosition, FovRectangle fov, int resolutionPixelWidth, int resolutionPixelHeight,
            SizeLength pixelSize)
        {
            this.FOV = fov;
            this.PixelSize = pixelSize;
            this.StagePosition = stagePosition;
            this.FilePath = filePath;
            this.AcquisitionParameters = parameters;
            this.ResolutionPixelHeight = resolutionPixelHeight;
            this.ResolutionPixelWidth = resolutionPixelWidth;
        }

        public string FilePath { get; private set; }

        public object AcquisitionParameters { get; private set; }
        
        /// <summary>
        /// PixelSizeHeight and PixelSizeWidth read through to PixelSize instead of storing copies,
        /// so they always match it.
        /// </summary>
        public Length PixelSizeHeight
        {
            get
            {
                return this.PixelSize.Height;
            }
        }
        
        public Length PixelSizeWidth
        {
            get
            {
                return this.PixelSize.Width;
            }
        }

        public int ResolutionPixelHeight { get; private set; }

        public int ResolutionPixelWidth { get; private set; }
    }
}
