// Stand-in for the node editor's parameters of annotation styles, their settings and arrow kinds.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Rhinoceros.Annotations.Params
{
    public partial class Param_ModelAnnotationStyle : GH_StandardParam<ModelAnnotationStyle> { public Param_ModelAnnotationStyle() : base("Annotation Style", "Style", "Contains a collection of annotation styles") { } }
    public partial class Param_AnnotationTextSettings : GH_StandardParam<AnnotationTextSettings> { public Param_AnnotationTextSettings() : base("Text Settings", "Text", "Contains a collection of annotation text settings") { } }
    public partial class Param_AnnotationDimensionSettings : GH_StandardParam<AnnotationDimensionSettings> { public Param_AnnotationDimensionSettings() : base("Dimension Settings", "Dimension", "Contains a collection of annotation dimension settings") { } }
    public partial class Param_AnnotationArrowSettings : GH_StandardParam<AnnotationArrowSettings> { public Param_AnnotationArrowSettings() : base("Arrow Settings", "Arrows", "Contains a collection of annotation arrow settings") { } }
    public partial class Param_AnnotationUnitsSettings : GH_StandardParam<AnnotationUnitsSettings> { public Param_AnnotationUnitsSettings() : base("Units Settings", "Units", "Contains a collection of annotation units settings") { } }
    public partial class Param_AnnotationToleranceSettings : GH_StandardParam<AnnotationToleranceSettings> { public Param_AnnotationToleranceSettings() : base("Tolerance Settings", "Tolerance", "Contains a collection of annotation tolerance settings") { } }
    public partial class Param_AnnotationLeaderSettings : GH_StandardParam<AnnotationLeaderSettings> { public Param_AnnotationLeaderSettings() : base("Leader Settings", "Leaders", "Contains a collection of annotation leader settings") { } }
    public partial class Param_AnnotationArrow : GH_StandardParam<AnnotationArrow> { public Param_AnnotationArrow() : base("Annotation Arrow", "Arrow", "Contains a collection of annotation arrow kinds") { } }
}
