using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Maps.Plugins.DataTypes;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer drawn on the map, with a position, a rotation and a size.
    /// </summary>
    public interface IVisibleLayer : ILayer
    {
        List<Tuple<string, System.Drawing.Color>> Legend { get; }

        PositionValue StagePosition { get; }

        AngleValue LayerRotation { get; }

        /// <summary>Width of the visible bounds.</summary>
        LengthValue Width { get; }

        /// <summary>Height of the visible bounds.</summary>
        LengthValue Height { get; }

        bool PaintOverChildren { get; set; }

        /// <summary>All transforms of the layer's history, combined.</summary>
        Matrix AggregatedTransform { get; }

        void ApplyTransform(Matrix transform, string description);

        double? AdditiveOpacity { get; set; }

        IFovRectangle GetVisibleBounds();
    }

    /// <summary>
    ///     A visible layer whose image has several channels.
    /// </summary>
    public interface IMultiChannelVisibleLayer : IVisibleLayer
    {
        /// <summary>Creates a channel; it still has to be added.</summary>
        IChannelDefinition CreateChannel();

        IChannelDefinition CreateChannel(ushort minPixelIntensity, ushort maxPixelIntensity);

        void AddChannel(IChannelDefinition channelDefinition);

        void RemoveChannel(IChannelDefinition channelDefinition);

        IChannelGroup CreateChannelGroup();

        void AddChannelGroup(IChannelGroup channelGroup);

        void RemoveChannelGroup(Guid channelGroupId);

        /// <summary>Removes the group and its channels.</summary>
        void RemoveChannelGroup(IChannelGroup channelGroup);

        ReadOnlyObservableCollection<IChannelDefinition> ChannelDefinitions { get; }

        ReadOnlyObservableCollection<IChannelGroup> ChannelGroups { get; }

        void ClearChannels();
    }
}
