// Stand-in for the CAD host's geometry SDK: the dimensions (linear, angular, radial, ordinate) and the centermark.
// Their points are kept in the coordinates of their plane; Get3dPoints gives them back in world coordinates.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry;

/// <summary>Measures along the plane's X axis, between the extension line ends; the dimension line runs at the Y of its point.</summary>
public partial class LinearDimension : Dimension
{
    public LinearDimension() { }

    public LinearDimension(Plane plane, Point2d extensionLine1End, Point2d extensionLine2End, Point2d pointOnDimensionLine)
    {
        Plane = plane;
        ExtensionLine1End = extensionLine1End;
        ExtensionLine2End = extensionLine2End;
        DimensionLinePoint = pointOnDimensionLine;
    }

    public override AnnotationType AnnotationType => AnnotationType.Aligned;
    public Point2d ExtensionLine1End { get; set; }
    public Point2d ExtensionLine2End { get; set; }
    public Point2d DimensionLinePoint { get; set; }
    Point2d Arrowhead1End => new Point2d(ExtensionLine1End.X, DimensionLinePoint.Y);
    Point2d Arrowhead2End => new Point2d(ExtensionLine2End.X, DimensionLinePoint.Y);

    public override double NumericValue => Math.Abs(ExtensionLine2End.X - ExtensionLine1End.X);
    protected override Point2d DefaultTextPosition => new Point2d(0.5 * (ExtensionLine1End.X + ExtensionLine2End.X), DimensionLinePoint.Y);
    protected override IEnumerable<Point2d> Outline => new[] { ExtensionLine1End, ExtensionLine2End, Arrowhead1End, Arrowhead2End, DimensionLinePoint };

    public bool Get3dPoints(out Point3d extensionLine1End, out Point3d extensionLine2End, out Point3d arrowhead1End, out Point3d arrowhead2End, out Point3d dimlinepoint, out Point3d textpoint)
    {
        extensionLine1End = At(ExtensionLine1End);
        extensionLine2End = At(ExtensionLine2End);
        arrowhead1End = At(Arrowhead1End);
        arrowhead2End = At(Arrowhead2End);
        dimlinepoint = At(DimensionLinePoint);
        textpoint = At(TextPosition);
        return Plane.IsValid;
    }
}

/// <summary>Measures the angle about the plane's origin from the first to the second definition point, on the side of the dimension line point.</summary>
public partial class AngularDimension : Dimension
{
    public AngularDimension() { }

    public AngularDimension(Arc arc, double offset)
    {
        Plane = arc.Plane;
        DefPoint1 = Polar(arc.Radius, arc.StartAngle);
        DefPoint2 = Polar(arc.Radius, arc.EndAngle);
        ArrowPoint1 = Polar(arc.Radius + offset, arc.StartAngle);
        ArrowPoint2 = Polar(arc.Radius + offset, arc.EndAngle);
        DimlinePoint = Polar(arc.Radius + offset, arc.AngleDomain.Mid);
    }

    static Point2d Polar(double radius, double angle) => new Point2d(radius * Math.Cos(angle), radius * Math.Sin(angle));
    static double Angle(Point2d p) => Math.Atan2(p.Y, p.X);
    static double Turn(double angle) => (angle % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);

    public override AnnotationType AnnotationType => AnnotationType.Angular;
    protected override bool IsAngle => true;
    public Point2d CenterPoint => Point2d.Origin;
    public Point2d DefPoint1 { get; set; }
    public Point2d DefPoint2 { get; set; }
    public Point2d ArrowPoint1 { get; set; }
    public Point2d ArrowPoint2 { get; set; }
    public Point2d DimlinePoint { get; set; }

    /// <summary>True when the dimension line point lies between the first and the second point, turning counter-clockwise.</summary>
    public bool IsCounterClockwise => Turn(Angle(DimlinePoint) - Angle(DefPoint1)) <= Turn(Angle(DefPoint2) - Angle(DefPoint1));

    public override double NumericValue
    {
        get
        {
            var sweep = Turn(Angle(DefPoint2) - Angle(DefPoint1));
            return IsCounterClockwise ? sweep : 2 * Math.PI - sweep;
        }
    }

    protected override Point2d DefaultTextPosition => DimlinePoint;
    protected override IEnumerable<Point2d> Outline => new[] { CenterPoint, DefPoint1, DefPoint2, ArrowPoint1, ArrowPoint2, DimlinePoint };

    /// <summary>The center becomes the plane's origin; the arrows lie on the circle through the dimension line point.</summary>
    public bool AdjustFromPoints(Plane plane, Point3d centerpoint, Point3d defpoint1, Point3d defpoint2, Point3d dimlinepoint)
    {
        var at = new Plane(plane.ClosestPoint(centerpoint), plane.XAxis, plane.YAxis);
        var d1 = In(at, defpoint1);
        var d2 = In(at, defpoint2);
        var line = In(at, dimlinepoint);
        var radius = line.DistanceTo(Point2d.Origin);
        var r1 = d1.DistanceTo(Point2d.Origin);
        var r2 = d2.DistanceTo(Point2d.Origin);
        if (!at.IsValid || radius < RhinoMath.ZeroTolerance || r1 < RhinoMath.ZeroTolerance || r2 < RhinoMath.ZeroTolerance) return false;
        Plane = at;
        DefPoint1 = d1;
        DefPoint2 = d2;
        ArrowPoint1 = d1 * (radius / r1);
        ArrowPoint2 = d2 * (radius / r2);
        DimlinePoint = line;
        return true;
    }

