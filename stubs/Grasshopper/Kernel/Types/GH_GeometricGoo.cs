// Stand-in for the node editor's geometry wrappers.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        IGH_GeometricGoo DuplicateGeometry();
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo Transform(Transform xform);
    }

    public abstract partial class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo, IGH_PreviewData, IGH_BakeAwareData
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }

        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual BoundingBox Boundingbox => GetBoundingBox(Rhino.Geometry.Transform.Identity);
        public virtual BoundingBox GetBoundingBox(Transform xform) => m_value is GeometryBase g ? g.GetBoundingBox(xform) : BoundingBox.Empty;
        public override IGH_Goo Duplicate() => DuplicateGeometry();
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public virtual IGH_GeometricGoo Transform(Transform xform)
        {
            if (!(m_value is GeometryBase g)) return null;
            var copy = (GeometryBase)g.Duplicate();
            copy.Transform(xform);
            var goo = (GH_GeometricGoo<T>)DuplicateGeometry();
            goo.m_value = (T)(object)copy;
            return goo;
        }
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);

        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>Draws the value: points as points, lines and curves as curves, other geometry by its text.</summary>
        public virtual void DrawViewportWires(GH_PreviewWireArgs args)
        {
            switch (m_value)
            {
                case Point3d p: args.Pipeline.DrawPoint(p, args.Color); break;
                case Line l: args.Pipeline.DrawLine(l, args.Color, args.Thickness); break;
                case Curve c: args.Pipeline.DrawCurve(c, args.Color, args.Thickness); break;
                case Circle c: args.Pipeline.DrawCurve(new ArcCurve(c), args.Color, args.Thickness); break;
                case Arc a: args.Pipeline.DrawCurve(new ArcCurve(a), args.Color, args.Thickness); break;
            }
        }
        public virtual void DrawViewportMeshes(GH_PreviewMeshArgs args) { }

        /// <summary>Adds the geometry to the document's objects.</summary>
        public virtual bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            switch (m_value)
            {
                case Point3d p: obj_guid = doc.Objects.AddPoint(p, att); break;
                case Line l: obj_guid = doc.Objects.AddLine(l, att); break;
                case Circle c: obj_guid = doc.Objects.AddCurve(new ArcCurve(c), att); break;
                case Arc a: obj_guid = doc.Objects.AddCurve(new ArcCurve(a), att); break;
                case GeometryBase g: obj_guid = doc.Objects.Add(g.Duplicate(), att); break;
                default: obj_guid = Guid.Empty; break;
            }
            return obj_guid != Guid.Empty;
        }
    }

    public partial class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Point";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value) { ReferenceID = ReferenceID };
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value; p.Transform(xform); return new BoundingBox(p, p); }
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Point(p); }
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Vector";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Vector(m_value);
        public override BoundingBox GetBoundingBox(Transform xform) => BoundingBox.Empty;
        public override IGH_GeometricGoo Transform(Transform xform) { var v = m_value; v.Transform(xform); return new GH_Vector(v); }
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Plane";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value.Origin; p.Transform(xform); return new BoundingBox(p, p); }
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Plane(p); }
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Line";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
        public override BoundingBox GetBoundingBox(Transform xform) => new LineCurve(m_value).GetBoundingBox(xform);
        public override IGH_GeometricGoo Transform(Transform xform) { var l = m_value; l.Transform(xform); return new GH_Line(l); }
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Circle : GH_GeometricGoo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Circle";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Circle(m_value);
        /// <summary>
        /// This stub leaves Transform to the base, which returns null because a Circle is not
        /// GeometryBase; Grasshopper's own GH_Circle returns transformed geometry instead.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform) => new ArcCurve(m_value).GetBoundingBox(xform);
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Arc : GH_GeometricGoo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Arc";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Arc(m_value);
        public override BoundingBox GetBoundingBox(Transform xform) => new ArcCurve(m_value).GetBoundingBox(xform);
        /// <summary>
        /// This stub leaves Transform to the base, which returns null because an Arc is not
        /// GeometryBase; Grasshopper's own GH_Arc returns transformed geometry instead.
        /// </summary>
        public override string ToString() => m_value.ToString();
    }

    public partial class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        public override bool IsValid => m_value != null && m_value.IsValid;
        public override string TypeName => "Curve";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Curve((Curve)m_value?.Duplicate()) { ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Curve";
    }

    public partial class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public override string TypeName => "Surface";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Surface((Brep)m_value?.Duplicate()) { ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Surface";
    }

    public partial class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
        public override string TypeName => "Brep";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Brep((Brep)m_value?.Duplicate()) { ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Brep";
    }

    public partial class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        public override string TypeName => "Mesh";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Mesh((Mesh)m_value?.Duplicate()) { ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Mesh";
    }

    public partial class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Domain";
        public override IGH_Goo Duplicate() => new GH_Interval(m_value);
        public override string ToString() => m_value.ToString();
        public override bool CastFrom(object source) => GH_Convert.TryConvert(source, out m_value);
    }

    public partial class GH_Transform : GH_Goo<Transform>
    {
        public GH_Transform() { m_value = Rhino.Geometry.Transform.Identity; }
        public GH_Transform(Transform value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Transform";
        public override IGH_Goo Duplicate() => new GH_Transform(m_value);
        public override string ToString() => m_value.ToString();
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is string text && Rhino.Geometry.Transform.TryParse(text, out m_value)) return true;
            // A point moves the origin to it; a plane maps the world XY plane onto it.
            if (GH_Convert.TryConvert(source, out Point3d point)) { m_value = Rhino.Geometry.Transform.Translation(point - Point3d.Origin); return true; }
            if (GH_Convert.TryConvert(source, out Plane plane)) { m_value = Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, plane); return true; }
            return base.CastFrom(source);
        }
    }
}
