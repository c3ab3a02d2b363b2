// Stand-in for the node editor's model content parameters: fonts.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Params
{
    public partial class Param_ModelFont : GH_StandardParam<ModelFont>
    {
        public Param_ModelFont() : base("Model Font", "Font", "Contains a collection of fonts") { }
    }
}
