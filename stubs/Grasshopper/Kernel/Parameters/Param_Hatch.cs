// Stand-in for the node editor's hatch parameter.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Hatch : GH_StandardParam<GH_Hatch>
    {
        public Param_Hatch() : base("Hatch", "Hatch", "Contains a collection of hatches") { }
    }
}
