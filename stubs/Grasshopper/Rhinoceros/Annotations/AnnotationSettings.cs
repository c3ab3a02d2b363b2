// Stand-in for the node editor's model content: the settings of an annotation style (text, dimension, arrows,
// units, tolerances, leaders) and the arrow kind. Each holds nullable fields, null meaning "not set";
// GetDimensionStyle writes the fields set into a host style, and Attributes.From reads a style's overridden fields.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using static Rhino.DocObjects.DimensionStyle;

namespace Grasshopper.Rhinoceros.Annotations
{
    /// <summary>Each settings field is the style field of its name, or of that name after the settings' prefix, or with "Type" after it.</summary>
    static class AnnotationFields
    {
        static IEnumerable<PropertyInfo> Properties(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

        static PropertyInfo StyleProperty(string prefix, string name) =>
            new[] { prefix + name, name, name + "Type" }.Where(x => Enum.IsDefined(typeof(Field), x)).Select(typeof(DimensionStyle).GetProperty).First();

        internal static void Apply(object attributes, ref DimensionStyle style, string prefix)
        {
            style ??= new DimensionStyle();
            foreach (var property in Properties(attributes.GetType()))
            {
                var value = property.GetValue(attributes);
                if (value != null)
                    StyleProperty(prefix, property.Name).SetValue(style, value is ModelFont font ? font.Value : value is AnnotationArrow arrow ? arrow.Value : value);
            }
        }

        /// <summary>The overridden fields of the style; null where none of these fields is overridden.</summary>
        internal static T From<T>(DimensionStyle style, string prefix) where T : class, new()
        {
            T attributes = null;
            foreach (var property in style is null ? Enumerable.Empty<PropertyInfo>() : Properties(typeof(T)))
            {
                var field = StyleProperty(prefix, property.Name);
                if (!style.IsFieldOverriden((Field)Enum.Parse(typeof(Field), field.Name))) continue;
                var value = field.GetValue(style);
                property.SetValue(attributes ??= new T(), value is Rhino.DocObjects.Font font ? (ModelFont)font : value is ArrowType arrow ? new AnnotationArrow(arrow) : value);
            }
            return attributes;
        }

        internal static string Describe(string kind, object attributes) => kind + " (" + string.Join(", ",
            from property in Properties(attributes.GetType())
            let value = property.GetValue(attributes)
            where value != null
            select property.Name + " " + (value is Color c ? $"{c.R},{c.G},{c.B}" : Convert.ToString(value, CultureInfo.InvariantCulture))) + ")";
    }

    public partial class AnnotationTextSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public ModelFont Font { get; set; }
            public double? TextHeight { get; set; }
            public double? TextGap { get; set; }
            public TextOrientation? TextOrientation { get; set; }
            public TextHorizontalAlignment? TextHorizontalAlignment { get; set; }
            public TextVerticalAlignment? TextVerticalAlignment { get; set; }
            public bool? DrawTextMask { get; set; }
            public MaskType? MaskColorSource { get; set; }
            public Color? MaskColor { get; set; }
            public double? MaskOffset { get; set; }
            public MaskFrame? MaskFrame { get; set; }
            public bool? DrawForward { get; set; }
            public TextFit? FitText { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationTextSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "");
        }

