// Stand-in for Perseus (host application): the histograms of the image channels. Not the real Perseus.
using System;
using System.Collections.Generic;

namespace Fei.Applications.Perseus.Interfaces
{
    public interface IHistogram
    {
        ushort MinPixelIntensity { get; set; }

        ushort MaxPixelIntensity { get; set; }
    }

    public interface IHistogramService
    {
        IHistogram GetHistogram(Guid channelGuid);

        void UnregisterHistogram(Guid channelGuid);
    }

    /// <summary>
    /// The displayed intensity range of a channel; a new one spans the full range.
    /// </summary>
    public class Histogram : IHistogram
    {
        public ushort MinPixelIntensity { get; set; } = ushort.MinValue;

        public ushort MaxPixelIntensity { get; set; } = ushort.MaxValue;
    }

    /// <summary>
    /// Keeps one histogram per channel, registered on first use.
    /// </summary>
    public class HistogramService : IHistogramService
    {
        private readonly Dictionary<Guid, Histogram> histograms = new Dictionary<Guid, Histogram>();

        public IHistogram GetHistogram(Guid channelGuid)
        {
            Histogram histogram;
            if (!histograms.TryGetValue(channelGuid, out histogram))
            {
                histogram = new Histogram();
                histograms.Add(channelGuid, histogram);
            }
            return histogram;
        }

        public void UnregisterHistogram(Guid channelGuid)
        {
            histograms.Remove(channelGuid);
        }

        /// <summary>
        /// Whether the channel has a histogram, so the host can see what was unregistered.
        /// </summary>
        public bool IsRegistered(Guid channelGuid)
        {
            return histograms.ContainsKey(channelGuid);
        }
    }
}
