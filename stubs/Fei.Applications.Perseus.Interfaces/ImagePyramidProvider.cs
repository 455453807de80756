// Stand-in for Perseus (host application): the image pyramid provider. Not the real Perseus.
using System;
using System.Collections.Generic;
using Maps.Common.Pyramid;

namespace Fei.Applications.Perseus.Interfaces
{
    public interface IImagePyramidProvider
    {
        ImagePyramid Get(Guid layerGuid);
    }

    /// <summary>
    /// Gives the pyramid the host registered for a layer, or null.
    /// </summary>
    public class ImagePyramidProvider : IImagePyramidProvider
    {
        private readonly Dictionary<Guid, ImagePyramid> pyramids = new Dictionary<Guid, ImagePyramid>();

        public void Register(Guid layerGuid, ImagePyramid pyramid)
        {
            pyramids[layerGuid] = pyramid;
        }

        public ImagePyramid Get(Guid layerGuid)
        {
            ImagePyramid pyramid;
            return pyramids.TryGetValue(layerGuid, out pyramid) ? pyramid : null;
        }
    }
}
