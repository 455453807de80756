namespace Maps.Plugins.Data.Layers.Adapters
{
    using Fei.Applications.Perseus.Interfaces;
    using Fei.Applications.Perseus.Project;
    using Maps.Common.Extensions;
    using Maps.Plugins.DataTypes;
    using Maps.Plugins.Interfaces;
    using Maps.Plugins.Interfaces.Services;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Provides an adapter layer that presents and handle image pyramids layers.
    /// </summary>
    internal class ImageLayerAdapter : MultiChannelVisibleLayerAdapter, IImageLayer
    {
        private Fei.Applications.Perseus.Interfaces.IImagePyramidProvider pyramidProvider;

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the ImageLayerAdapter class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="pyramidProvider">The image pyramid provider</param>
        /// <param name="layersManagerService">The layers manager service</param>
        public ImageLayerAdapter(ImagePyramidLayer layer, IImagePyramidProvider pyramidProvider, ILayersManagerService layersManagerService)
            : base(layer)
        {
            this.pyramidProvider = pyramidProvider;
        }
        #endregion Public methods

        protected override void OnDestroyed()
        {
            base.OnDestroyed();
        }

        protected override void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Layer_PropertyChanged(sender, e);
            // These names must match the property names the layer raises exactly; a renamed
            // property would stop the rebuild without any error.
            switch (e.PropertyName)
            {
                case "ChannelDefinitions":
                    RebuildChannelDefinitions();
                    break;
                case "ChannelGroups":
                    RebuildChannelGroups();
                    break;
            }
        }

        /// <summary>
        /// Retrieves layer image provider and size
        /// </summary>
        /// <returns>Size of the layer, or <see cref="Size.Empty"/> if layers provider is not found</returns>
        private Size GetPyramidImageSize()
        {
            // The pyramid is looked up by Guid on every call instead of being cached, so the size
            // always reflects what the provider holds at that moment.
            Maps.Common.Pyramid.ImagePyramid pyramid = pyramidProvider.Get(this.Guid);
            // With no pyramid for this layer, Size.Empty makes WidthInPixels and HeightInPixels
            // report 0 instead of throwing.
            if (pyramid == null)
            {
                return Size.Empty;
            }
            return pyramid.ImageSize;
        }

        #region Project Layer Access

        /// <summary>
        /// Gets the private ImagePyramidLayer member.
        /// </summary>
        protected ImagePyramidLayer ImagePyramidLayer
        {
            get
            {
                // The 'as' cast yields null when Layer is not an ImagePyramidLayer, and the
                // members below use it without a null check.
                return Layer as ImagePyramidLayer;
            }
        }

        #endregion



        #region IImageLayer Members

        /// <summary>
        /// Gets the height in pixels of the image.  This value differs from
        /// the number of pixels of the layers because images are stored in pyramids
        /// which may contain several resolutions of the base image.
        /// </summary>
        /// <value>The height in pixels.</value>
        public int HeightInPixels
        {
            // Each read does its own provider lookup, so reading Width and then Height queries the
            // provider twice.
            get { return GetPyramidImageSize().Height; }
        }

        /// <summary>
        /// Gets the width in pixels of the image.  This value differs from
        /// the number of pixels of the layers because images are stored in pyramids
        /// which may contain several resolutions of the base image.
        /// </summary>
        /// <value>The width in pixels.</value>
        public int WidthInPixels
        {
            get { return GetPyramidImageSize().Width; }
        }



        /// <summary>
        /// Gets the number of time frames in this layer.
        /// </summary>
        /// <value>The num time frames.</value>
        public int NumTimeFrames
        {
            get { return ImagePyramidLayer.NumTimeFrames; }
        }

        /// <summary>
        /// Gets a value representing the original filename ,if any, that this layers's view data.
        /// </summary>
        /// <value></value>
        public string OriginalFilename
        {
            get { return ImagePyramidLayer.OriginalFilename; }
        }

        /// <summary>
        /// Gets or sets the num planes
        /// </summary>
        /// <value>The num planes</value>
        public int NumPlanes
        {
            get
            {
                return ImagePyramidLayer.NumPlanes;
            }
            set
            {
                ImagePyramidLayer.NumPlanes = value;
            }
        }

        /// <summary>
        /// Gets or sets the plane spacing.
        /// This is the distance between two focus planes.
        /// </summary>
        /// <value>The plane spacing.</value>
        public LengthValue PlaneSpacing
        {
            get
            {
                // An unset spacing is reported as a zero length, so callers cannot tell it apart
                // from a spacing of exactly 0.
                if (ImagePyramidLayer.PlaneSpacing != null)
                {
                    return ImagePyramidLayer.PlaneSpacing.ToPluginType();
                }
                return new LengthValue(0);
            }
            set
            {
                ImagePyramidLayer.PlaneSpacing = value.ToFeiType();
            }
        }

        /// <summary>
        /// Gets or sets the distance of the first plane to the reference plane.
        /// </summary>
        /// <value>The first plane distance.</value>
        public LengthValue FirstPlaneDistance
        {
            get
            {
                // As with PlaneSpacing, a missing distance reads as a zero length.
                if (ImagePyramidLayer.FirstPlaneDistance != null)
                {
                    return ImagePyramidLayer.FirstPlaneDistance.ToPluginType();
                }
                return new LengthValue(0);
            }
            set
            {
                ImagePyramidLayer.FirstPlaneDistance = value.ToFeiType();
            }
        }

        /// <summary>
        /// Gets the plane information of the requested plane index.
        /// </summary>
        /// <param name="planeIndex">Index of the plane.</param>
        /// <returns>IPlaneInfo object</returns>
        public IPlaneInfo GetPlaneInfo(int planeIndex)
        {
            // planeIndex is passed on without a range check; out-of-range handling is left to
            // ImagePyramidLayer.
            return ImagePyramidLayer.GetPlaneInfo(planeIndex);
        }

        /// <summary>
        /// Gets or sets teh current plane.  This value defines the plane
        /// that will be shown when viewing this image layer.
        /// </summary>
        /// <value>The index of the current plane.</value>
        public int CurrentPlane
        {
            get
            {
                return ImagePyramidLayer.CurrentPlane;
            }
            set
            {
                // The value is stored without a check against NumPlanes; any clamping or rejection
                // happens in ImagePyramidLayer.
                ImagePyramidLayer.CurrentPlane = value;
            }
        }

        /// <summary>
        /// Gets or sets the current time frame.  This value detimes the time frame
        /// that will be shown when viewing this image layer.
        /// </summary>
        /// <value>The index of the current time frame.</value>
        public int CurrentTimeFrame
        {
            get
            {
                return ImagePyramidLayer.CurrentTimeFrame;
            }
            set
            {
                // No check against NumTimeFrames here; the value is passed straight to the layer.
                ImagePyramidLayer.CurrentTimeFrame = value;
            }
        }

        /// <summary>
        /// Gets or sets the reference channel index.
        /// </summary>
        /// <value>The index of the reference channel.</value>
        public int ReferenceChannelIndex
        {
            get
            {
                return ImagePyramidLayer.ReferenceChannelIndex;
            }
            set
            {
                ImagePyramidLayer.ReferenceChannelIndex = value;
            }
        }
        #endregion
    }
}
