// Stand-in for the CAD host's geometry SDK: settings for meshing surfaces (Rhino.Geometry.MeshingParameters).
namespace Rhino.Geometry;

public partial class MeshingParameters
{
    public static MeshingParameters Default => new MeshingParameters();

    public double Tolerance { get; set; }
    public double RelativeTolerance { get; set; }
    public double MinimumEdgeLength { get; set; } = 0.0001;
    public double MaximumEdgeLength { get; set; }
    public double GridAngle { get; set; }
    public bool RefineGrid { get; set; } = true;
    public bool SimplePlanes { get; set; }
    public bool JaggedSeams { get; set; }

    public override bool Equals(object obj) => obj is MeshingParameters other &&
        Tolerance == other.Tolerance && RelativeTolerance == other.RelativeTolerance && MinimumEdgeLength == other.MinimumEdgeLength &&
        MaximumEdgeLength == other.MaximumEdgeLength && GridAngle == other.GridAngle && RefineGrid == other.RefineGrid &&
        SimplePlanes == other.SimplePlanes && JaggedSeams == other.JaggedSeams;

    public override int GetHashCode() => Tolerance.GetHashCode() ^ RelativeTolerance.GetHashCode() ^ GridAngle.GetHashCode();

    public override string ToString() =>
        $"MeshingParameters (tolerance {GeometryText.Num(Tolerance)}, relative {GeometryText.Num(RelativeTolerance)}, angle {GeometryText.Num(RhinoMath.ToDegrees(GridAngle))}°)";
}
