// Stand-in for the node editor's model content parameters: views and display modes.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Display.Params
{
    public partial class Param_ModelView : GH_StandardParam<ModelView>
    {
        public Param_ModelView() : base("Model View", "View", "Contains a collection of model views") { }
    }

    public partial class Param_ModelDisplayMode : GH_StandardParam<ModelDisplayMode>
    {
        public Param_ModelDisplayMode() : base("Display Mode", "Display Mode", "Contains a collection of display modes") { }
    }
}
