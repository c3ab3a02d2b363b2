// Stand-in for the node editor's model content: ModelLineWidth, a print line width.
using System.Globalization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>A print line width in millimetres; 0 is the thinnest line the device draws.</summary>
    public partial class ModelLineWidth : ModelValue
    {
        public ModelLineWidth() { }
        public ModelLineWidth(double value) { Value = value; }

        public double Value { get; private set; }

        public override bool IsValid => Value >= 0 || Value == -1;
        public override IGH_Goo Duplicate() => new ModelLineWidth(Value);

        /// <summary>Takes a line width, or a number.</summary>
        public override bool CastFrom(object source)
        {
            if (source is ModelLineWidth other) { Value = other.Value; return true; }
            if (GH_Convert.TryConvert(source, out double number)) { Value = number; return true; }
            return false;
        }

        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(double)) { target = (Q)(object)Value; return true; }
            if (typeof(Q) == typeof(GH_Number)) { target = (Q)(object)new GH_Number(Value); return true; }
            return base.CastTo(out target);
        }

        public override string DisplayName => Value == 0 ? "Hairline" : Value < 0 ? "No Print" : Value.ToString(CultureInfo.InvariantCulture) + " mm";
    }
}
