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

    public Point3d PointAt(double t) => Plane.PointAt(Radius1 * Math.Cos(t), Radius2 * Math.Sin(t));

    /// <summary>Exact rational form: the circle's control points stretched along the axes.</summary>
    public NurbsCurve ToNurbsCurve()
    {
        var curve = new Circle(Plane.WorldXY, 1).ToNurbsCurve();
        curve.Transform(Transform.PlaneToPlane(Plane.WorldXY, Plane) * Transform.Scale(Plane.WorldXY, Radius1, Radius2, 1));
        return curve;
    }

    public bool Equals(Ellipse other) => Plane.Equals(other.Plane) && Radius1.Equals(other.Radius1) && Radius2.Equals(other.Radius2);
    public override bool Equals(object obj) => obj is Ellipse other && Equals(other);
    public override int GetHashCode() => Plane.GetHashCode() ^ Radius1.GetHashCode() ^ (Radius2.GetHashCode() * 397);
    public static bool operator ==(Ellipse a, Ellipse b) => a.Equals(b);
    public static bool operator !=(Ellipse a, Ellipse b) => !a.Equals(b);

    /// <summary>Text form "Ellipse {center} {normal} r1 r2".</summary>
    public override string ToString() => $"Ellipse {Center} {Plane.ZAxis} {GeometryText.Num(Radius1)} {GeometryText.Num(Radius2)}";
}
