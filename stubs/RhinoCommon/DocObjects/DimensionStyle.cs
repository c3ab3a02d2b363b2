// Stand-in for the CAD host's SDK: an annotation style (Rhino.DocObjects.DimensionStyle). Each property is a field
// of the style; a field assigned (or marked with SetFieldOverride) counts as overridden, so a style can also
// carry just the per-object overrides of an annotation.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Rhino.DocObjects
{
    public enum TextOrientation { InPlane, InView }

    public partial class DimensionStyle : ModelComponent, IDisposable
    {
        // One member per property below, named as the property.
        public enum Field
        {
            DimensionScale, Font, TextHeight, TextGap, TextOrientation, TextHorizontalAlignment, TextVerticalAlignment,
            DrawTextMask, MaskColorSource, MaskColor, MaskOffset, MaskFrameType, DrawForward, FitText,
            DimTextOrientation, DimTextLocation, DimTextAngleType, RadialTextOrientation, RadialTextLocation, RadialTextAngleType,
            DimensionLineExtension, ExtensionLineExtension, ExtensionLineOffset, FixedExtension, FixedExtensionLength,
            SuppressExtension1, SuppressExtension2, BaselineSpacing, CentermarkSize, CentermarkStyle, DecimalSeparator,
            Arrow1, Arrow2, LeaderArrow, ArrowSize, LeaderArrowSize, FitArrow, DimensionInline,
            DimensionLengthDisplay, LengthFactor, LengthResolution, LengthRoundoff, LengthPrefix, LengthSuffix, LengthZeroSuppression,
            StackFractionFormat, StackHeightScale, AngleFormat, AngleResolution, AngleRoundoff, AngleZeroSuppression,
            ToleranceFormat, ToleranceResolution, AlternateToleranceResolution, ToleranceUpperValue, ToleranceLowerValue, ToleranceHeightScale,
            LeaderCurveType, LeaderHasLanding, LeaderLandingLength, LeaderTextOrientation, LeaderTextHorizontalAlignment,
            LeaderTextVerticalAlignment, LeaderContentAngleType,
        }

        public enum ArrowFit { Auto, ForceInside, ForceOutside }
        public enum TextLocation { AboveDimLine, InDimLine, HorizontalToScreen }
        public enum LeaderContentAngleStyle { Horizontal, Aligned, Rotated }
        public enum CenterMarkStyle { None, Mark, MarkAndLines }
        public enum LeaderCurveStyle { None, Polyline, Spline, StraightAndSpline }
        public enum MaskType { BackgroundColor, MaskColor }
        public enum MaskFrame { NoFrame, RectFrame, CapsuleFrame }
        public enum TextFit { Auto, TextInside, TextRight, TextLeft, TextHintRight, TextHintLeft }
        public enum ToleranceDisplayFormat { None, Symmetrical, Deviation, Limits }
        public enum LengthDisplay { ModelUnits, InchesFractional, FeetAndInches, Millmeters, Centimeters, Meters, Kilometers, InchesDecimal, FeetDecimal, Miles }
        public enum ZeroSuppression { None, SuppressLeading, SuppressTrailing, SuppressLeadingAndTrailing, SuppressZeroFeet, SuppressZeroInches, SuppressZeroFeetAndZeroInches }
        public enum StackDisplayFormat { None, StackHorizontal, StackDiagonal }
        public enum AngleDisplayFormat { DecimalDegrees, DegMinSec, Radians, Grads }
        public enum ArrowType { None, SolidTriangle, Dot, Tick, ShortTriangle, OpenArrow, Rectangle, LongTriangle, LongerTriangle }

        Dictionary<Field, object> values = new Dictionary<Field, object>();
        HashSet<Field> overridden = new HashSet<Field>();

        T Get<T>(T fallback, [CallerMemberName] string name = null) => values.TryGetValue(ToField(name), out var v) ? (T)v : fallback;
        void Set(object value, [CallerMemberName] string name = null)
        {
            values[ToField(name)] = value;
            overridden.Add(ToField(name));
        }
        static Field ToField(string name) => (Field)Enum.Parse(typeof(Field), name);

        public double DimensionScale { get => Get(1.0); set => Set(value); }
        public Font Font { get => Get<Font>(null) ?? new Font(FontFamily.GenericSansSerif.Name); set => Set(value); }
        public double TextHeight { get => Get(1.0); set => Set(value); }
        public double TextGap { get => Get(0.25); set => Set(value); }
        public TextOrientation TextOrientation { get => Get(TextOrientation.InPlane); set => Set(value); }
        public TextHorizontalAlignment TextHorizontalAlignment { get => Get(TextHorizontalAlignment.Left); set => Set(value); }
        public TextVerticalAlignment TextVerticalAlignment { get => Get(TextVerticalAlignment.Top); set => Set(value); }
        public bool DrawTextMask { get => Get(false); set => Set(value); }
        public MaskType MaskColorSource { get => Get(MaskType.BackgroundColor); set => Set(value); }
        public Color MaskColor { get => Get(Color.White); set => Set(value); }
        public double MaskOffset { get => Get(0.0); set => Set(value); }
        public MaskFrame MaskFrameType { get => Get(MaskFrame.NoFrame); set => Set(value); }
        public bool DrawForward { get => Get(true); set => Set(value); }
        public TextFit FitText { get => Get(TextFit.Auto); set => Set(value); }

        public TextOrientation DimTextOrientation { get => Get(TextOrientation.InPlane); set => Set(value); }
        public TextLocation DimTextLocation { get => Get(TextLocation.AboveDimLine); set => Set(value); }
        public LeaderContentAngleStyle DimTextAngleType { get => Get(LeaderContentAngleStyle.Aligned); set => Set(value); }
        public TextOrientation RadialTextOrientation { get => Get(TextOrientation.InPlane); set => Set(value); }
        public TextLocation RadialTextLocation { get => Get(TextLocation.InDimLine); set => Set(value); }
        public LeaderContentAngleStyle RadialTextAngleType { get => Get(LeaderContentAngleStyle.Horizontal); set => Set(value); }
        public double DimensionLineExtension { get => Get(0.0); set => Set(value); }
        public double ExtensionLineExtension { get => Get(0.5); set => Set(value); }
        public double ExtensionLineOffset { get => Get(0.5); set => Set(value); }
        public bool FixedExtension { get => Get(false); set => Set(value); }
        public double FixedExtensionLength { get => Get(1.0); set => Set(value); }
        public bool SuppressExtension1 { get => Get(false); set => Set(value); }
        public bool SuppressExtension2 { get => Get(false); set => Set(value); }
        public double BaselineSpacing { get => Get(3.0); set => Set(value); }
        public double CentermarkSize { get => Get(0.5); set => Set(value); }
        public CenterMarkStyle CentermarkStyle { get => Get(CenterMarkStyle.Mark); set => Set(value); }
        public char DecimalSeparator { get => Get('.'); set => Set(value); }

        public ArrowType Arrow1 { get => Get(ArrowType.SolidTriangle); set => Set(value); }
        public ArrowType Arrow2 { get => Get(ArrowType.SolidTriangle); set => Set(value); }
        public ArrowType LeaderArrow { get => Get(ArrowType.SolidTriangle); set => Set(value); }
        public double ArrowSize { get => Get(1.0); set => Set(value); }
        public double LeaderArrowSize { get => Get(1.0); set => Set(value); }
        public ArrowFit FitArrow { get => Get(ArrowFit.Auto); set => Set(value); }
        public bool DimensionInline { get => Get(false); set => Set(value); }

        public LengthDisplay DimensionLengthDisplay { get => Get(LengthDisplay.ModelUnits); set => Set(value); }
        public double LengthFactor { get => Get(1.0); set => Set(value); }
        public int LengthResolution { get => Get(2); set => Set(value); }
        public double LengthRoundoff { get => Get(0.0); set => Set(value); }
        public string LengthPrefix { get => Get(string.Empty); set => Set(value); }
        public string LengthSuffix { get => Get(string.Empty); set => Set(value); }
        public ZeroSuppression LengthZeroSuppression { get => Get(ZeroSuppression.None); set => Set(value); }
        public StackDisplayFormat StackFractionFormat { get => Get(StackDisplayFormat.StackHorizontal); set => Set(value); }
        public double StackHeightScale { get => Get(0.7); set => Set(value); }
        public AngleDisplayFormat AngleFormat { get => Get(AngleDisplayFormat.DecimalDegrees); set => Set(value); }
        public int AngleResolution { get => Get(2); set => Set(value); }
        public double AngleRoundoff { get => Get(0.0); set => Set(value); }
        public ZeroSuppression AngleZeroSuppression { get => Get(ZeroSuppression.None); set => Set(value); }

        public ToleranceDisplayFormat ToleranceFormat { get => Get(ToleranceDisplayFormat.None); set => Set(value); }
        public int ToleranceResolution { get => Get(2); set => Set(value); }
        public int AlternateToleranceResolution { get => Get(2); set => Set(value); }
        public double ToleranceUpperValue { get => Get(0.0); set => Set(value); }
        public double ToleranceLowerValue { get => Get(0.0); set => Set(value); }
        public double ToleranceHeightScale { get => Get(1.0); set => Set(value); }

        public LeaderCurveStyle LeaderCurveType { get => Get(LeaderCurveStyle.Polyline); set => Set(value); }
        public bool LeaderHasLanding { get => Get(false); set => Set(value); }
        public double LeaderLandingLength { get => Get(0.0); set => Set(value); }
        public TextOrientation LeaderTextOrientation { get => Get(TextOrientation.InPlane); set => Set(value); }
        public TextHorizontalAlignment LeaderTextHorizontalAlignment { get => Get(TextHorizontalAlignment.Auto); set => Set(value); }
        public TextVerticalAlignment LeaderTextVerticalAlignment { get => Get(TextVerticalAlignment.Middle); set => Set(value); }
        public LeaderContentAngleStyle LeaderContentAngleType { get => Get(LeaderContentAngleStyle.Horizontal); set => Set(value); }

        public void SetFieldOverride(Field field) => overridden.Add(field);
        public bool IsFieldOverriden(Field field) => overridden.Contains(field);
        public bool HasFieldOverrides => overridden.Count > 0;

        public DimensionStyle Duplicate()
        {
            var copy = DuplicateComponent<DimensionStyle>();
            copy.values = new Dictionary<Field, object>(values);
            copy.overridden = new HashSet<Field>(overridden);
            return copy;
        }

        /// <summary>The fields of the style under with the overridden fields of the overrides on top; overridden are those of the overrides, and those of the style under where kept.</summary>
        internal static DimensionStyle Merge(DimensionStyle under, DimensionStyle overrides, bool keepOverridden = false)
        {
            var merged = under?.Duplicate() ?? new DimensionStyle();
            if (!keepOverridden) merged.overridden.Clear();
            if (overrides != null)
                foreach (var field in overrides.overridden)
                {
                    if (overrides.values.TryGetValue(field, out var value)) merged.values[field] = value;
                    merged.overridden.Add(field);
                }
            return merged;
        }

        /// <summary>
        /// The body is empty here, unlike RhinoCommon, whose Dispose frees the native style the
        /// object wraps; in this stub, using blocks and Dispose calls release nothing.
        /// </summary>
        public void Dispose() { }
    }
}
