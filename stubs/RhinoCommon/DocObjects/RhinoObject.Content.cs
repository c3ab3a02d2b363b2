// Stand-in for the CAD host's SDK: an object's render meshes, its lookup by runtime serial number, and selection with options.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public partial class RhinoObject
    {
        readonly Dictionary<MeshType, Mesh[]> meshes = new Dictionary<MeshType, Mesh[]>();

        /// <summary>The live object with that serial number in any open document; null once it is deleted.</summary>
        public static RhinoObject FromRuntimeSerialNumber(uint serialNumber)
            => RhinoDoc.OpenDocuments().SelectMany(x => x.Objects).FirstOrDefault(x => x.RuntimeSerialNumber == serialNumber);

        /// <summary>Objects of a document may be deleted; block definition geometry only with its definition.</summary>
        public bool IsDeletable => Document != null && !IsInstanceDefinitionGeometry;

        /// <summary>Surfaces and breps get render meshes; points, curves and meshes do not.</summary>
        public bool IsMeshable(MeshType meshType) => Geometry is Brep || Geometry is Surface;

        public int MeshCount(MeshType meshType, MeshingParameters parameters) => meshes.TryGetValue(meshType, out var list) ? list.Length : 0;

        /// <summary>Meshes each face of the object on a 4 by 4 grid of its surface's domain; the count of meshes made.</summary>
        public int CreateMeshes(MeshType meshType, MeshingParameters parameters, bool ignoreCustomParameters)
        {
            if (!IsMeshable(meshType)) return 0;
            var brep = Geometry as Brep ?? ((Surface)Geometry).ToBrep();
            var made = brep.Faces.Select(Grid).ToArray();
            lock (meshes) meshes[meshType] = made;
            return made.Length;
        }

        static Mesh Grid(Surface face)
        {
            const int n = 4;
            var mesh = new Mesh();
            Interval u = face.Domain(0), v = face.Domain(1);
            for (int j = 0; j <= n; j++)
                for (int i = 0; i <= n; i++)
                    mesh.Vertices.Add(face.PointAt(u.ParameterAt(i / (double)n), v.ParameterAt(j / (double)n)));
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                    mesh.Faces.AddFace(j * (n + 1) + i, j * (n + 1) + i + 1, (j + 1) * (n + 1) + i + 1, (j + 1) * (n + 1) + i);
            return mesh;
        }

        public int Select(bool on, bool syncHighlight, bool persistentSelect, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility) => Select(on);
    }
}
