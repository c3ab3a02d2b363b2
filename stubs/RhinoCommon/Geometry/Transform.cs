// Stand-in for the CAD host's geometry SDK: a 4x4 row-major homogeneous transformation (Rhino.Geometry.Transform).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial struct Transform : IEquatable<Transform>
{
    /// <summary>Diagonal matrix with <paramref name="diagonalValue"/> in M00..M22 and 1 in M33.</summary>
    public Transform(double diagonalValue) : this()
    {
        M00 = M11 = M22 = diagonalValue;
        M33 = 1.0;
    }

    public double M00 { get; set; }
    public double M01 { get; set; }
    public double M02 { get; set; }
    public double M03 { get; set; }
    public double M10 { get; set; }
    public double M11 { get; set; }
    public double M12 { get; set; }
    public double M13 { get; set; }
    public double M20 { get; set; }
    public double M21 { get; set; }
    public double M22 { get; set; }
    public double M23 { get; set; }
    public double M30 { get; set; }
    public double M31 { get; set; }
    public double M32 { get; set; }
    public double M33 { get; set; }

    public double this[int row, int column]
    {
        get
        {
            switch (row * 4 + column)
            {
                case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
                default: throw new IndexOutOfRangeException();
            }
        }
        set
        {
            switch (row * 4 + column)
            {
                case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break;
                default: throw new IndexOutOfRangeException();
            }
        }
    }

    public static Transform Identity => new Transform(1.0);
    public static Transform ZeroTransformation => new Transform(0.0);
    public static Transform Unset
    {
        get
        {
            var t = new Transform();
            for (int i = 0; i < 16; i++) t[i / 4, i % 4] = RhinoMath.UnsetValue;
            return t;
        }
    }

    public bool IsValid
    {
        get
        {
            for (int i = 0; i < 16; i++)
                if (!RhinoMath.IsValidDouble(this[i / 4, i % 4])) return false;
            return true;
        }
    }

    public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
    public static Transform Translation(double dx, double dy, double dz)
    {
        var t = Identity;
        t.M03 = dx; t.M13 = dy; t.M23 = dz;
        return t;
    }

    /// <summary>Uniform scale about <paramref name="anchor"/>.</summary>
    public static Transform Scale(Point3d anchor, double scaleFactor)
    {
        var t = new Transform(scaleFactor);
        t.M03 = anchor.X * (1 - scaleFactor);
        t.M13 = anchor.Y * (1 - scaleFactor);
        t.M23 = anchor.Z * (1 - scaleFactor);
        return t;
    }

    /// <summary>Rotation by <paramref name="angleRadians"/> counter-clockwise about <paramref name="rotationAxis"/> through <paramref name="rotationCenter"/>.</summary>
    public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
    {
        if (!rotationAxis.Unitize()) return Identity;
        double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), k = 1 - c;
        double x = rotationAxis.X, y = rotationAxis.Y, z = rotationAxis.Z;
        var r = Identity;
        r.M00 = c + x * x * k;     r.M01 = x * y * k - z * s; r.M02 = x * z * k + y * s;
        r.M10 = y * x * k + z * s; r.M11 = c + y * y * k;     r.M12 = y * z * k - x * s;
        r.M20 = z * x * k - y * s; r.M21 = z * y * k + x * s; r.M22 = c + z * z * k;
        var moved = r * rotationCenter;
        r.M03 = rotationCenter.X - moved.X;
        r.M13 = rotationCenter.Y - moved.Y;
        r.M23 = rotationCenter.Z - moved.Z;
        return r;
    }

    /// <summary>Maps geometry placed relative to <paramref name="plane0"/> onto the same place relative to <paramref name="plane1"/>.</summary>
    public static Transform PlaneToPlane(Plane plane0, Plane plane1) => Frame(plane1) * Frame(plane0).Inverse();

    /// <summary>
    /// Change of basis: the input are coordinates in <paramref name="plane0"/>, the output the
    /// coordinates of the same point in <paramref name="plane1"/> (so ChangeBasis(WorldXY, p)
    /// maps world points into p's coordinates).
    /// </summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1) => Frame(plane1).Inverse() * Frame(plane0);

    // Columns are the plane's axes and origin: maps plane coordinates to world coordinates.
    static Transform Frame(Plane plane)
    {
        var t = Identity;
        t.M00 = plane.XAxis.X; t.M01 = plane.YAxis.X; t.M02 = plane.ZAxis.X; t.M03 = plane.Origin.X;
        t.M10 = plane.XAxis.Y; t.M11 = plane.YAxis.Y; t.M12 = plane.ZAxis.Y; t.M13 = plane.Origin.Y;
        t.M20 = plane.XAxis.Z; t.M21 = plane.YAxis.Z; t.M22 = plane.ZAxis.Z; t.M23 = plane.Origin.Z;
        return t;
    }

    Transform Inverse() => TryGetInverse(out var inverse) ? inverse : ZeroTransformation;

    /// <summary>Gauss-Jordan inverse; false (and the zero transformation) when singular.</summary>
    public bool TryGetInverse(out Transform inverseTransform)
    {
        inverseTransform = ZeroTransformation;
        var a = new double[4, 4];
        var b = new double[4, 4];
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++) { a[r, c] = this[r, c]; b[r, c] = r == c ? 1 : 0; }
        if (!GeometryText.Solve(a, b)) return false;
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++) inverseTransform[r, c] = b[r, c];
        return true;
    }

    public static Transform operator *(Transform a, Transform b)
    {
        var t = new Transform();
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
                t[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
        return t;
    }

    /// <summary>Applies the full matrix, dividing by the homogeneous coordinate.</summary>
    public static Point3d operator *(Transform m, Point3d p)
    {
        double x = m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03;
        double y = m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13;
        double z = m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23;
        double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
        if (w != 0 && w != 1) { x /= w; y /= w; z /= w; }
        return new Point3d(x, y, z);
    }

    /// <summary>Applies the linear part only.</summary>
    public static Vector3d operator *(Transform m, Vector3d v) => new Vector3d(
        m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z,
        m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z,
        m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);

    public static bool operator ==(Transform a, Transform b) => a.Equals(b);
    public static bool operator !=(Transform a, Transform b) => !a.Equals(b);

    public bool Equals(Transform other)
    {
        for (int i = 0; i < 16; i++)
            if (!this[i / 4, i % 4].Equals(other[i / 4, i % 4])) return false;
        return true;
    }

    public override bool Equals(object obj) => obj is Transform other && Equals(other);

    public override int GetHashCode()
    {
        int hash = 17;
        for (int i = 0; i < 16; i++) hash = hash * 31 + this[i / 4, i % 4].GetHashCode();
        return hash;
    }

    /// <summary>Text form "Transform {row0} {row1} {row2} {row3}" (four numbers per row).</summary>
    public override string ToString()
    {
        var t = this;
        var rows = Enumerable.Range(0, 4).Select(r => GeometryText.Tuple(t[r, 0], t[r, 1], t[r, 2], t[r, 3]));
        return "Transform " + string.Join(" ", rows);
    }

    public static bool TryParse(string text, out Transform value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Transform", out var items) || items.Count != 4) return false;
        var t = new Transform();
        for (int r = 0; r < 4; r++)
        {
            if (!GeometryText.TryTuple(items[r], 4, out var row)) return false;
            for (int c = 0; c < 4; c++) t[r, c] = row[c];
        }
        value = t;
        return true;
    }
}
