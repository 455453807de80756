/*
 * Extension methods that carry lengths, angles and stage positions between the plain Length/Angle
 * types, the Base types, the plugin value structs and the SAL position. Each method copies numbers
 * field by field into the target type's constructor. Positions keep the axis order X, Y, Z, R, AT
 * in every direction.
 */
using Fei.Types;
using Maps.Plugins.DataTypes;
using BaseAngle = Fei.Applications.Perseus.Base.Types.Angle;
using BaseLength = Fei.Applications.Perseus.Base.Types.Length;
using BasePosition = Fei.Applications.Perseus.Base.Types.Position;
using SalPosition = Fei.Applications.SAL.Position;

namespace Maps.Common.Extensions
{
    /// <summary>
    /// Converts between the Perseus types, the Perseus base types and the plugin data types.
    /// Lengths are metres and angles radians on every side, so the conversions are exact both ways.
    /// </summary>
    public static class PluginTypeConversions
    {
        public static PositionValue ToPluginType(this SalPosition position)
        {
            // Each axis is copied from its Quantity's Value, and the argument order matches the
            // PositionValue constructor.
            return new PositionValue(position.X.Value, position.Y.Value, position.Z.Value, position.R.Value, position.AT.Value);
        }

        public static AngleValue ToPluginType(this Angle angle)
        {
            // The number comes from ToQuantity rather than a named unit. The reverse ToFeiType
            // states AngleUnit.Radians explicitly.
            return new AngleValue(angle.ToQuantity().Value);
        }

        public static LengthValue ToPluginType(this Length length)
        {
            // A null Length becomes a zero LengthValue, so afterwards a missing length cannot be
            // told apart from 0 m.
            return new LengthValue(length == null ? 0 : length.Meters);
        }

        public static LengthValue ToPluginType(this BaseLength length)
        {
            return new LengthValue(length.Meters);
        }

        public static Length ToFeiType(this LengthValue length)
        {
            return new Length(length.Meters);
        }

        public static Angle ToFeiType(this AngleValue angle)
        {
            return new Angle(angle.Radians, AngleUnit.Radians);
        }

        /// <summary>
        /// As an extension on double, this applies to any double in scope. The value is passed
        /// unchanged, so 0.1 becomes Percentage(0.1).
        /// </summary>
        public static Percentage ToFeiType(this double fraction)
        {
            return new Percentage(fraction);
        }

        public static Length ToFeiType(this BaseLength length)
        {
            return new Length(length.Meters);
        }

        public static Angle ToFeiType(this BaseAngle angle)
        {
            return new Angle(angle.Radians, AngleUnit.Radians);
        }

        public static BaseLength ToBaseType(this Length length)
        {
            return new BaseLength(length.Meters);
        }

        public static BaseAngle ToBaseType(this Angle angle)
        {
            // This goes through ToQuantity, the same way as ToPluginType for Angle.
            return new BaseAngle(angle.ToQuantity().Value);
        }

        public static BasePosition ToBaseType(this SalPosition position)
        {
            // X, Y and Z are wrapped as BaseLength and R and AT as BaseAngle, all taken from the
            // raw Quantity values.
            return new BasePosition(new BaseLength(position.X.Value), new BaseLength(position.Y.Value), new BaseLength(position.Z.Value),
                new BaseAngle(position.R.Value), new BaseAngle(position.AT.Value));
        }

        public static BaseLength ToBaseType(this LengthValue length)
        {
            return new BaseLength(length.Meters);
        }

        public static SalPosition ToSal(this BasePosition position)
        {
            // A null axis becomes 0. For example, a BasePosition whose Z is null yields a SAL
            // position with Z = Quantity(0).
            return new SalPosition(new Quantity(position.X?.Meters ?? 0), new Quantity(position.Y?.Meters ?? 0), new Quantity(position.Z?.Meters ?? 0),
                new Quantity(position.R?.Radians ?? 0), new Quantity(position.AT?.Radians ?? 0));
        }

        public static SalPosition ToSal(this PositionValue position)
        {
            // PositionValue holds plain doubles, so unlike the BasePosition overload there are no
            // null axes to default.
            return new SalPosition(new Quantity(position.X), new Quantity(position.Y), new Quantity(position.Z),
                new Quantity(position.R), new Quantity(position.AT));
        }
    }
}
