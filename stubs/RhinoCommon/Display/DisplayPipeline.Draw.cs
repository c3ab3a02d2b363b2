// Stand-in for the CAD host's display pipeline: the rest of the draw calls the plug-in makes, each
// printed as one line, and the pen and 3D text they take.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum CoordinateSystem { World, Camera, Clip, Screen }

    public partial class DisplayPen
    {
        float[] pattern = new float[0];

        public Color Color { get; set; } = Color.Black;
        public float Thickness { get; set; } = 1f;
        public CoordinateSystem ThicknessSpace { get; set; } = CoordinateSystem.Screen;
        public bool PatternBySegment { get; set; }
        public bool PatternLengthInWorldUnits { get; set; }
        public void SetPattern(IEnumerable<float> dashesAndGaps) => pattern = new List<float>(dashesAndGaps).ToArray();
        public override string ToString() => $"pen {Color.R},{Color.G},{Color.B} {Thickness}{(pattern.Length > 0 ? " pattern " + string.Join(",", pattern) : "")}";
    }

    public partial class Text3d : IDisposable
    {
        public Text3d(string text) { Text = text; }
        public string Text { get; set; }
        public Plane TextPlane { get; set; } = Plane.WorldXY;
        public double Height { get; set; } = 1.0;
        public TextHorizontalAlignment HorizontalAlignment { get; set; }
        public TextVerticalAlignment VerticalAlignment { get; set; }
        /// <summary>
        /// Does nothing here; Rhino's Text3d frees its native text data on Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public partial class DisplayPipeline
    {
        readonly Stack<Transform> transforms = new Stack<Transform>();
        /// <summary>
        /// These stacks only record what was pushed, and nothing reads them; in Rhino, depth
        /// testing and writing decide whether later draws are hidden by, or hide, other geometry.
        /// </summary>
        readonly Stack<bool> depthTesting = new Stack<bool>();
        readonly Stack<bool> depthWriting = new Stack<bool>();

        public Transform ModelTransform => transforms.Count == 0 ? Transform.Identity : transforms.Peek();

        public void PushModelTransform(Transform xform) => transforms.Push(ModelTransform * xform);
        public void PopModelTransform() => transforms.Pop();
        public void PushDepthTesting(bool enable) => depthTesting.Push(enable);
        public void PopDepthTesting() => depthTesting.Pop();
        public void PushDepthWriting(bool enable) => depthWriting.Push(enable);
        public void PopDepthWriting() => depthWriting.Pop();

        /// <summary>
        /// Points are printed after the current model transform, as Rhino would place them, but
        /// curves, lines and boxes are printed as given.
        /// </summary>
        Point3d Model(Point3d point) => ModelTransform * point;

        public void DrawCurve(Curve curve, DisplayPen pen) => Print("curve", curve, pen);
        public void DrawDottedLine(Point3d from, Point3d to, Color color) => Print("dotted line", Model(from), Model(to), color);
        public void DrawPatternedLine(Point3d from, Point3d to, Color color, int pattern, int thickness) => Print("patterned line", Model(from), Model(to), color, "pattern " + pattern, thickness);
        public void DrawArrowHead(Point3d tip, Vector3d direction, Color color, double screenSize, double worldSize) => Print("arrow head", Model(tip), direction, color, screenSize, worldSize);
        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) => Print("direction arrow", Model(location), direction, color);
        public void DrawBoxCorners(BoundingBox box, Color color, double size, int thickness) => Print("box corners", box, color, size, thickness);
        public void Draw3dText(Text3d text, Color color) => Print("text", "\"" + text.Text + "\"", Model(text.TextPlane.Origin), "height " + text.Height, color);
    }
}

namespace Rhino.DocObjects
{
    public enum TextHorizontalAlignment { Left, Center, Right, Auto }
    public enum TextVerticalAlignment { Top, MiddleOfTopLine, BottomOfTopLine, Middle, MiddleOfBottomLine, Bottom, BottomOfBoundingBox }
}
