// Stand-in for the node editor's model content: ObjectDisplay, an object's display attributes.
using System.Collections.Generic;

namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>An object's display colour, display mode and isocurve density; unset fields are null.</summary>
    public partial class ObjectDisplay : ModelValue<ObjectDisplay.Attributes>
    {
        public new struct Attributes : ModelData.Attributes
        {
            public ObjectDisplayColor.Value? Color { get; set; }
            public ModelDisplayMode Mode { get; set; }
            public int? WireDensity { get; set; }
            public ModelData ToModelData() => new ObjectDisplay(this);
        }

        public ObjectDisplay() { }
        public ObjectDisplay(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => values;

        public ObjectDisplayColor.Value? Color => values.Color;
        public ModelDisplayMode Mode => values.Mode;
        public int? WireDensity => values.WireDensity;

        public override string DisplayName
        {
            get
            {
                var parts = new List<string>();
                if (Color is ObjectDisplayColor.Value c) parts.Add($"Colour {c}");
                if (Mode != null) parts.Add($"Mode {Mode.DisplayName}");
                if (WireDensity is int d) parts.Add($"Isocurves {d}");
                return parts.Count == 0 ? "Default" : string.Join(", ", parts);
            }
        }
    }
}
