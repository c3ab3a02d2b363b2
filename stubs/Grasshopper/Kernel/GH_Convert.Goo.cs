// Stand-in for the node editor's wrapping of plain values and geometry into goo.
using System;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        /// <summary>Wraps a value in its goo; null where no kind takes it.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case string s: return new GH_String(s);
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case Color c: return new GH_Colour(c);
                case Guid g: return new GH_Guid(g);
                case DateTime t: return new GH_Time(t);
                case Interval iv: return new GH_Interval(iv);
                default: return (IGH_Goo)ToGeometricGoo(data) ?? new GH_ObjectWrapper(data);
            }
        }

        /// <summary>Wraps a geometric value in its goo; null where it is not geometry.</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            switch (data)
            {
                case IGH_GeometricGoo goo: return goo;
                case IGH_Goo goo: return ToGeometricGoo(goo.ScriptVariable());
                case string text: return TryConvert(text, out Point3d point) ? new GH_Point(point) : TryConvert(text, out Curve curve) ? new GH_Curve(curve) : null;
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Plane p: return new GH_Plane(p);
                case Line l: return new GH_Line(l);
                case Circle c: return new GH_Circle(c);
                case Arc a: return new GH_Arc(a);
                case Polyline p: return new GH_Curve(new PolylineCurve(p));
                case Rhino.Geometry.Point p: return new GH_Point(p.Location);
                case Curve c: return new GH_Curve(c);
                case Brep b: return new GH_Brep(b);
                case Mesh m: return new GH_Mesh(m);
                case Light l: return new GH_Light(l);
                case BoundingBox b: return new GH_Box(b);
                default: return null;
            }
        }
    }
}
