// Stand-in for the CAD host's geometry SDK: the base of annotations (Rhino.Geometry.AnnotationBase).
using Rhino.DocObjects;

namespace Rhino.Geometry;

public abstract partial class AnnotationBase : GeometryBase
{
    public override ObjectType ObjectType => ObjectType.Annotation;
}
