// Stand-in for the CAD host's SDK: the document's meshing settings for render meshes.
using Rhino.Geometry;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        MeshingParameters meshingParameters;

        /// <summary>The settings render meshes are made with; the default settings until others are set.</summary>
        public MeshingParameters GetCurrentMeshingParameters() => (meshingParameters ?? MeshingParameters.Default).Duplicate();
        public void SetCurrentMeshingParameters(MeshingParameters parameters) => meshingParameters = parameters?.Duplicate();
    }
}
