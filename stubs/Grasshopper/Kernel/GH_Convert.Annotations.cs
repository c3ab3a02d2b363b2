// Stand-in for the node editor's conversions: an annotation into the goo of its kind.
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        public static bool ToGHAnnotationBase(AnnotationBase data, GH_Conversion conversion, ref GH_AnnotationBase target)
        {
            switch (data)
            {
                case null: return false;
                case LinearDimension x: target = new GH_LinearDimension(x); break;
                case AngularDimension x: target = new GH_AngularDimension(x); break;
                case RadialDimension x: target = new GH_RadialDimension(x); break;
                case OrdinateDimension x: target = new GH_OrdinateDimension(x); break;
                case Centermark x: target = new GH_Centermark(x); break;
                case Leader x: target = new GH_Leader(x); break;
                case TextEntity x: target = new GH_TextEntity(x); break;
                default: target = new GH_AnnotationBase(data); break;
            }
            return true;
        }
    }
}
