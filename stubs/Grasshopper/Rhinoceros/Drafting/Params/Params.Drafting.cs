// Stand-in for the node editor's model content parameters: hatch pattern lines.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Drafting.Params
{
    public partial class Param_ModelHatchLine : GH_StandardParam<ModelHatchLine>
    {
        public Param_ModelHatchLine() : base("Model Hatch Line", "Hatch Line", "Contains a collection of hatch pattern lines") { }
    }
}
