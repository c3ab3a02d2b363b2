// Stand-in for the editor's plain value types used by the plug-in's comparer.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial struct Complex
    {
        public Complex(double real, double imaginary) { Real = real; Imaginary = imaginary; }
        public double Real { get; }
        public double Imaginary { get; }
        public override string ToString() => $"{Real}{(Imaginary < 0 ? "-" : "+")}{System.Math.Abs(Imaginary)}i";
    }

    public partial struct UVInterval
    {
        public UVInterval(Interval u, Interval v) { U = u; V = v; }
        public Interval U { get; }
        public Interval V { get; }
        public double V0 => V.T0;
        public double V1 => V.T1;
    }
}
