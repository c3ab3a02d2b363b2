// Stand-in for the node editor's model content: the kind of object a ModelObject's geometry makes.
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
    public partial class ModelObject
    {
        public ObjectType ObjectType => Geometry is null ? ObjectType.None : GH_Convert.ToGeometryBase(Geometry)?.ObjectType ?? ObjectType.None;
    }
}
