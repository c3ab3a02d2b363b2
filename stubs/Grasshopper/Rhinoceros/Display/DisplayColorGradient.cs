// Stand-in for the node editor's model content: DisplayColorGradient, a colour gradient value, and its parameter.
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>A colour gradient (a hatch's fill style).</summary>
    public partial class DisplayColorGradient : GH_Goo<ColorGradient>
    {
        public DisplayColorGradient() { }
        public DisplayColorGradient(ColorGradient value) : base(value) { }

        public override string TypeName => "Colour Gradient";
        public override IGH_Goo Duplicate() => new DisplayColorGradient(m_value?.Duplicate());
    }
}

namespace Grasshopper.Rhinoceros.Display.Params
{
    public partial class Param_DisplayColorGradient : GH_StandardParam<DisplayColorGradient>
    {
        public Param_DisplayColorGradient() : base("Colour Gradient", "Gradient", "Contains a collection of colour gradients") { }
    }
}
