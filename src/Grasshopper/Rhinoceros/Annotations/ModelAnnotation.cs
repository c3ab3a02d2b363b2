/*
 * Wraps a GH_AnnotationBase, set once at construction, and exposes its Style.
 */
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Annotations
{
  internal class ModelAnnotation
  {
    readonly GH_AnnotationBase Value;

    public ModelAnnotation(GH_AnnotationBase value)
    {
      Value = value;
    }

    public ModelAnnotationStyle Style => Value.Style;
  }
}
