// Stand-in for the node editor's model content: ObjectVisibility, an object's visibility attributes.
using System.Collections.Generic;

namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>Whether an object is hidden or locked, and the page viewport it is drawn in; unset fields are null.</summary>
    public partial class ObjectVisibility : ModelValue<ObjectVisibility.Attributes>
    {
        public new struct Attributes : ModelData.Attributes
        {
            public bool? Hidden { get; set; }
            public bool? Locked { get; set; }
            public ModelViewport Viewport { get; set; }
            public ModelData ToModelData() => new ObjectVisibility(this);
        }

        public ObjectVisibility() { }
        public ObjectVisibility(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => values;

        public bool? Hidden => values.Hidden;
        public bool? Locked => values.Locked;
        public ModelViewport Viewport => values.Viewport;

        public override string DisplayName
        {
            get
            {
                var parts = new List<string>();
                if (Hidden is bool h) parts.Add(h ? "Hidden" : "Visible");
                if (Locked is bool l) parts.Add(l ? "Locked" : "Unlocked");
                if (Viewport != null) parts.Add($"on {Viewport.DisplayName}");
                return parts.Count == 0 ? "Default" : string.Join(", ", parts);
            }
        }
    }
}
