// Stand-in for the CAD host's geometry SDK: annotations (Rhino.Geometry.AnnotationBase, Dimension, TextEntity,
// Leader). An annotation lies on its plane and keeps its points in the plane's coordinates; its style is a parent
// style with per-object overrides on top.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry;

/// <summary>The kinds of annotation; AnnotationTypeFlags has the bit 1 &lt;&lt; kind for each.</summary>
public enum AnnotationType { Unset = 0, Aligned = 1, Angular = 2, Diameter = 3, Radius = 4, Rotated = 5, Ordinate = 6, CenterMark = 8, Text = 9, Leader = 10, Angular3pt = 11 }

public abstract partial class AnnotationBase : GeometryBase
{
    string text = string.Empty, wrapped;
    DimensionStyle overrides;

    public override ObjectType ObjectType => ObjectType.Annotation;
    public abstract AnnotationType AnnotationType { get; }
    public Plane Plane { get; set; } = Plane.WorldXY;

    protected Point3d At(Point2d point) => Plane.PointAt(point.X, point.Y);
    protected static Point2d In(Plane plane, Point3d point) => plane.ClosestParameter(point, out var u, out var v) ? new Point2d(u, v) : Point2d.Unset;
    /// <summary>The points that outline the annotation, in plane coordinates.</summary>
    protected abstract IEnumerable<Point2d> Outline { get; }

    #region text
    /// <summary>The text as shown: fields are kept as written (TextFields evaluates them against a document), wrapped when wrapping is on.</summary>
    public string PlainText { get => Shown(TextIsWrapped && wrapped != null ? wrapped : text); set { text = value ?? string.Empty; wrapped = null; } }
    public string PlainTextWithFields => Shown(text);
    protected string UserText => text;
    protected virtual string Shown(string raw) => raw;

    public bool TextIsWrapped { get; set; }
    public double FormatWidth { get; set; }

    /// <summary>Breaks the lines between words to fit FormatWidth, a character being about 0.6 text heights wide.</summary>
    public void WrapText()
    {
        var width = Math.Max(1, (int)(FormatWidth / (0.6 * TextHeight)));
        wrapped = string.Join("\n", text.Split('\n').Select(line => line.Split(' ').Aggregate(new List<string> { "" }, (lines, word) =>
        {
            var last = lines[lines.Count - 1];
            if (last.Length == 0) lines[lines.Count - 1] = word;
            else if (last.Length + 1 + word.Length > width) lines.Add(word);
            else lines[lines.Count - 1] = last + " " + word;
            return lines;
        })).Select(lines => string.Join("\n", lines)));
    }
    #endregion

    #region style
    public DimensionStyle ParentDimensionStyle { get; set; }

    /// <summary>The style in effect, a copy: the parent with the overrides on top; its overridden fields are this annotation's.</summary>
    public DimensionStyle DimensionStyle => DimensionStyle.Merge(ParentDimensionStyle, overrides);

    /// <summary>Adds the overridden fields of the style to this annotation's overrides.</summary>
    public bool SetOverrideDimStyle(DimensionStyle style)
    {
        if (style?.HasFieldOverrides == true) overrides = DimensionStyle.Merge(overrides, style, true);
        return true;
    }

    public bool IsPropertyOverridden(DimensionStyle.Field field) => overrides?.IsFieldOverriden(field) == true;

    protected DimensionStyle Own => overrides ??= new DimensionStyle();