    /// <summary>The plane's origin is the center; the extension points, arrow points and dimension line point are given.</summary>
    public bool AdjustFromPoints(Plane plane, Point3d extpoint1, Point3d extpoint2, Point3d dirpoint1, Point3d dirpoint2, Point3d dimlinepoint)
    {
        if (!plane.IsValid) return false;
        Plane = plane;
        DefPoint1 = In(plane, extpoint1);
        DefPoint2 = In(plane, extpoint2);
        ArrowPoint1 = In(plane, dirpoint1);
        ArrowPoint2 = In(plane, dirpoint2);
        DimlinePoint = In(plane, dimlinepoint);
        return true;
    }
}

/// <summary>Measures the distance from the center to the radius point, twice that for a diameter.</summary>
public partial class RadialDimension : Dimension
{
    AnnotationType type = AnnotationType.Radius;

    public RadialDimension() { }

    public RadialDimension(AnnotationType dimtype, Plane plane, Point3d centerPoint, Point3d radiusPoint, Point3d dimlinePoint)
    {
        type = dimtype == AnnotationType.Diameter ? AnnotationType.Diameter : AnnotationType.Radius;
        Plane = plane;
        CenterPoint = In(plane, centerPoint);
        RadiusPoint = In(plane, radiusPoint);
        DimlinePoint = In(plane, dimlinePoint);
    }

    public override AnnotationType AnnotationType => type;
    public bool IsDiameterDimension => type == AnnotationType.Diameter;
    public Point2d CenterPoint { get; set; }
    public Point2d RadiusPoint { get; set; }
    public Point2d DimlinePoint { get; set; }

    public override double NumericValue => (IsDiameterDimension ? 2 : 1) * CenterPoint.DistanceTo(RadiusPoint);
    protected override Point2d DefaultTextPosition => DimlinePoint;
    protected override IEnumerable<Point2d> Outline => new[] { CenterPoint, RadiusPoint, DimlinePoint };

    /// <summary>False where the center and the radius point coincide; the text rotation is not kept.</summary>
    public bool AdjustFromPoints(Plane plane, Point3d centerPoint, Point3d radiusPoint, Point3d dimlinePoint, double rotationInPlane)
    {
        var center = In(plane, centerPoint);
        var radius = In(plane, radiusPoint);
        if (!plane.IsValid || center.DistanceTo(radius) < RhinoMath.ZeroTolerance) return false;
        Plane = plane;
        CenterPoint = center;
        RadiusPoint = radius;
        DimlinePoint = In(plane, dimlinePoint);
        return true;
    }

    /// <summary>The leader has no landing, so its knee is the dimension line point.</summary>
    public bool Get3dPoints(out Point3d centerPoint, out Point3d radiusPoint, out Point3d dimlinePoint, out Point3d kneePoint)
    {
        centerPoint = At(CenterPoint);
        radiusPoint = At(RadiusPoint);
        dimlinePoint = kneePoint = At(DimlinePoint);
        return Plane.IsValid;
    }
}

/// <summary>Measures the X or Y distance of the feature from the base point, in plane coordinates.</summary>
public partial class OrdinateDimension : Dimension
{
    public enum MeasuredDirection { Xaxis, Yaxis }

    public OrdinateDimension() { }

    public OrdinateDimension(Plane plane, MeasuredDirection direction, Point3d basepoint, Point3d defpoint, Point3d leaderpoint, double kinkoffset1, double kinkoffset2)
    {
        Plane = plane;
        Direction = direction;
        BasePoint = In(plane, basepoint);
        DefPoint = In(plane, defpoint);
        LeaderPoint = In(plane, leaderpoint);
        KinkOffset1 = kinkoffset1;
        KinkOffset2 = kinkoffset2;
    }

    public override AnnotationType AnnotationType => AnnotationType.Ordinate;
    public MeasuredDirection Direction { get; set; }
    public Point2d BasePoint { get; set; }
    public Point2d DefPoint { get; set; }
    public Point2d LeaderPoint { get; set; }
    public double KinkOffset1 { get; set; }
    public double KinkOffset2 { get; set; }

    public override double NumericValue => Direction == MeasuredDirection.Yaxis ? Math.Abs(DefPoint.Y - BasePoint.Y) : Math.Abs(DefPoint.X - BasePoint.X);
    protected override Point2d DefaultTextPosition => LeaderPoint;
    protected override IEnumerable<Point2d> Outline => new[] { BasePoint, DefPoint, LeaderPoint };
}

/// <summary>Marks the center of a circle, which is its plane's origin.</summary>
public partial class Centermark : Dimension
{
    public Centermark() { }

    /// <summary>The center of the curve's osculating circle at the parameter.</summary>
    public Centermark(Plane plane, Curve curve, double parameter)
    {
        var point = curve.PointAt(parameter);
        var curvature = curve.CurvatureAt(parameter);
        var k = curvature.Length;
        Plane = new Plane(plane.ClosestPoint(k > 0 ? point + curvature / (k * k) : point), plane.XAxis, plane.YAxis);
        Radius = k > 0 ? 1.0 / k : double.NaN;
    }

    public Centermark(Plane plane, Point3d centerPoint, double radius)
    {
        Plane = new Plane(plane.ClosestPoint(centerPoint), plane.XAxis, plane.YAxis);
        Radius = radius;
    }

    public override AnnotationType AnnotationType => AnnotationType.CenterMark;
    /// <summary>NaN where the centermark has no circle.</summary>
    public double Radius { get; set; } = double.NaN;
    public DimensionStyle.CenterMarkStyle CentermarkStyle { get => DimensionStyle.CentermarkStyle; set => Own.CentermarkStyle = value; }
    public double CentermarkSize { get => DimensionStyle.CentermarkSize; set => Own.CentermarkSize = value; }

    public override double NumericValue => Radius;
    protected override IEnumerable<Point2d> Outline => new[] { new Point2d(-CentermarkSize, -CentermarkSize), new Point2d(CentermarkSize, CentermarkSize) };
}
