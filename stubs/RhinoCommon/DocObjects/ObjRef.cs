// Stand-in for the CAD host's SDK: a reference to an object of the document, or to a part of it (Rhino.DocObjects.ObjRef).
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public partial class ObjRef
    {
        readonly RhinoObject obj;

        public ObjRef(RhinoObject rhinoObject) : this(rhinoObject, ComponentIndex.Unset) { }

        public ObjRef(RhinoObject rhinoObject, ComponentIndex componentIndex)
        {
            obj = rhinoObject;
            GeometryComponentIndex = componentIndex;
        }

        public Guid ObjectId => obj?.Id ?? Guid.Empty;

        /// <summary>The part of the object referred to; Unset for the whole object.</summary>
        public ComponentIndex GeometryComponentIndex { get; }

        public RhinoObject Object() => obj;

        public GeometryBase Geometry() => obj?.Geometry;

        public Curve Curve() => Geometry() as Curve;

        public Surface Surface() => Geometry() as Surface;
    }
}
