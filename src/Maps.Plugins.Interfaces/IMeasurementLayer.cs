using System.Collections.Generic;
using Fei.Applications.Perseus.Base.Types;
using Maps.Common.Types;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     A layer with a measurement drawn on the map.
    /// </summary>
    public interface IMeasurementLayer : IVisibleLayer
    {
        FontFormat FontFormat { get; set; }

        MeasurementType MeasurementType { get; }

        IList<Position> Points { get; }
    }

    /// <summary>
    ///     The shape of a measurement.
    /// </summary>
    public enum MeasurementType
    {
        Line,
        Rectangle,
        PolyLine
    }
}
