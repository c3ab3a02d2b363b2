// Stand-in for the node editor's expression values (GH_Variant) and their kinds.
using System;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Expressions
{
    /// <summary>
    /// This stub has only these five kinds of value; the library's variant type also has other
    /// kinds, such as integers and complex numbers.
    /// </summary>
    public enum GH_VariantType { @null, @bool, @double, @string, @point }

    public partial class GH_Variant
    {
        readonly object value;

        public GH_Variant() { Type = GH_VariantType.@null; }
        public GH_Variant(bool value) { this.value = value; Type = GH_VariantType.@bool; }
        public GH_Variant(double value) { this.value = value; Type = GH_VariantType.@double; }
        public GH_Variant(string value) { this.value = value; Type = GH_VariantType.@string; }
        public GH_Variant(Point3d value) { this.value = value; Type = GH_VariantType.@point; }

        public GH_VariantType Type { get; }

        internal object Value => value;

        /// <summary>The value in its goo; null for the null variant.</summary>
        public IGH_Goo ToGoo()
        {
            switch (Type)
            {
                case GH_VariantType.@bool: return new GH_Boolean((bool)value);
                case GH_VariantType.@double: return new GH_Number((double)value);
                case GH_VariantType.@string: return new GH_String((string)value);
                case GH_VariantType.@point: return new GH_Point((Point3d)value);
                default: return null;
            }
        }

        public override string ToString() => Type == GH_VariantType.@null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
