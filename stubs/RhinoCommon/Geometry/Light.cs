// Stand-in for the CAD host's geometry SDK: a light (Rhino.Geometry.Light) and its styles.
using System;
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public enum LightStyle { None = 0, WorldDirectional = 7, WorldPoint = 8, WorldSpot = 9, WorldLinear = 11, WorldRectangular = 12 }

/// <summary>A light: where it is, where it shines, its extent (linear and rectangular lights) and its strength.</summary>
public partial class Light : GeometryBase
{
    /// <summary>How the light falls off with distance; Constant is none.</summary>
    public enum Attenuation { Constant = 0, Linear = 1, InverseSquared = 2 }

    public LightStyle LightStyle { get; set; } = LightStyle.WorldPoint;
    public bool IsEnabled { get; set; } = true;
    public Point3d Location { get; set; }
    public Vector3d Direction { get; set; } = -Vector3d.ZAxis;
    public Vector3d Length { get; set; }
    public Vector3d Width { get; set; }
    public Color Diffuse { get; set; } = Color.White;
    public double Intensity { get; set; } = 1.0;
    public double ShadowIntensity { get; set; } = 1.0;
    public Attenuation AttenuationType { get; set; }
    public double HotSpot { get; set; } = 0.5;
    public double SpotAngleRadians { get; set; } = Math.PI / 4;

    /// <summary>A unit vector square to the direction: along the length where the length is not parallel to it.</summary>
    public Vector3d PerpendicularDirection
    {
        get
        {
            var d = Direction;
            d.Unitize();
            var p = Length - (Length * d) * d;
            if (p.IsTiny()) p.PerpendicularTo(d);
            p.Unitize();
            return p;
        }
    }

    public override ObjectType ObjectType => ObjectType.Light;
    public override bool IsValid => Location.IsValid && Direction.IsValid;

    public override bool Transform(Transform xform)
    {
        Location = xform * Location;
        Direction = xform * Direction;
        Length = xform * Length;
        Width = xform * Width;
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(new[] { Location, Location + Length, Location + Width, Location + Length + Width });

    public override string ToString() => $"{LightStyle} light at {Location} towards {Direction}" + (IsEnabled ? "" : " (off)");
}
