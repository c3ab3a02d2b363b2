// Stand-in for the node editor's model content: ModelContentEnabler, the tracking of content in documents (geometry comparison).
using System;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros
{
    /// <summary>Ties model content to a document; also reached as ModelContent.ModelContentEnabler.</summary>
    public abstract partial class ModelContentEnabler
    {
        protected ModelContentEnabler() { }

        /// <summary>
        /// True for the same geometry, or two pieces of one kind whose text form (the stand-in
        /// geometry prints its defining values) and bounding box agree.
        /// </summary>
        public static bool GeometryEquals(GeometryBase a, GeometryBase b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null || a.GetType() != b.GetType()) return false;
            if (!a.GetBoundingBox(true).Equals(b.GetBoundingBox(true))) return false;
            return string.Equals(a.ToString(), b.ToString(), StringComparison.Ordinal);
        }
    }
}
