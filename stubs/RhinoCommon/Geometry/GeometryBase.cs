// Stand-in for the CAD host's geometry SDK: the base of all geometry objects (Rhino.Geometry.GeometryBase) and the point object (Rhino.Geometry.Point).
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public abstract partial class GeometryBase : Rhino.Runtime.UserStringHolder, IDisposable
{
    public abstract ObjectType ObjectType { get; }
    public virtual bool IsValid => true;

    /// <summary>Applies the transformation in place; false when this kind of geometry cannot take it.</summary>
    public abstract bool Transform(Transform xform);

    /// <summary>World aligned box; when <paramref name="accurate"/> is false it may be larger than the tightest one.</summary>
    public abstract BoundingBox GetBoundingBox(bool accurate);

    /// <summary>Box in the coordinates of <paramref name="plane"/> (Min.X is the smallest X along the plane's X axis...).</summary>
    public BoundingBox GetBoundingBox(Plane plane) => GetBoundingBox(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane));

    /// <summary>World aligned box of the transformed geometry (this one is left unchanged).</summary>
    public BoundingBox GetBoundingBox(Transform xform)
    {
        var copy = Duplicate();
        return copy.Transform(xform) ? copy.GetBoundingBox(true) : BoundingBox.Empty;
    }

    /// <summary>A copy that shares nothing mutable with this one; kinds holding reference data override it.</summary>
    public virtual GeometryBase Duplicate() => CloneWithUserStrings<GeometryBase>();

    public virtual GeometryBase DuplicateShallow() => Duplicate();

    public void Dispose() { }
}

/// <summary>A single point as a geometry object.</summary>
public partial class Point : GeometryBase
{
    public Point(Point3d location) { Location = location; }

    public Point3d Location { get; set; }

    public override ObjectType ObjectType => ObjectType.Point;
    public override bool IsValid => Location.IsValid;

    public override bool Transform(Transform xform)
    {
        Location = xform * Location;
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);

    /// <summary>Text form "Point {x,y,z}".</summary>
    public override string ToString() => $"Point {Location}";
}
