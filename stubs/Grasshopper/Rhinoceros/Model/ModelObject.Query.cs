// Stand-in for the node editor's model content: the object types a ModelObject holds.
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
    public partial class ModelObject
    {
        /// <summary>Every kind of document object (mesh faces are parts of objects, not objects).</summary>
        public static ObjectType ObjectTypeMask => ObjectType.Point | ObjectType.PointSet | ObjectType.Curve | ObjectType.Surface | ObjectType.Brep |
            ObjectType.Extrusion | ObjectType.SubD | ObjectType.Mesh | ObjectType.Light | ObjectType.Annotation | ObjectType.InstanceReference |
            ObjectType.TextDot | ObjectType.Grip | ObjectType.Hatch | ObjectType.Phantom;
    }
}
