using System;

namespace Maps.Plugins.DataTypes
{
    /// <summary>
    /// A length as plugins see it, in metres.
    /// </summary>
    public struct LengthValue
    {
        public LengthValue(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
    }

    /// <summary>
    /// An angle as plugins see it, in radians.
    /// </summary>
    public struct AngleValue
    {
        public AngleValue(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }
    }

    /// <summary>
    /// A stage position as plugins see it: X, Y, Z in metres, R and AT in radians.
    /// </summary>
    public struct PositionValue
    {
        public PositionValue(double x, double y, double z, double r, double at)
        {
            X = x;
            Y = y;
            Z = z;
            R = r;
            AT = at;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double R { get; }
        public double AT { get; }
    }

    /// <summary>
    /// Reports the acquisition progress of a tile layer.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double? progress)
        {
            Progress = progress;
        }

        public double? Progress { get; }
    }
}
