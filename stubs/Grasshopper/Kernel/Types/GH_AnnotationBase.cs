// Stand-in for the node editor's model content: GH_AnnotationBase, an annotation with its style (the Annotations slice fills it in).
using Grasshopper.Rhinoceros.Annotations;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>An annotation (text, dimension, leader) and the style it uses.</summary>
    public partial class GH_AnnotationBase : GH_GeometricGoo<AnnotationBase>
    {
        public GH_AnnotationBase() { }
        public GH_AnnotationBase(AnnotationBase annotation) : base(annotation) { }
        public GH_AnnotationBase(AnnotationBase annotation, ModelAnnotationStyle style) : base(annotation) { Style = style; }

        public ModelAnnotationStyle Style { get; set; }

        public override string TypeName => "Annotation";
        public override string TypeDescription => "An annotation";

        public override IGH_GeometricGoo DuplicateGeometry() => new GH_AnnotationBase((AnnotationBase)m_value?.Duplicate(), Style) { ReferenceID = ReferenceID };

        public override string ToString() => $"Annotation {Style?.Name.ToString() ?? "<no style>"}";
    }
}
