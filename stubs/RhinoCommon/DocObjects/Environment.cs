// Stand-in for the CAD host's SDK: an environment's background projections. The host's Environment
// is a class; here it is a namespace, so that files importing Rhino.DocObjects keep reading
// Environment.NewLine as System.Environment's.
namespace Rhino.DocObjects.Environment
{
    public enum BackgroundProjections { Planar, Spherical, Emap, Box, Automatic, LightProbe, CubeMap, VerticalCrossCubeMap, HorizontalCrossCubeMap, Hemispherical }
}
