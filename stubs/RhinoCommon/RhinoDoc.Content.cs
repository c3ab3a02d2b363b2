// Stand-in for the CAD host's SDK: the document's meshing settings for render meshes.
using Rhino.Geometry;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        /// <summary>The settings render meshes are made with: the default ones, as no command changes them here.</summary>
        public MeshingParameters GetCurrentMeshingParameters() => MeshingParameters.Default;
    }
}
