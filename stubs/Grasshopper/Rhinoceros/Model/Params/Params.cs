// Stand-in for the node editor's model content parameters: layers, objects, block definitions and instances, earth anchor points.
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Model.Params
{
    public partial class Param_ModelLayer : GH_StandardParam<ModelLayer>
    {
        public Param_ModelLayer() : base("Model Layer", "Layer", "Contains a collection of model layers") { }
    }

    public partial class Param_ModelObject : GH_StandardParam<ModelObject>
    {
        public Param_ModelObject() : base("Model Object", "Object", "Contains a collection of model objects") { }
    }

    public partial class Param_ModelInstanceDefinition : GH_StandardParam<ModelInstanceDefinition>
    {
        public Param_ModelInstanceDefinition() : base("Model Block Definition", "Block Definition", "Contains a collection of model block definitions") { }
    }

    public partial class Param_EarthAnchorPoint : GH_StandardParam<ModelEarthAnchorPoint>
    {
        public Param_EarthAnchorPoint() : base("Model Earth Location", "Location", "Contains a collection of model earth locations") { }
    }

    public partial class Param_InstanceReference : GH_StandardParam<GH_InstanceReference>
    {
        public Param_InstanceReference() : base("Model Block Instance", "Block Instance", "Contains a collection of model block instances") { }
    }
}
