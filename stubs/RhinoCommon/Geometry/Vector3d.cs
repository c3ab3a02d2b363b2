// Stand-in for the CAD host's geometry SDK: a vector in 3D (Rhino.Geometry.Vector3d).
using System;

namespace Rhino.Geometry;

public partial struct Vector3d : IEquatable<Vector3d>
{
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Vector3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }

    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public double SquareLength => X * X + Y * Y + Z * Z;
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public bool IsZero => X == 0 && Y == 0 && Z == 0;
    public bool IsUnitVector => Math.Abs(Length - 1.0) <= RhinoMath.SqrtEpsilon;

    public bool IsTiny() => IsTiny(RhinoMath.ZeroTolerance);
    public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;

    /// <summary>Scales to length 1; false (and unchanged) for a zero or invalid vector.</summary>
    public bool Unitize()
    {
        double length = Length;
        if (!IsValid || length <= 0 || double.IsInfinity(length)) return false;
        this = this / length;
        return true;
    }

    public void Transform(Transform xform) => this = xform * this;

    /// <summary>Sets this to a vector perpendicular to <paramref name="other"/> (not unitized).</summary>
    public bool PerpendicularTo(Vector3d other)
    {
        double ax = Math.Abs(other.X), ay = Math.Abs(other.Y), az = Math.Abs(other.Z);
        if (ax + ay + az == 0) return false;
        this = (az >= ax && az >= ay) ? new Vector3d(other.Z, 0, -other.X) : new Vector3d(-other.Y, other.X, 0);
        return true;
    }

    /// <summary>
    /// Here the answer is a bool, where the host's IsParallelTo returns an int: +1 for parallel, -1
    /// for antiparallel and 0 for neither. So opposite vectors also give true. For example, with
    /// (1,0,0) and (-1,0,0) the angle is π, and π minus π is 0, which is within the tolerance.
    /// </summary>
    public bool IsParallelTo(Vector3d other, double angleTolerance = Math.PI / 180.0)
    {
        double angle = VectorAngle(this, other);
        return angle <= angleTolerance || Math.PI - angle <= angleTolerance;
    }

    public bool EpsilonEquals(Vector3d other, double epsilon) =>
        Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;

    public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
        new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    /// <summary>Angle in radians, 0 to π.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
        if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
        return Math.Atan2(CrossProduct(a, b).Length, a * b);
    }

    /// <summary>Angle in radians from a to b, counter-clockwise about <paramref name="normal"/>, 0 to 2π.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b, Vector3d normal)
    {
        if (!normal.Unitize()) return RhinoMath.UnsetValue;
        a -= (a * normal) * normal;
        b -= (b * normal) * normal;
        if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
        double angle = Math.Atan2(CrossProduct(a, b) * normal, a * b);
        return angle < 0 ? angle + 2 * Math.PI : angle;
    }

    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
    public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
    public static Vector3d operator *(double t, Vector3d v) => v * t;
    public static Vector3d operator /(Vector3d v, double t) => new Vector3d(v.X / t, v.Y / t, v.Z / t);
    /// <summary>Dot product.</summary>
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

    public bool Equals(Vector3d other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Vector3d other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

    /// <summary>Text form "{x,y,z}".</summary>
    public override string ToString() => GeometryText.Tuple(X, Y, Z);

    /// <summary>Reads "{x,y,z}", also without braces and with spaces.</summary>
    public static bool TryParse(string text, out Vector3d value)
    {
        value = Unset;
        if (!GeometryText.TryTuple(text, 3, out var v)) return false;
        value = new Vector3d(v[0], v[1], v[2]);
        return true;
    }
}
