// Stand-in for the node editor's model content parameters: object drafting attributes, linetypes, line widths, hatch patterns.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Drafting.Params
{
    public partial class Param_ObjectDrafting : GH_StandardParam<ObjectDrafting>
    {
        public Param_ObjectDrafting() : base("Drafting Attributes", "Drafting", "Contains a collection of object drafting attributes") { }
    }

    public partial class Param_ObjectDraftingLinetype : GH_StandardParam<ObjectDraftingLinetype>
    {
        public Param_ObjectDraftingLinetype() : base("Object Linetype", "Linetype", "Contains a collection of object linetypes") { }
    }

    public partial class Param_ObjectDraftingColor : GH_StandardParam<ObjectDraftingColor>
    {
        public Param_ObjectDraftingColor() : base("Print Colour", "Print Colour", "Contains a collection of object print colours") { }
    }

    public partial class Param_ObjectDraftingLineWidth : GH_StandardParam<ObjectDraftingLineWidth>
    {
        public Param_ObjectDraftingLineWidth() : base("Print Width", "Print Width", "Contains a collection of object print widths") { }
    }

    public partial class Param_ModelLineWidth : GH_StandardParam<ModelLineWidth>
    {
        public Param_ModelLineWidth() : base("Line Width", "Width", "Contains a collection of print line widths") { }
    }

    public partial class Param_ModelLinetype : GH_StandardParam<ModelLinetype>
    {
        public Param_ModelLinetype() : base("Model Linetype", "Linetype", "Contains a collection of model linetypes") { }
    }

    public partial class Param_ModelHatchPattern : GH_StandardParam<ModelHatchPattern>
    {
        public Param_ModelHatchPattern() : base("Model Hatch Pattern", "Hatch Pattern", "Contains a collection of model hatch patterns") { }
    }
}