        Attributes values;
        public AnnotationTextSettings() : this(new Attributes()) { }
        AnnotationTextSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public ModelFont Font => values.Font;
        public double? TextHeight => values.TextHeight;
        public double? TextGap => values.TextGap;
        public TextOrientation? TextOrientation => values.TextOrientation;
        public TextHorizontalAlignment? TextHorizontalAlignment => values.TextHorizontalAlignment;
        public TextVerticalAlignment? TextVerticalAlignment => values.TextVerticalAlignment;
        public bool? DrawTextMask => values.DrawTextMask;
        public MaskType? MaskColorSource => values.MaskColorSource;
        public Color? MaskColor => values.MaskColor;
        public double? MaskOffset => values.MaskOffset;
        public MaskFrame? MaskFrame => values.MaskFrame;
        public bool? DrawForward => values.DrawForward;
        public TextFit? FitText => values.FitText;
    }

    public partial class AnnotationDimensionSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public TextOrientation? TextOrientation { get; set; }
            public TextLocation? TextLocation { get; set; }
            public LeaderContentAngleStyle? TextAngleType { get; set; }
            public TextOrientation? RadialTextOrientation { get; set; }
            public TextLocation? RadialTextLocation { get; set; }
            public LeaderContentAngleStyle? RadialTextAngleType { get; set; }
            public double? DimensionLineExtension { get; set; }
            public double? ExtensionLineExtension { get; set; }
            public double? ExtensionLineOffset { get; set; }
            public bool? FixedExtension { get; set; }
            public double? FixedExtensionLength { get; set; }
            public bool? SuppressExtension1 { get; set; }
            public bool? SuppressExtension2 { get; set; }
            public double? BaselineSpacing { get; set; }
            public double? CentermarkSize { get; set; }
            public CenterMarkStyle? CentermarkStyle { get; set; }
            public char? DecimalSeparator { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationDimensionSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "Dim");
        }

        Attributes values;
        public AnnotationDimensionSettings() : this(new Attributes()) { }
        AnnotationDimensionSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "Dim");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public TextOrientation? TextOrientation => values.TextOrientation;
        public TextLocation? TextLocation => values.TextLocation;
        public LeaderContentAngleStyle? TextAngleType => values.TextAngleType;
        public TextOrientation? RadialTextOrientation => values.RadialTextOrientation;
        public TextLocation? RadialTextLocation => values.RadialTextLocation;
        public LeaderContentAngleStyle? RadialTextAngleType => values.RadialTextAngleType;
        public double? DimensionLineExtension => values.DimensionLineExtension;
        public double? ExtensionLineExtension => values.ExtensionLineExtension;
        public double? ExtensionLineOffset => values.ExtensionLineOffset;
        public bool? FixedExtension => values.FixedExtension;
        public double? FixedExtensionLength => values.FixedExtensionLength;
        public bool? SuppressExtension1 => values.SuppressExtension1;
        public bool? SuppressExtension2 => values.SuppressExtension2;
        public double? BaselineSpacing => values.BaselineSpacing;
        public double? CentermarkSize => values.CentermarkSize;
        public CenterMarkStyle? CentermarkStyle => values.CentermarkStyle;
        public char? DecimalSeparator => values.DecimalSeparator;
    }

    public partial class AnnotationArrowSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public AnnotationArrow Arrow1 { get; set; }
            public AnnotationArrow Arrow2 { get; set; }
            public AnnotationArrow LeaderArrow { get; set; }
            public double? ArrowSize { get; set; }
            public double? LeaderArrowSize { get; set; }
            public ArrowFit? FitArrow { get; set; }
            public bool? DimensionInline { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationArrowSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "");
        }

        Attributes values;
        public AnnotationArrowSettings() : this(new Attributes()) { }
        AnnotationArrowSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public AnnotationArrow Arrow1 => values.Arrow1;
        public AnnotationArrow Arrow2 => values.Arrow2;
        public AnnotationArrow LeaderArrow => values.LeaderArrow;
        public double? ArrowSize => values.ArrowSize;
        public double? LeaderArrowSize => values.LeaderArrowSize;
        public ArrowFit? FitArrow => values.FitArrow;
        public bool? DimensionInline => values.DimensionInline;
    }

    public partial class AnnotationUnitsSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public LengthDisplay? LengthDisplay { get; set; }
            public double? LengthFactor { get; set; }
            public int? LengthResolution { get; set; }
            public double? LengthRoundoff { get; set; }
            public string LengthPrefix { get; set; }
            public string LengthSuffix { get; set; }
            public ZeroSuppression? LengthZeroSuppression { get; set; }
            public StackDisplayFormat? StackFractionFormat { get; set; }
            public double? StackHeightScale { get; set; }
            public AngleDisplayFormat? AngleFormat { get; set; }
            public int? AngleResolution { get; set; }
            public double? AngleRoundoff { get; set; }
            public ZeroSuppression? AngleZeroSuppression { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationUnitsSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "Dimension");
        }

        Attributes values;
        public AnnotationUnitsSettings() : this(new Attributes()) { }
        AnnotationUnitsSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "Dimension");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public LengthDisplay? LengthDisplay => values.LengthDisplay;
        public double? LengthFactor => values.LengthFactor;
        public int? LengthResolution => values.LengthResolution;
        public double? LengthRoundoff => values.LengthRoundoff;
        public string LengthPrefix => values.LengthPrefix;
        public string LengthSuffix => values.LengthSuffix;
        public ZeroSuppression? LengthZeroSuppression => values.LengthZeroSuppression;
        public StackDisplayFormat? StackFractionFormat => values.StackFractionFormat;
        public double? StackHeightScale => values.StackHeightScale;
        public AngleDisplayFormat? AngleFormat => values.AngleFormat;
        public int? AngleResolution => values.AngleResolution;
        public double? AngleRoundoff => values.AngleRoundoff;
        public ZeroSuppression? AngleZeroSuppression => values.AngleZeroSuppression;
    }

    public partial class AnnotationToleranceSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public ToleranceDisplayFormat? ToleranceFormat { get; set; }
            public int? ToleranceResolution { get; set; }
            public int? AlternateToleranceResolution { get; set; }
            public double? ToleranceUpperValue { get; set; }
            public double? ToleranceLowerValue { get; set; }
            public double? ToleranceHeightScale { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationToleranceSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "");
        }

        Attributes values;
        public AnnotationToleranceSettings() : this(new Attributes()) { }
        AnnotationToleranceSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public ToleranceDisplayFormat? ToleranceFormat => values.ToleranceFormat;
        public int? ToleranceResolution => values.ToleranceResolution;
        public int? AlternateToleranceResolution => values.AlternateToleranceResolution;
        public double? ToleranceUpperValue => values.ToleranceUpperValue;
        public double? ToleranceLowerValue => values.ToleranceLowerValue;
        public double? ToleranceHeightScale => values.ToleranceHeightScale;
    }

    public partial class AnnotationLeaderSettings : ModelValue
    {
        public partial class Attributes : ModelData.Attributes
        {
            public LeaderCurveStyle? CurveType { get; set; }
            public bool? HasLanding { get; set; }
            public double? LandingLength { get; set; }
            public TextOrientation? TextOrientation { get; set; }
            public TextHorizontalAlignment? TextHorizontalAlignment { get; set; }
            public TextVerticalAlignment? TextVerticalAlignment { get; set; }
            public LeaderContentAngleStyle? ContentAngleType { get; set; }

            internal Attributes Copy() => (Attributes)MemberwiseClone();
            public ModelData ToModelData() => new AnnotationLeaderSettings(this);
            public static Attributes From(DimensionStyle style) => AnnotationFields.From<Attributes>(style, "Leader");
        }

        Attributes values;
        public AnnotationLeaderSettings() : this(new Attributes()) { }
        AnnotationLeaderSettings(Attributes attributes) { values = attributes.Copy(); }
        public override ModelData.Attributes Attribs => values;
        public Attributes ToAttributes() => values.Copy();
        public void GetDimensionStyle(ref DimensionStyle style) => AnnotationFields.Apply(values, ref style, "Leader");
        public override bool CastFrom(object source) { if (!(source is Attributes a)) return false; values = a.Copy(); return true; }
        public override string DisplayName => AnnotationFields.Describe(TypeName, values);

        public LeaderCurveStyle? CurveType => values.CurveType;
        public bool? HasLanding => values.HasLanding;
        public double? LandingLength => values.LandingLength;
        public TextOrientation? TextOrientation => values.TextOrientation;
        public TextHorizontalAlignment? TextHorizontalAlignment => values.TextHorizontalAlignment;
        public TextVerticalAlignment? TextVerticalAlignment => values.TextVerticalAlignment;
        public LeaderContentAngleStyle? ContentAngleType => values.ContentAngleType;
    }

    /// <summary>An arrow head kind, by name or number.</summary>
    public partial class AnnotationArrow : ModelValue
    {
        public AnnotationArrow() { }
        public AnnotationArrow(ArrowType arrow) { Value = arrow; }

        public ArrowType Value { get; private set; } = ArrowType.SolidTriangle;

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is ModelData)) source = goo.ScriptVariable();
            if (source is AnnotationArrow other) { Value = other.Value; return true; }
            if (!GH_Convert.TryConvert(source, out ArrowType arrow) || !Enum.IsDefined(typeof(ArrowType), arrow)) return false;
            Value = arrow;
            return true;
        }

        public override string DisplayName => Value.ToString();
    }
}
