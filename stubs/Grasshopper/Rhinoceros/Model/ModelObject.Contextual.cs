// Stand-in for the node editor's model content: a model object's cast and its geometry as a value.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Model
{
    public partial class ModelObject
    {
        /// <summary>The model object of a document object, or a model object itself; null for other content.</summary>
        public static new ModelObject Cast(object value) => ModelContent.Cast(value) as ModelObject;

        /// <summary>Also gives the object's geometry, as its goo or as the geometry itself.</summary>
        public override bool CastTo<Q>(out Q target)
        {
            if (base.CastTo(out target)) return true;
            if (Geometry is Q goo) { target = goo; return true; }
            if (Geometry?.ScriptVariable() is Q value) { target = value; return true; }
            target = default;
            return false;
        }
    }
}
