// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetPoint): a typed point "x,y,z" or
// "{x,y,z}", "@x,y,z" relative to the base point (else to the last point picked), or "#N" for the Nth snap point. The mouse moves
// to the point before it is picked, so MouseMove and DynamicDraw are raised with it.
using System;
using System.Collections.Generic;
using System.IO;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public partial class GetPointMouseEventArgs : EventArgs
    {
        internal GetPointMouseEventArgs(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    public partial class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(DisplayPipeline display, Point3d currentPoint) { Display = display; CurrentPoint = currentPoint; }
        public DisplayPipeline Display { get; }
        public Point3d CurrentPoint { get; }
    }

    public partial class GetPoint : GetBaseClass
    {
        readonly List<Point3d> snapPoints = new List<Point3d>();
        Point3d point = Point3d.Unset;
        Point3d basePoint = Point3d.Unset;
        Point3d lineFromPoint = Point3d.Unset;
        static Point3d lastPoint = Point3d.Unset;

        public event EventHandler<GetPointMouseEventArgs> MouseMove;
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public bool FullFrameRedrawDuringGet { get; set; }

        /// <summary>Points the cursor snaps to; a typed "#N" picks the Nth of them (1-based).</summary>
        public void AddSnapPoints(Point3d[] points) => snapPoints.AddRange(points);

        /// <summary>The point that "@x,y,z" is relative to, in place of the last point picked.</summary>
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) => this.basePoint = basePoint;

        /// <summary>The start of the line drawn to the cursor while picking.</summary>
        public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) => lineFromPoint = startPoint;

        public Point3d Point() => point;

        public GetResult Get() => Ask(text =>
        {
            if (text.StartsWith("#") && int.TryParse(text.Substring(1), out var snap) && snap >= 1 && snap <= snapPoints.Count)
                return Pick(snapPoints[snap - 1]);
            var relative = text.StartsWith("@");
            var origin = basePoint.IsValid ? basePoint : lastPoint;
            if (!Point3d.TryParse(relative ? text.Substring(1) : text, out var typed) || (relative && !origin.IsValid))
            {
                CommandLine.Message($"Unknown command option or point \"{text}\".");
                return null;
            }
            return Pick(relative ? origin + new Vector3d(typed.X, typed.Y, typed.Z) : typed);
        });

        GetResult Pick(Point3d picked)
        {
            point = lastPoint = picked;
            // The dynamic drawing goes to a pipeline that prints nothing: it is what the cursor shows.
            var display = new DisplayPipeline(new RhinoViewport(), TextWriter.Null);
            if (lineFromPoint.IsValid) display.DrawLine(new Line(lineFromPoint, point), System.Drawing.Color.Black);
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(display, point));
            MouseMove?.Invoke(this, new GetPointMouseEventArgs(point));
            return GetResult.Point;
        }
    }
}
