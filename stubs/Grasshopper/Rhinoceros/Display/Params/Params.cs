// Stand-in for the node editor's model content parameters: object display and visibility attributes, display modes, viewports.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Display.Params
{
    public partial class Param_ObjectDisplay : GH_StandardParam<ObjectDisplay>
    {
        public Param_ObjectDisplay() : base("Display Attributes", "Display", "Contains a collection of object display attributes") { }
    }

    public partial class Param_ObjectDisplayColor : GH_StandardParam<ObjectDisplayColor>
    {
        public Param_ObjectDisplayColor() : base("Display Colour", "Display Colour", "Contains a collection of object display colours") { }
    }

    public partial class Param_ObjectDisplayMode : GH_StandardParam<ModelDisplayMode>
    {
        public Param_ObjectDisplayMode() : base("Display Mode", "Display Mode", "Contains a collection of display modes") { }
    }

    public partial class Param_ObjectVisibility : GH_StandardParam<ObjectVisibility>
    {
        public Param_ObjectVisibility() : base("Visibility Attributes", "Visibility", "Contains a collection of object visibility attributes") { }
    }

    public partial class Param_ModelStandardViewport : GH_StandardParam<ModelStandardViewport>
    {
        public Param_ModelStandardViewport() : base("Model Viewport", "Viewport", "Contains a collection of model viewports") { }
    }

    public partial class Param_ModelPageViewport : GH_StandardParam<ModelPageViewport>
    {
        public Param_ModelPageViewport() : base("Page Viewport", "Page", "Contains a collection of page viewports") { }
    }
}
