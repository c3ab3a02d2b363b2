// Stand-in for the node editor's model content parameters: object render attributes and materials.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Render.Params
{
    public partial class Param_ObjectRender : GH_StandardParam<ObjectRender>
    {
        public Param_ObjectRender() : base("Render Attributes", "Render", "Contains a collection of object render attributes") { }
    }

    public partial class Param_ObjectRenderMaterial : GH_StandardParam<ObjectRenderMaterial>
    {
        public Param_ObjectRenderMaterial() : base("Object Material", "Material", "Contains a collection of object render materials") { }
    }

    public partial class Param_ModelRenderMaterial : GH_StandardParam<ModelRenderMaterial>
    {
        public Param_ModelRenderMaterial() : base("Model Material", "Material", "Contains a collection of model render materials") { }
    }
}
