// Stand-in for the node editor's model content: ModelMeshingParameters, the render meshing settings of an object.
using System.Globalization;
using Grasshopper.Kernel;

namespace Grasshopper.Rhinoceros
{
    /// <summary>Render mesh settings: a named preset or a density from 0 (coarse) to 1 (smooth).</summary>
    public partial class ModelMeshingParameters : ModelValue<ModelMeshingParameters.Attributes>
    {
        public new struct Attributes : ModelData.Attributes
        {
            public string Name { get; set; }
            public double? Density { get; set; }
            public ModelData ToModelData() => new ModelMeshingParameters(this);
        }

        public ModelMeshingParameters() { }
        public ModelMeshingParameters(Attributes attributes) : base(attributes) { }

        public string Name => values.Name;
        public double? Density => values.Density;

        /// <summary>Also takes a density number, or a preset name ("Coarse" 0, "Default" 0.5, "Smooth" 1, or any other).</summary>
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is Kernel.Types.IGH_Goo goo) source = goo.ScriptVariable();
            if (source is string text)
            {
                text = text.Trim();
                if (text.Length == 0) return false;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    var density = text.ToLowerInvariant() == "coarse" ? 0.0 : text.ToLowerInvariant() == "smooth" ? 1.0 : text.ToLowerInvariant() == "default" ? 0.5 : (double?)null;
                    values = new Attributes { Name = text, Density = density };
                    return true;
                }
            }
            if (GH_Convert.TryConvert(source, out double number) && number >= 0 && number <= 1)
            {
                values = new Attributes { Density = number };
                return true;
            }
            return false;
        }

        public override string DisplayName => Name ?? (Density is double d ? $"Density {d.ToString(CultureInfo.InvariantCulture)}" : "Default");
    }
}
