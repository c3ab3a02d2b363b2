// Stand-in for the CAD host's SDK: a viewport's name, kind, display mode and camera (a ViewportInfo).
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum ViewportType { Standard, PageViewMainViewport, DetailViewport, Page = PageViewMainViewport }

    public partial class RhinoViewport
    {
        string name = string.Empty;
        DisplayModeDescription displayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.WireframeId);

        /// <summary>The camera; the view hears of every change made through the viewport.</summary>
        internal ViewportInfo Info { get; set; } = new ViewportInfo();
        public RhinoView ParentView { get; internal set; }

        public ViewportType ViewportType { get; internal set; } = ViewportType.Standard;

        public string Name
        {
            get => name;
            set { if (name == value) return; name = value ?? string.Empty; if (ParentView != null) RhinoView.OnRename(ParentView); }
        }

        public DisplayModeDescription DisplayMode
        {
            get => displayMode;
            set { if (value is null) return; displayMode = value; Modified(); }
        }

        void Modified() { if (ParentView != null) RhinoView.OnModified(ParentView); }

        public bool IsPerspectiveProjection => Info.IsPerspectiveProjection;
        public Point3d CameraLocation => Info.CameraLocation;
        public Vector3d CameraDirection => Info.CameraDirection;
        public Vector3d CameraX => Info.CameraX;
        public Vector3d CameraY => Info.CameraY;
        public Vector3d CameraZ => Info.CameraZ;
        public double Camera35mmLensLength => Info.Camera35mmLensLength;

        public Transform GetTransform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem) => Info.GetXform(sourceSystem, destinationSystem);

        /// <summary>The near clipping plane, with the camera's X and Y axes.</summary>
        public bool GetFrustumNearPlane(out Plane plane)
        {
            plane = new Plane(Info.CameraLocation + Info.CameraZ * -Info.FrustumNear, Info.CameraX, Info.CameraY);
            return plane.IsValid;
        }

        public bool GetScreenPort(out int portLeft, out int portRight, out int portBottom, out int portTop, out int portNear, out int portFar)
        {
            var port = Info.ScreenPort;
            portLeft = port.Left; portRight = port.Right; portBottom = port.Bottom; portTop = port.Top; portNear = 0; portFar = 1;
            return port.Width > 0 && port.Height > 0;
        }

        /// <summary>Pixels per model unit at the point: the same everywhere in a parallel view, shrinking with depth in a perspective one.</summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            var width = Info.FrustumRight - Info.FrustumLeft;
            var depth = -(Info.GetXform(CoordinateSystem.World, CoordinateSystem.Camera) * pointInFrustum).Z;
            pixelsPerUnit = 0;
            if (Info.IsPerspectiveProjection && !(depth > 0)) return false;
            pixelsPerUnit = Info.ScreenPort.Width / (Info.IsPerspectiveProjection ? width * depth / Info.FrustumNear : width);
            return true;
        }

        /// <summary>Fits the camera to a box given in world coordinates.</summary>
        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return false;
            var cameraBox = new BoundingBox(box.GetCorners(), Info.GetXform(CoordinateSystem.World, CoordinateSystem.Camera));
            if (!Info.DollyExtents(cameraBox, 1.0)) return false;
            Modified();
            return true;
        }

        public override string ToString() => string.IsNullOrEmpty(name) ? "Viewport" : name;
    }
}
