// Stand-in for the CAD host's SDK: a light in the document (Rhino.DocObjects.LightObject).
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public partial class LightObject : RhinoObject
    {
        internal LightObject(Light light) : base(light) { }

        public Light LightGeometry => Geometry as Light;
    }
}
