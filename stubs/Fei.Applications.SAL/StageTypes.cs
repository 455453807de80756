// Stand-in for Perseus (host application): the stage and scan types of the microscope layer. Not the real Perseus.
using Fei.Types;

namespace Fei.Applications.SAL
{
    /// <summary>
    /// A stage position: X, Y, Z in metres, R and AT in radians.
    /// </summary>
    public class Position
    {
        public Position(Quantity x, Quantity y, Quantity z, Quantity r, Quantity at)
        {
            X = x;
            Y = y;
            Z = z;
            R = r;
            AT = at;
        }

        public Quantity X { get; }
        public Quantity Y { get; }
        public Quantity Z { get; }
        public Quantity R { get; }
        public Quantity AT { get; }

        public Angle GetRotation()
        {
            return new Angle(R.Value, AngleUnit.Radians);
        }
    }

    public class ScanResolution
    {
        public ScanResolution(int width, int height, int depth)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        public int Width { get; }
        public int Height { get; }
        public int Depth { get; }
    }
}
