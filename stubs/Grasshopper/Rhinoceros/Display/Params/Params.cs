// Stand-in for the node editor's model content parameters: object display and visibility attributes, display modes, viewports.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Display.Params
{
    public class Param_ObjectDisplay : GH_StandardParam<ObjectDisplay>
    {
        public Param_ObjectDisplay() : base("Display Attributes", "Display", "Contains a collection of object display attributes") { }
    }

    public class Param_ObjectDisplayColor : GH_StandardParam<ObjectDisplayColor>
    {
        public Param_ObjectDisplayColor() : base("Display Colour", "Display Colour", "Contains a collection of object display colours") { }
    }

    public class Param_ObjectDisplayMode : GH_StandardParam<ModelDisplayMode>
    {
        public Param_ObjectDisplayMode() : base("Display Mode", "Display Mode", "Contains a collection of display modes") { }
    }

    public class Param_ObjectVisibility : GH_StandardParam<ObjectVisibility>
    {
        public Param_ObjectVisibility() : base("Visibility Attributes", "Visibility", "Contains a collection of object visibility attributes") { }
    }

    public class Param_ModelStandardViewport : GH_StandardParam<ModelStandardViewport>
    {
        public Param_ModelStandardViewport() : base("Model Viewport", "Viewport", "Contains a collection of model viewports") { }
    }

    public class Param_ModelPageViewport : GH_StandardParam<ModelPageViewport>
    {
        public Param_ModelPageViewport() : base("Page Viewport", "Page", "Contains a collection of page viewports") { }
    }
}
