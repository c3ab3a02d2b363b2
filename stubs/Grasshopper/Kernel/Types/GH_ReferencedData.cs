// Stand-in for the node editor's test whether data refers to content of a document.
using Grasshopper.Rhinoceros;

namespace Grasshopper.Kernel.Types
{
    public static partial class GH_ReferencedData
    {
        /// <summary>True for model content read from a document, and for geometry that refers to a document object.</summary>
        public static bool IsReferencedData(object data)
        {
            switch (data)
            {
                case ModelContent content: return content.Attribs.RuntimeId?.Document != null;
                case IGH_GeometricGoo geometry: return geometry.IsReferencedGeometry;
                default: return false;
            }
        }
    }
}
