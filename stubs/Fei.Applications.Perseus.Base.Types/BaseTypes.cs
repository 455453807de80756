// Stand-in for Perseus (host application): the serializable base types. Not the real Perseus.
using System.Runtime.Serialization;
using Maps.Plugins.DataTypes;

namespace Fei.Applications.Perseus.Base.Types
{
    /// <summary>
    /// A length in metres.
    /// </summary>
    [DataContract(Namespace = "Fei.Types")]
    public struct Length
    {
        public static readonly Length Empty = new Length(0);

        [DataMember(Name = "Meters")]
        private double meters;

        public Length(double meters)
        {
            this.meters = meters;
        }

        public double Meters
        {
            get { return meters; }
        }

        public static bool operator ==(Length a, Length b)
        {
            return a.meters == b.meters;
        }

        public static bool operator !=(Length a, Length b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Length && this == (Length)obj;
        }

        public override int GetHashCode()
        {
            return meters.GetHashCode();
        }
    }

    /// <summary>
    /// An angle in radians.
    /// </summary>
    [DataContract(Namespace = "Fei.Types")]
    public struct Angle
    {
        public static readonly Angle Empty = new Angle(0);

        [DataMember(Name = "Radians")]
        private double radians;

        public Angle(double radians)
        {
            this.radians = radians;
        }

        public double Radians
        {
            get { return radians; }
        }

        public static bool operator ==(Angle a, Angle b)
        {
            return a.radians == b.radians;
        }

        public static bool operator !=(Angle a, Angle b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Angle && this == (Angle)obj;
        }

        public override int GetHashCode()
        {
            return radians.GetHashCode();
        }
    }

    /// <summary>
    /// A stage position; each axis may be left out (null).
    /// </summary>
    [DataContract(Namespace = "Fei.Types")]
    public struct Position
    {
        [DataMember(Name = "X")]
        private Length? x;
        [DataMember(Name = "Y")]
        private Length? y;
        [DataMember(Name = "Z")]
        private Length? z;
        [DataMember(Name = "R")]
        private Angle? r;
        [DataMember(Name = "AT")]
        private Angle? at;
        [DataMember(Name = "BT")]
        private Angle? bt;

        public Position(Length? x, Length? y, Length? z = null, Angle? r = null, Angle? at = null, Angle? bt = null)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.r = r;
            this.at = at;
            this.bt = bt;
        }

        public Length? X { get { return x; } }
        public Length? Y { get { return y; } }
        public Length? Z { get { return z; } }
        public Angle? R { get { return r; } }
        public Angle? AT { get { return at; } }
        public Angle? BT { get { return bt; } }
    }

    [DataContract(Namespace = "Fei.Types")]
    public struct SizeLength
    {
        [DataMember(Name = "Width")]
        private Length width;
        [DataMember(Name = "Height")]
        private Length height;

        public SizeLength(Length width, Length height)
        {
            this.width = width;
            this.height = height;
        }

        public Length Width { get { return width; } }
        public Length Height { get { return height; } }
    }

    /// <summary>
    /// The size of a field of view.
    /// </summary>
    [DataContract(Namespace = "Fei.Types")]
    public class FovRectangle : Maps.Plugins.Interfaces.IFovRectangle
    {
        [DataMember(Name = "Width")]
        private double widthMeters;
        [DataMember(Name = "Height")]
        private double heightMeters;

        public FovRectangle(LengthValue width, LengthValue height)
        {
            widthMeters = width.Meters;
            heightMeters = height.Meters;
        }

        public LengthValue Width { get { return new LengthValue(widthMeters); } }
        public LengthValue Height { get { return new LengthValue(heightMeters); } }
    }
}
