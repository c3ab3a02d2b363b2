// Stand-in for the node editor's model content: the settings of ModelAnnotationStyle and its host style.
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Annotations
{
    public partial class ModelAnnotationStyle
    {
        public new partial class Attributes
        {
            public double? DimensionScale { get; set; }
            public AnnotationTextSettings TextSettings { get; set; }
            public AnnotationDimensionSettings DimensionSettings { get; set; }
            public AnnotationArrowSettings ArrowSettings { get; set; }
            public AnnotationUnitsSettings UnitsSettings { get; set; }
            public AnnotationLeaderSettings LeaderSettings { get; set; }
            public AnnotationToleranceSettings ToleranceSettings { get; set; }
        }

        Attributes Values => (Attributes)Content;
        public double? DimensionScale => Values.DimensionScale;
        public AnnotationTextSettings TextSettings => Values.TextSettings;
        public AnnotationDimensionSettings DimensionSettings => Values.DimensionSettings;
        public AnnotationArrowSettings ArrowSettings => Values.ArrowSettings;
        public AnnotationUnitsSettings UnitsSettings => Values.UnitsSettings;
        public AnnotationLeaderSettings LeaderSettings => Values.LeaderSettings;
        public AnnotationToleranceSettings ToleranceSettings => Values.ToleranceSettings;

        /// <summary>The document's style of this name, else its current style, with this style's settings on top; named as this style.</summary>
        public DimensionStyle ToDimensionStyle(RhinoDoc doc = null)
        {
            doc ??= RhinoDoc.ActiveDoc;
            var style = ((Name.IsEmpty ? null : doc?.DimStyles.FindName(Name.ToString())) ?? doc?.DimStyles.Current)?.Duplicate() ?? new DimensionStyle();
            if (!Name.IsEmpty) style.Name = Name.ToString();
            if (DimensionScale.HasValue) style.DimensionScale = DimensionScale.Value;
            TextSettings?.GetDimensionStyle(ref style);
            DimensionSettings?.GetDimensionStyle(ref style);
            ArrowSettings?.GetDimensionStyle(ref style);
            UnitsSettings?.GetDimensionStyle(ref style);
            LeaderSettings?.GetDimensionStyle(ref style);
            ToleranceSettings?.GetDimensionStyle(ref style);
            return style;
        }

        /// <summary>A host style's name, and its set fields as settings; a document's style keeps its id.</summary>
        public static implicit operator ModelAnnotationStyle(DimensionStyle style) => style is null ? null : new ModelAnnotationStyle(new Attributes
        {
            Id = style.Document is null ? (System.Guid?)null : style.Id,
            Name = style.Name,
            DimensionScale = style.IsFieldOverriden(DimensionStyle.Field.DimensionScale) ? style.DimensionScale : (double?)null,
            TextSettings = (AnnotationTextSettings)AnnotationTextSettings.Attributes.From(style)?.ToModelData(),
            DimensionSettings = (AnnotationDimensionSettings)AnnotationDimensionSettings.Attributes.From(style)?.ToModelData(),
            ArrowSettings = (AnnotationArrowSettings)AnnotationArrowSettings.Attributes.From(style)?.ToModelData(),
            UnitsSettings = (AnnotationUnitsSettings)AnnotationUnitsSettings.Attributes.From(style)?.ToModelData(),
            LeaderSettings = (AnnotationLeaderSettings)AnnotationLeaderSettings.Attributes.From(style)?.ToModelData(),
            ToleranceSettings = (AnnotationToleranceSettings)AnnotationToleranceSettings.Attributes.From(style)?.ToModelData(),
        });
    }
}
