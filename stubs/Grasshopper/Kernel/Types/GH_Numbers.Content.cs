// Stand-in for the node editor's goo of complex numbers, two-dimensional domains and fields.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial struct Complex
    {
        public static Complex operator *(Complex c, double factor) => new Complex(c.Real * factor, c.Imaginary * factor);
    }

    public partial class GH_ComplexNumber : GH_Goo<Complex>
    {
        public GH_ComplexNumber() { }
        public GH_ComplexNumber(Complex value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Complex";
        public override IGH_Goo Duplicate() => new GH_ComplexNumber(m_value);
    }

    public partial class GH_Interval2D : GH_Goo<UVInterval>
    {
        public GH_Interval2D() { }
        public GH_Interval2D(UVInterval value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Domain²";
        public override IGH_Goo Duplicate() => new GH_Interval2D(m_value);
        public override string ToString() => $"{m_value.U} x {m_value.V}";
    }

    /// <summary>A field of forces in space; here only its name.</summary>
    public partial class GH_Field : GH_Goo<string>
    {
        public override string TypeName => "Field";
        public override IGH_Goo Duplicate() => new GH_Field { m_value = m_value };
    }
}
