// Stand-in for the CAD host's geometry SDK: hatch geometry (Rhino.Geometry.Hatch).
using Rhino.DocObjects;

namespace Rhino.Geometry;

public partial class Hatch : GeometryBase
{
    public double PatternRotation { get; set; }
    public double PatternScale { get; set; } = 1.0;

    public override ObjectType ObjectType => ObjectType.Hatch;
    public override bool Transform(Transform xform) => true;
    public override BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;
}
