// Stand-in for the node editor's model content parameters: render environments and textures; any
// model content also takes the attributes that build it.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Render.Params
{
    public partial class Param_ModelRenderEnvironment : GH_StandardParam<ModelRenderEnvironment>
    {
        public Param_ModelRenderEnvironment() : base("Model Environment", "Environment", "Contains a collection of model render environments") { }
    }

    public partial class Param_ModelRenderTexture : GH_StandardParam<ModelRenderTexture>
    {
        public Param_ModelRenderTexture() : base("Model Texture", "Texture", "Contains a collection of model render textures") { }
    }
}

namespace Grasshopper.Rhinoceros.Params
{
    public partial class Param_ModelContent
    {
        protected override ModelContent PreferredCast(object data) => (data as ModelData.Attributes)?.ToModelData() as ModelContent;
    }
}
