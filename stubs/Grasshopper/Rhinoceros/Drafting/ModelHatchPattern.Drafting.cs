// Stand-in for the node editor's model content: a hatch pattern's lines, the standard patterns, and the host's pattern both ways.
using System.Linq;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Drafting
{
    public partial class ModelHatchPattern
    {
        public partial class Attributes
        {
            public ModelHatchLine[] Lines { get; set; }
        }

        public ModelHatchLine[] Lines => ((Attributes)Content).Lines;

        public static ModelHatchPattern Solid => (ModelHatchPattern)HatchPattern.Defaults.Solid;
        public static ModelHatchPattern Hatch1 => (ModelHatchPattern)HatchPattern.Defaults.Hatch1;
        public static ModelHatchPattern Hatch2 => (ModelHatchPattern)HatchPattern.Defaults.Hatch2;
        public static ModelHatchPattern Hatch3 => (ModelHatchPattern)HatchPattern.Defaults.Hatch3;
        public static ModelHatchPattern Dash => (ModelHatchPattern)HatchPattern.Defaults.Dash;
        public static ModelHatchPattern Grid => (ModelHatchPattern)HatchPattern.Defaults.Grid;
        public static ModelHatchPattern Grid60 => (ModelHatchPattern)HatchPattern.Defaults.Grid60;
        public static ModelHatchPattern Plus => (ModelHatchPattern)HatchPattern.Defaults.Plus;
        public static ModelHatchPattern Squares => (ModelHatchPattern)HatchPattern.Defaults.Squares;

        public static explicit operator ModelHatchPattern(HatchPattern pattern)
        {
            if (pattern is null) return null;
            var attributes = new Attributes { Lines = pattern.GetHatchLines().Select(x => (ModelHatchLine)x).ToArray() };
            attributes.From(pattern);
            attributes.Notes = pattern.Description;
            return new ModelHatchPattern(attributes);
        }

        /// <summary>A host pattern of these settings; a pattern known only by name takes the document's pattern of that name.</summary>
        public HatchPattern ToHatchPattern(RhinoDoc doc = null)
        {
            var known = (doc ?? ActiveDoc)?.HatchPatterns.FindName(Name.ToString());
            var pattern = new HatchPattern { Name = Name.ToString(), Description = Notes ?? known?.Description };
            pattern.SetHatchLines(Lines?.Select(x => x?.ToHatchLine()) ?? known?.GetHatchLines());
            return pattern;
        }
    }
}
