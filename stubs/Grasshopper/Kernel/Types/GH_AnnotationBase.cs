// Stand-in for the node editor's geometry wrappers: GH_AnnotationBase, an annotation with its style, and its kinds
// (dimensions, centermark, leader, text), and GH_TextDot.
using System;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Annotations;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>Geometry that can tell the document object it references.</summary>
    public interface IGH_GeometricGooWithObjRef
    {
        ObjRef GetObjRef();
    }

    /// <summary>An annotation and the style it uses; the kinds take only annotations of their kind.</summary>
    public partial class GH_AnnotationBase : GH_GeometricGoo<AnnotationBase>, IGH_GeometricGooWithObjRef
    {
        public GH_AnnotationBase() { }
        public GH_AnnotationBase(AnnotationBase annotation) : base(annotation) { }
        public GH_AnnotationBase(AnnotationBase annotation, ModelAnnotationStyle style) : base(annotation) { Style = style; }

        public ModelAnnotationStyle Style { get; set; }

        public override string TypeName => "Annotation";
        public override bool IsValid => m_value?.IsValid == true;
        protected virtual bool Accepts(AnnotationBase annotation) => annotation != null;

        /// <summary>The text as the user gave it: a dimension's own text (empty for its measurement), other text with its fields as written.</summary>
        public string PlainText
        {
            get => m_value is Dimension dimension ? dimension.PlainUserText : m_value?.PlainTextWithFields;
            set { if (m_value != null) m_value.PlainText = value; }
        }

        /// <summary>The annotation's style with its per-object overrides marked; null where it has none. The caller owns it.</summary>
        public DimensionStyle GetOverrides()
        {
            var style = m_value?.DimensionStyle;
            return style?.HasFieldOverrides == true ? style : null;
        }

        /// <summary>Adds the overridden fields of the style to the annotation's overrides; null adds none.</summary>
        public void SetOverrides(DimensionStyle overrides) => m_value?.SetOverrideDimStyle(overrides);

        public GH_AnnotationBase DuplicateAnnotation() => (GH_AnnotationBase)DuplicateGeometry();

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            var copy = (GH_AnnotationBase)MemberwiseClone();
            copy.m_value = (AnnotationBase)m_value?.Duplicate();
            return copy;
        }

        /// <summary>Gives a copy of the annotation, so that editing it leaves this value as it is.</summary>
        public override bool CastTo<Q>(out Q target)
        {
            if (m_value?.Duplicate() is Q copy) { target = copy; return true; }
            return base.CastTo(out target);
        }

        public override bool CastFrom(object source)
        {
            if (source is GH_AnnotationBase goo && Accepts(goo.m_value))
            {
                m_value = goo.m_value;
                Style = goo.Style;
                ReferenceID = goo.ReferenceID;
                return true;
            }
            if (source is IGH_Goo other) source = other.ScriptVariable();
            if (!(source is AnnotationBase annotation) || !Accepts(annotation)) return false;
            m_value = annotation;
            return true;
        }

        public ObjRef GetObjRef() =>
            ReferenceID != Guid.Empty && Rhino.RhinoDoc.ActiveDoc?.Objects.FindId(ReferenceID) is RhinoObject obj ? new ObjRef(obj) : null;

        public override string ToString() =>
            m_value is null ? "<null>" : $"{TypeName} \"{m_value.PlainText.Replace("\n", "\\n")}\" {m_value.Plane.Origin}{(Style is null ? "" : $" ({Style.Name})")}";
    }

    /// <summary>A kind of annotation: takes only annotations of type T.</summary>
    public abstract class GH_AnnotationBase<T> : GH_AnnotationBase where T : AnnotationBase
    {
        protected GH_AnnotationBase() { }
        protected GH_AnnotationBase(T value, ModelAnnotationStyle style) : base(value, style) { }
        public new T Value { get => m_value as T; set => m_value = value; }
        protected override bool Accepts(AnnotationBase annotation) => annotation is T;
    }

    public partial class GH_LinearDimension : GH_AnnotationBase<LinearDimension>
    {
        public GH_LinearDimension() { }
        public GH_LinearDimension(LinearDimension value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Linear Dimension";
    }

    public partial class GH_AngularDimension : GH_AnnotationBase<AngularDimension>
    {
        public GH_AngularDimension() { }
        public GH_AngularDimension(AngularDimension value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Angular Dimension";

        Point3d At(Point2d p) => Value.Plane.PointAt(p.X, p.Y);

        /// <summary>The dimension line: from the arrow the measured angle starts at, through the dimension line point.</summary>
        public Arc Arc
        {
            get
            {
                var start = Value.IsCounterClockwise ? Value.ArrowPoint1 : Value.ArrowPoint2;
                var angle = Math.Atan2(start.Y, start.X);
                return new Arc(new Circle(Value.Plane, Value.DimlinePoint.DistanceTo(Point2d.Origin)), new Interval(angle, angle + Value.NumericValue));
            }
        }

        /// <summary>How far the dimension line lies beyond the first definition point.</summary>
        public double Offset => Value.DimlinePoint.DistanceTo(Point2d.Origin) - Value.DefPoint1.DistanceTo(Point2d.Origin);
        public Line Line1 => new Line(At(Value.DefPoint1), At(Value.ArrowPoint1));
        public Line Line2 => new Line(At(Value.DefPoint2), At(Value.ArrowPoint2));
        public Point3d DimlinePoint => At(Value.DimlinePoint);
    }

    public partial class GH_RadialDimension : GH_AnnotationBase<RadialDimension>
    {
        public GH_RadialDimension() { }
        public GH_RadialDimension(RadialDimension value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Radial Dimension";
    }

    public partial class GH_OrdinateDimension : GH_AnnotationBase<OrdinateDimension>
    {
        public GH_OrdinateDimension() { }
        public GH_OrdinateDimension(OrdinateDimension value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Ordinate Dimension";
    }

    public partial class GH_Centermark : GH_AnnotationBase<Centermark>
    {
        public GH_Centermark() { }
        public GH_Centermark(Centermark value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Centermark";
    }

    public partial class GH_Leader : GH_AnnotationBase<Leader>
    {
        public GH_Leader() { }
        public GH_Leader(Leader value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Leader";
    }

    public partial class GH_TextEntity : GH_AnnotationBase<TextEntity>
    {
        public GH_TextEntity() { }
        public GH_TextEntity(TextEntity value, ModelAnnotationStyle style = null) : base(value, style) { }
        public override string TypeName => "Text";
    }

    public partial class GH_TextDot : GH_GeometricGoo<TextDot>
    {
        public GH_TextDot() { }
        public GH_TextDot(TextDot dot) : base(dot) { }

        public override string TypeName => "Text Dot";
        public override bool IsValid => m_value?.IsValid == true;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_TextDot((TextDot)m_value?.Duplicate()) { ReferenceID = ReferenceID };

        public Point3d Location => m_value.Point;
        public string PrimaryText => m_value.Text;
        public string SecondaryText => m_value.SecondaryText;
        public int TextHeight => m_value.FontHeight;
        public ModelFont Font => Rhino.DocObjects.Font.FromQuartetName(m_value.FontFace);
    }
}
