using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// Represents the base class for any annotation component.
    /// </summary>
    public abstract class Component_Annotation : ZuiComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Annotation"/> class.
        /// </summary>
        protected internal Component_Annotation(string name, string nickname, string description, string category = null, string subCategory = null)
            : base(name, nickname, description, category ?? ModuleOptions.ComponentsCategory, subCategory ?? ModuleOptions.AnnotationsSubcategory) { }

        /// <summary>
        /// Gets a perpendicular vector to another vector.
        /// </summary>
        /// <param name="value">The original vector.</param>
        /// <param name="tolerance">The comparison tolerance, if <paramref name="value"/>'s length is smaller than <paramref name="tolerance"/>, will result in a <see cref="Vector3d.Zero"/>.</param>
        /// <returns>A new vector that is perpendicular to <paramref name="value"/>, which will lie on the XY plane if <paramref name="value"/> is not already XY-Oriented.</returns>
        protected static Vector3d PerpVector(Vector3d value, double tolerance = 1e-9)
        {
            var n = value.Length;
            // Vectors shorter than the tolerance have no usable direction and yield zero.
            if (n < tolerance) return Vector3d.Zero;
            var d = value / n;
            // A vector along Z has no XY component to rotate, so a vector in the XZ plane is
            // returned instead.
            if (Vector3d.Zero.EpsilonEquals(new Vector3d(d.X, d.Y, 0), tolerance))
                return new Vector3d(value.Z, 0, -value.X);
            // Otherwise the XY part is turned a quarter turn about Z, e.g. (1, 0, 5) gives (0, 1,
            // 0).
            return new Vector3d(-value.Y, value.X, 0);
        }

        /// <inheritdoc />
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            if (Attributes.Selected)
            {
                // Axes are drawn only for components with an output named "Plane"; others draw
                // just the base preview.
                int j = Params.IndexOfOutputParam("Plane");
                if (j < 0) return;
                // Invalid planes are skipped so no arrows are drawn from undefined frames.
                foreach (GH_Plane e in Params.Output[j].VolatileData.AllData(true).OfType<GH_Plane>())
                    if (e.Value.IsValid)
                    {
                        var p = e.Value;

                        args.Display.DrawDirectionArrow(p.Origin, p.XAxis, System.Drawing.Color.DarkRed);
                        args.Display.DrawDirectionArrow(p.Origin, p.YAxis, System.Drawing.Color.DarkGreen);
                        args.Display.DrawDirectionArrow(p.Origin, p.ZAxis, System.Drawing.Color.DarkBlue);
                    }
            }
        }
    }
}
