// Stand-in for the node editor's model content: ObjectDrafting, an object's drafting (print) attributes.
using System.Collections.Generic;
using System.Globalization;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>An object's linetype, linetype scale, print colour, print width and draw order; unset fields are null.</summary>
    public partial class ObjectDrafting : ModelValue<ObjectDrafting.Attributes>
    {
        public new struct Attributes : ModelData.Attributes
        {
            public ObjectDraftingLinetype Linetype { get; set; }
            public double? LineScale { get; set; }
            public ObjectDraftingColor Color { get; set; }
            public ObjectDraftingLineWidth LineWidth { get; set; }
            public int? Order { get; set; }
            public ModelData ToModelData() => new ObjectDrafting(this);
        }

        public ObjectDrafting() { }
        public ObjectDrafting(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => values;

        public ObjectDraftingLinetype Linetype => values.Linetype;
        public double? LineScale => values.LineScale;
        public ObjectDraftingColor Color => values.Color;
        public ObjectDraftingLineWidth LineWidth => values.LineWidth;
        public int? Order => values.Order;

        public override string DisplayName
        {
            get
            {
                var parts = new List<string>();
                if (Linetype != null) parts.Add($"Linetype {Linetype.DisplayName}");
                if (LineScale is double s) parts.Add($"Scale {s.ToString(CultureInfo.InvariantCulture)}");
                if (Color != null) parts.Add($"Colour {Color.DisplayName}");
                if (LineWidth != null) parts.Add($"Width {LineWidth.DisplayName}");
                if (Order is int o) parts.Add($"Order {o}");
                return parts.Count == 0 ? "Default" : string.Join(", ", parts);
            }
        }
    }
}
