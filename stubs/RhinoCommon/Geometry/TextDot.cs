// Stand-in for the CAD host's geometry SDK: a text dot (Rhino.Geometry.TextDot), a label at a point, of a size in pixels.
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public partial class TextDot : GeometryBase
{
    public TextDot(string text, Point3d location) { Text = text; Point = location; }

    public Point3d Point { get; set; }
    public string Text { get; set; }
    public string SecondaryText { get; set; }
    public int FontHeight { get; set; } = 14;
    public string FontFace { get; set; } = FontFamily.GenericSansSerif.Name;

    public override ObjectType ObjectType => ObjectType.TextDot;
    public override bool IsValid => Point.IsValid;

    public override bool Transform(Transform xform)
    {
        Point = xform * Point;
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Point, Point);

    public override string ToString() => $"TextDot \"{Text}\" {Point}";
}
