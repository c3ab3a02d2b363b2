// Stand-in for the node editor's parameters of lights and display materials.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Light : GH_StandardParam<GH_Light> { public Param_Light() : base("Light", "Light", "Contains a collection of lights") { } }
    public partial class Param_OGLShader : GH_StandardParam<GH_Material> { public Param_OGLShader() : base("Shader", "Shader", "Contains a collection of display materials") { } }
}
