// Stand-in for the node editor's model content parameters: unit systems, meshing settings and any model content.
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Params
{
    public partial class Param_ModelUnitSystem : GH_StandardParam<ModelUnitSystem>
    {
        public Param_ModelUnitSystem() : base("Unit System", "Units", "Contains a collection of unit systems") { }
    }

    public partial class Param_ModelMeshingParameters : GH_StandardParam<ModelMeshingParameters>
    {
        public Param_ModelMeshingParameters() : base("Meshing Settings", "Meshing", "Contains a collection of render meshing settings") { }
    }

    /// <summary>Any model content; values that are not model content do not convert.</summary>
    public partial class Param_ModelContent : GH_StandardParam<ModelContent>
    {
        public Param_ModelContent() : base("Model Content", "Content", "Contains a collection of model content") { }
        protected override ModelContent InstantiateT() => null;
    }
}