    public double DimensionScale { get => DimensionStyle.DimensionScale; set => Own.DimensionScale = value; }
    public double TextHeight { get => DimensionStyle.TextHeight; set => Own.TextHeight = value; }
    public TextOrientation TextOrientation { get => DimensionStyle.TextOrientation; set => Own.TextOrientation = value; }
    public TextHorizontalAlignment TextHorizontalAlignment { get => DimensionStyle.TextHorizontalAlignment; set => Own.TextHorizontalAlignment = value; }
    public TextVerticalAlignment TextVerticalAlignment { get => DimensionStyle.TextVerticalAlignment; set => Own.TextVerticalAlignment = value; }
    public bool MaskEnabled { get => DimensionStyle.DrawTextMask; set => Own.DrawTextMask = value; }
    public DimensionStyle.MaskFrame MaskFrame { get => DimensionStyle.MaskFrameType; set => Own.MaskFrameType = value; }
    public DimensionStyle.MaskType MaskColorSource { get => DimensionStyle.MaskColorSource; set => Own.MaskColorSource = value; }
    public Color MaskColor { get => DimensionStyle.MaskColor; set => Own.MaskColor = value; }
    #endregion

    public override bool Transform(Transform xform)
    {
        var plane = Plane;
        if (!plane.Transform(xform)) return false;
        Plane = plane;
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Outline.Select(At));

    public override GeometryBase Duplicate()
    {
        var copy = (AnnotationBase)base.Duplicate();
        copy.ParentDimensionStyle = ParentDimensionStyle?.Duplicate();
        copy.overrides = overrides?.Duplicate();
        return copy;
    }

    public override string ToString() => $"{AnnotationType} \"{PlainText.Replace("\n", "\\n")}\" {Plane.Origin}";
}

/// <summary>A dimension shows its measurement, or its user text with "&lt;&gt;" standing for the measurement.</summary>
public abstract partial class Dimension : AnnotationBase
{
    Point2d? textPosition;

    public string PlainUserText => UserText;
    public abstract double NumericValue { get; }
    protected virtual bool IsAngle => false;
    protected virtual Point2d DefaultTextPosition => Point2d.Origin;
    public Point2d TextPosition { get => textPosition ?? DefaultTextPosition; set => textPosition = value; }

    protected override string Shown(string raw)
    {
        var style = DimensionStyle;
        var measure = IsAngle
            ? Number(NumericValue * 180.0 / Math.PI, style.AngleResolution, style) + " deg"
            : style.LengthPrefix + Number(NumericValue * style.LengthFactor, style.LengthResolution, style) + style.LengthSuffix;
        return raw.Length == 0 ? measure : raw.Replace("<>", measure);
    }

    static string Number(double value, int resolution, DimensionStyle style) =>
        value.ToString("F" + Math.Max(0, resolution), CultureInfo.InvariantCulture).Replace('.', style.DecimalSeparator);
}

public partial class TextEntity : AnnotationBase
{
    public override AnnotationType AnnotationType => AnnotationType.Text;

    // The text's box: lines of 0.6 text heights per character, one text height high, down from the plane's origin.
    protected override IEnumerable<Point2d> Outline
    {
        get
        {
            var lines = PlainText.Split('\n');
            return new[] { Point2d.Origin, new Point2d(lines.Max(x => x.Length) * 0.6 * TextHeight, -lines.Length * TextHeight) };
        }
    }
}

/// <summary>A leader: a polyline or spline through its points, its text at the end.</summary>
public partial class Leader : AnnotationBase
{
    Point2d[] points = new Point2d[0];

    public override AnnotationType AnnotationType => AnnotationType.Leader;
    protected override IEnumerable<Point2d> Outline => points.Length > 0 ? points : new[] { Point2d.Origin };

    /// <summary>The points in world coordinates; points set are projected onto the plane.</summary>
    public Point3d[] Points3D
    {
        get => points.Select(At).ToArray();
        set => points = (value ?? new Point3d[0]).Select(p => In(Plane, p)).ToArray();
    }

    public DimensionStyle.LeaderCurveStyle LeaderCurveStyle { get => DimensionStyle.LeaderCurveType; set => Own.LeaderCurveType = value; }

    public Curve Curve =>
        points.Length < 2 || LeaderCurveStyle == DimensionStyle.LeaderCurveStyle.None ? null :
        LeaderCurveStyle == DimensionStyle.LeaderCurveStyle.Polyline ? new PolylineCurve(Points3D) : new NurbsCurve(3, Points3D);
}
