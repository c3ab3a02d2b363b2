// Stand-in for the node editor's model content: a colour gradient value read and shown with its stops, and the colour stop value.
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace Grasshopper.Rhinoceros.Display
{
    public partial class DisplayColorGradient
    {
        /// <summary>A copy, so that an edit downstream leaves this value as it is.</summary>
        public override object ScriptVariable() => m_value?.Duplicate();

        public override string ToString() => m_value is null ? "<null>" : $"{m_value.GradientType} repeat {m_value.Repeat.ToString(System.Globalization.CultureInfo.InvariantCulture)} [{string.Join("; ", m_value.GetColorStops())}]";
    }

    /// <summary>A colour stop; a colour alone (or its text "R,G,B") is a stop without a position (NaN).</summary>
    public partial class DisplayColorStop : GH_Goo<ColorStop>
    {
        public DisplayColorStop() { }
        public DisplayColorStop(ColorStop value) : base(value) { }

        public override bool IsValid => !m_value.Color.IsEmpty;
        public override string TypeName => "Colour Stop";
        public override IGH_Goo Duplicate() => new DisplayColorStop(m_value);

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is ColorStop stop) { m_value = stop; return true; }
            if (!GH_Convert.TryConvert(source, out Color color)) return false;
            m_value = new ColorStop(color, double.NaN);
            return true;
        }
    }
}

namespace Grasshopper.Rhinoceros.Display.Params
{
    public partial class Param_DisplayColorStop : GH_StandardParam<DisplayColorStop>
    {
        public Param_DisplayColorStop() : base("Colour Stop", "Stop", "Contains a collection of gradient colour stops") { }
    }
}
