// Stand-in for the node editor's parameters of annotations and text dots.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_LinearDimension : GH_StandardParam<GH_LinearDimension> { public Param_LinearDimension() : base("Linear Dimension", "LinDim", "Contains a collection of linear dimensions") { } }
    public partial class Param_AngularDimension : GH_StandardParam<GH_AngularDimension> { public Param_AngularDimension() : base("Angular Dimension", "AngDim", "Contains a collection of angular dimensions") { } }
    public partial class Param_RadialDimension : GH_StandardParam<GH_RadialDimension> { public Param_RadialDimension() : base("Radial Dimension", "RadDim", "Contains a collection of radial dimensions") { } }
    public partial class Param_OrdinateDimension : GH_StandardParam<GH_OrdinateDimension> { public Param_OrdinateDimension() : base("Ordinate Dimension", "OrdDim", "Contains a collection of ordinate dimensions") { } }
    public partial class Param_Centermark : GH_StandardParam<GH_Centermark> { public Param_Centermark() : base("Centermark", "Centermark", "Contains a collection of centermarks") { } }
    public partial class Param_Leader : GH_StandardParam<GH_Leader> { public Param_Leader() : base("Leader", "Leader", "Contains a collection of leaders") { } }
    public partial class Param_TextEntity : GH_StandardParam<GH_TextEntity> { public Param_TextEntity() : base("Text Entity", "Text", "Contains a collection of text entities") { } }
    public partial class Param_TextDot : GH_StandardParam<GH_TextDot> { public Param_TextDot() : base("Text Dot", "Dot", "Contains a collection of text dots") { } }
}
