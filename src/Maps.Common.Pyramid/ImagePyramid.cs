using System.Drawing;

namespace Maps.Common.Pyramid
{
    /// <summary>
    /// An image stored in several resolutions; ImageSize is the size of the full-resolution image.
    /// </summary>
    public class ImagePyramid
    {
        public ImagePyramid(Size imageSize)
        {
            ImageSize = imageSize;
        }

        public Size ImageSize { get; }
    }
}
