// Stand-in for the CAD host's SDK: ViewportInfo, a camera (location, direction, up, target), its
// projection and frustum, a screen port, and the transforms between world, camera, clip and screen.
using System;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>
    /// A camera. Camera coordinates have their origin at the camera, X to the right, Y up and Z
    /// pointing back at the viewer, so what is seen lies at negative Z. The frustum's left, right,
    /// bottom and top are measured on the near plane (a perspective view) or anywhere (a parallel
    /// one); clip coordinates run from -1 to 1, near to far.
    /// </summary>
    public partial class ViewportInfo
    {
        bool perspective;
        Vector3d direction = -Vector3d.ZAxis, up = Vector3d.YAxis;
        double left = -20, right = 20, bottom = -15, top = 15, near = 0.1, far = 1000;

        public ViewportInfo() { }

        public ViewportInfo(ViewportInfo other)
        {
            perspective = other.perspective;
            direction = other.direction; up = other.up;
            left = other.left; right = other.right; bottom = other.bottom; top = other.top; near = other.near; far = other.far;
            CameraLocation = other.CameraLocation;
            TargetPoint = other.TargetPoint;
            ScreenPort = other.ScreenPort;
            PerspectiveMinNearDist = other.PerspectiveMinNearDist;
        }

        public ViewportInfo(RhinoViewport viewport) : this(viewport.Info) { }

        public bool IsPerspectiveProjection { get => perspective; set => perspective = value; }

        public Point3d CameraLocation { get; private set; } = Point3d.Origin;
        public Vector3d CameraDirection => direction;
        /// <summary>The point looked at; unset until set.</summary>
        public Point3d TargetPoint { get; set; } = Point3d.Unset;
        public Rectangle ScreenPort { get; set; } = new Rectangle(0, 0, 800, 600);
        public double PerspectiveMinNearDist { get; set; } = 0.001;

        public bool SetCameraLocation(Point3d location) { if (!location.IsValid) return false; CameraLocation = location; return true; }
        /// <summary>Kept as a unit vector; false for a zero or invalid vector.</summary>
        public bool SetCameraDirection(Vector3d value) { if (!value.IsValid || !value.Unitize()) return false; direction = value; return true; }
        public bool SetCameraUp(Vector3d value) { if (!value.IsValid || !value.Unitize()) return false; up = value; return true; }

        /// <summary>Camera Z: the reversed direction.</summary>
        public Vector3d CameraZ { get { var z = -direction; z.Unitize(); return z; } }
        /// <summary>Camera Y: the up vector made square to the direction.</summary>
        public Vector3d CameraY { get { var z = CameraZ; var y = up - (up * z) * z; y.Unitize(); return y; } }
        public Vector3d CameraX { get { var x = Vector3d.CrossProduct(CameraY, CameraZ); x.Unitize(); return x; } }

        public double FrustumLeft => left;
        public double FrustumRight => right;
        public double FrustumBottom => bottom;
        public double FrustumTop => top;
        public double FrustumNear => near;
        public double FrustumFar => far;
        /// <summary>Width over height.</summary>
        public double FrustumAspect => (right - left) / (top - bottom);

        /// <summary>False, and nothing changes, unless left &lt; right, bottom &lt; top and near &lt; far (near &gt; 0 in perspective).</summary>
        public bool SetFrustum(double left, double right, double bottom, double top, double nearDistance, double farDistance)
        {
            if (!(left < right && bottom < top && nearDistance < farDistance) || (perspective && !(nearDistance > 0))) return false;
            this.left = left; this.right = right; this.bottom = bottom; this.top = top; near = nearDistance; far = farDistance;
            return true;
        }

        /// <summary>Distance from the camera to the target along the direction; without a target in front, the frustum's middle depth when asked for.</summary>
        public double TargetDistance(bool useFrustumCenterFallback)
        {
            var d = TargetPoint.IsValid ? (TargetPoint - CameraLocation) * CameraZ * -1 : 0;
            if (d > 0 || !useFrustumCenterFallback) return TargetPoint.IsValid ? d : RhinoMath.UnsetValue;
            return 0.5 * (near + far);
        }

        /// <summary>The lens length on 35 mm film (36 mm wide) that gives the frustum's width.</summary>
        public double Camera35mmLensLength => perspective ? 36.0 * near / (right - left) : 50.0;

        /// <summary>What shows at the target distance stays the same size.</summary>
        public bool ChangeToParallelProjection(bool symmetricFrustum)
        {
            if (!perspective) return true;
            var s = TargetDistance(true) / near;
            left *= s; right *= s; bottom *= s; top *= s;
            perspective = false;
            if (symmetricFrustum) Center();
            return true;
        }

        /// <summary>The frustum takes the lens's angle (36 mm film width) and keeps its aspect; the camera stays where it is.</summary>
        public bool ChangeToPerspectiveProjection(double targetDistance, bool symmetricFrustum, double lensLength)
        {
            if (perspective) return true;
            if (!(lensLength > 0)) return false;
            var d = targetDistance > 0 ? targetDistance : TargetDistance(true);
            var n = near > 0 && near < d ? near : d / 100.0;
            var aspect = FrustumAspect;
            var halfWidth = n * 18.0 / lensLength;
            double cx = symmetricFrustum ? 0 : 0.5 * (left + right) * n / d, cy = symmetricFrustum ? 0 : 0.5 * (bottom + top) * n / d;
            perspective = true;
            return SetFrustum(cx - halfWidth, cx + halfWidth, cy - halfWidth / aspect, cy + halfWidth / aspect, n, Math.Max(far, 2 * d));
        }

        void Center()
        {
            double w = 0.5 * (right - left), h = 0.5 * (top - bottom);
            left = -w; right = w; bottom = -h; top = h;
        }

        Plane CameraPlane => new Plane(CameraLocation, CameraX, CameraY);

        Transform FromWorld(CoordinateSystem system)
        {
            var xform = Transform.ChangeBasis(Plane.WorldXY, CameraPlane);
            if (system == CoordinateSystem.World) return Transform.Identity;
            if (system == CoordinateSystem.Camera) return xform;
            var clip = new Transform(0.0);
            double w = right - left, h = top - bottom, d = far - near;
            if (perspective)
            {
                clip.M00 = 2 * near / w; clip.M02 = (right + left) / w;
                clip.M11 = 2 * near / h; clip.M12 = (top + bottom) / h;
                clip.M22 = -(far + near) / d; clip.M23 = -2 * far * near / d;
                clip.M32 = -1;
            }
            else
            {
                clip.M00 = 2 / w; clip.M03 = -(right + left) / w;
                clip.M11 = 2 / h; clip.M13 = -(top + bottom) / h;
                clip.M22 = -2 / d; clip.M23 = -(far + near) / d;
                clip.M33 = 1;
            }
            xform = clip * xform;
            if (system == CoordinateSystem.Clip) return xform;
            var screen = Transform.Identity;
            screen.M00 = 0.5 * ScreenPort.Width; screen.M03 = ScreenPort.Left + 0.5 * ScreenPort.Width;
            screen.M11 = -0.5 * ScreenPort.Height; screen.M13 = ScreenPort.Top + 0.5 * ScreenPort.Height;
            screen.M22 = 0.5; screen.M23 = 0.5;
            return screen * xform;
        }

        /// <summary>Maps points given in one coordinate system to another.</summary>
        public Transform GetXform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
        {
            if (!FromWorld(sourceSystem).TryGetInverse(out var toWorld)) return Transform.Unset;
            return FromWorld(destinationSystem) * toWorld;
        }

        /// <summary>
        /// Moves the camera along its own axes, keeping its direction, so that the box (given in
        /// camera coordinates) fits the frustum, enlarged by the border factor where it is above 1;
        /// the frustum becomes symmetric. False for an invalid box.
        /// </summary>
        public bool DollyExtents(BoundingBox cameraCoordinateBoundingBox, double border)
        {
            var box = cameraCoordinateBoundingBox;
            if (!box.IsValid) return false;
            var factor = border > 1 ? border : 1;
            var size = box.Diagonal * 0.5;
            var center = GetXform(CoordinateSystem.Camera, CoordinateSystem.World) * box.Center;
            var aspect = FrustumAspect;
            var halfWidth = Math.Max(size.X * factor, size.Y * factor * aspect);
            var distance = TargetDistance(true);
            Center();
            if (halfWidth > RhinoMath.ZeroTolerance)
            {
                var halfHeight = halfWidth / aspect;
                if (perspective)
                {
                    // The box's front face fills the frustum where the frustum's slope meets it.
                    distance = halfWidth * near / right + size.Z;
                    var n = Math.Min(near, 0.5 * (distance - size.Z));
                    if (!SetFrustum(-right * n / near, right * n / near, -top * n / near, top * n / near, n, Math.Max(far, distance + size.Z))) return false;
                }
                else
                {
                    distance = Math.Max(distance, size.Z + near + size.Z);
                    if (!SetFrustum(-halfWidth, halfWidth, -halfHeight, halfHeight, near, Math.Max(far, distance + size.Z))) return false;
                }
            }
            CameraLocation = center + CameraZ * distance;
            TargetPoint = center;
            return true;
        }

        public override string ToString() => $"{(perspective ? "Perspective" : "Parallel")} camera {CameraLocation} direction {CameraDirection}";
    }
}
