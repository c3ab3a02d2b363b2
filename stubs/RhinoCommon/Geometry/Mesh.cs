// Stand-in for the CAD host's geometry SDK: polygon meshes (Rhino.Geometry.Mesh, MeshFace, MeshType).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public enum MeshType
{
    Default = 0,
    Render = 1,
}

/// <summary>Triangle (C == D) or quad of vertex indices.</summary>
public partial struct MeshFace : IEquatable<MeshFace>
{
    public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

    public int A { get; set; }
    public int B { get; set; }
    public int C { get; set; }
    public int D { get; set; }
    public bool IsTriangle => C == D;
    public bool IsQuad => C != D;

    public bool Equals(MeshFace other) => A == other.A && B == other.B && C == other.C && D == other.D;
    public override bool Equals(object obj) => obj is MeshFace other && Equals(other);
    public override int GetHashCode() => A ^ (B << 8) ^ (C << 16) ^ (D << 24);
    public override string ToString() => IsTriangle ? $"T({A},{B},{C})" : $"Q({A},{B},{C},{D})";
}

public partial class MeshVertexList : List<Point3f>
{
    public int Add(double x, double y, double z) { base.Add(new Point3f((float)x, (float)y, (float)z)); return Count - 1; }
    public int Add(Point3d point) => Add(point.X, point.Y, point.Z);
}

public partial class MeshFaceList : List<MeshFace>
{
    public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
    public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
}

public partial class Mesh : GeometryBase
{
    public MeshVertexList Vertices { get; private set; } = new MeshVertexList();
    public MeshFaceList Faces { get; private set; } = new MeshFaceList();

    public override ObjectType ObjectType => ObjectType.Mesh;
    /// <summary>
    /// This stub only checks that every face index falls inside the vertex list, whereas Rhino's
    /// Mesh.IsValid also rejects a face whose corners repeat a vertex, so a face such as (0, 0, 1)
    /// passes here but not in Rhino.
    /// </summary>
    public override bool IsValid => Vertices.Count > 0 && Faces.Count > 0 &&
        Faces.All(f => new[] { f.A, f.B, f.C, f.D }.All(i => i >= 0 && i < Vertices.Count));

    public override bool Transform(Transform xform)
    {
        for (int i = 0; i < Vertices.Count; i++) Vertices[i] = (Point3f)(xform * (Point3d)Vertices[i]);
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Select(v => (Point3d)v));

    public override GeometryBase Duplicate()
    {
        var copy = (Mesh)base.Duplicate();
        copy.Vertices = new MeshVertexList();
        copy.Vertices.AddRange(Vertices);
        copy.Faces = new MeshFaceList();
        copy.Faces.AddRange(Faces);
        return copy;
    }

    /// <summary>Text form "Mesh (V vertices, F faces)".</summary>
    public override string ToString() => $"Mesh ({Vertices.Count} vertices, {Faces.Count} faces)";
}
