// Stand-in for the CAD host's geometry SDK: an ellipse on a plane (Rhino.Geometry.Ellipse).
using System;

namespace Rhino.Geometry;

public partial struct Ellipse : IEquatable<Ellipse>
{
    public Ellipse(Plane plane, double radius1, double radius2) { Plane = plane; Radius1 = radius1; Radius2 = radius2; }

    public Plane Plane { get; set; }
    /// <summary>Radius along the plane's X axis.</summary>
    public double Radius1 { get; set; }
    /// <summary>Radius along the plane's Y axis.</summary>
    public double Radius2 { get; set; }

    public Point3d Center => Plane.Origin;
    public bool IsValid => Plane.IsValid && Radius1 > 0 && Radius2 > 0;

    public bool Equals(Ellipse other) => Plane.Equals(other.Plane) && Radius1.Equals(other.Radius1) && Radius2.Equals(other.Radius2);
    public override bool Equals(object obj) => obj is Ellipse other && Equals(other);
    public override int GetHashCode() => Plane.GetHashCode() ^ Radius1.GetHashCode() ^ (Radius2.GetHashCode() * 397);

    /// <summary>Text form "Ellipse {center} {normal} r1 r2".</summary>
    public override string ToString() => $"Ellipse {Center} {Plane.ZAxis} {GeometryText.Num(Radius1)} {GeometryText.Num(Radius2)}";
}
