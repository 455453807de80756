// Stand-in for Perseus (host application): the unit types. Not the real Perseus.
using System;
using System.Globalization;

namespace Fei.Types
{
    /// <summary>
    /// A length in metres.
    /// </summary>
    public class Length
    {
        public Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
    }

    public enum AngleUnit
    {
        Radians,
        Degrees
    }

    /// <summary>
    /// An angle given in the unit it was made with.
    /// </summary>
    public class Angle
    {
        public Angle(double value, AngleUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }

        public AngleUnit Unit { get; }

        /// <summary>
        /// The angle in radians.
        /// </summary>
        public Quantity ToQuantity()
        {
            return new Quantity(Unit == AngleUnit.Degrees ? Value * Math.PI / 180.0 : Value);
        }
    }

    /// <summary>
    /// A plain value in SI units.
    /// </summary>
    public struct Quantity
    {
        public Quantity(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>
    /// A percentage kept as a fraction (0.1 = 10 %).
    /// </summary>
    public class Percentage
    {
        public Percentage(double rawValue)
        {
            RawValue = rawValue;
        }

        public double RawValue { get; }

        public double ToDouble()
        {
            return RawValue;
        }

        public override string ToString()
        {
            return (RawValue * 100).ToString("G15", CultureInfo.InvariantCulture) + " %";
        }
    }

    public class PointLength
    {
        public PointLength(Length x, Length y)
        {
            X = x;
            Y = y;
        }

        public Length X { get; }

        public Length Y { get; }
    }
}
