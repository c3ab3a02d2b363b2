// Stand-in for the CAD host's display pipeline: the point with stroke and fill a sun preview draws,
// and the world to clip transform in OpenGL's column-major order.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, Color strokeColor, Color fillColor, float radius, float strokeWidth, float secondarySize, float rotationRadians, bool diameterIsInPixels, bool autoScaleForDpi)
            => Print("point", Model(point), style, "radius " + radius, strokeColor, "fill", fillColor);

        public float[] GetOpenGLWorldToClip(bool includeModelTransform)
        {
            var m = Viewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Clip);
            if (includeModelTransform) m = m * ModelTransform;
            var values = new float[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++) values[column * 4 + row] = (float)m[row, column];
            return values;
        }
    }
}
