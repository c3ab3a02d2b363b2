// Stand-in for the node editor's model content: ObjectRender, an object's render attributes.
using System.Collections.Generic;

namespace Grasshopper.Rhinoceros.Render
{
    /// <summary>An object's render material, shadows and meshing settings; unset fields are null.</summary>
    public partial class ObjectRender : ModelValue<ObjectRender.Attributes>
    {
        public new struct Attributes : ModelData.Attributes
        {
            public ObjectRenderMaterial.Value? Material { get; set; }
            public bool? CastsShadows { get; set; }
            public bool? ReceivesShadows { get; set; }
            public ModelMeshingParameters MeshingParameters { get; set; }
            public ModelData ToModelData() => new ObjectRender(this);
        }

        public ObjectRender() { }
        public ObjectRender(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => values;

        public ObjectRenderMaterial.Value? Material => values.Material;
        public bool? CastsShadows => values.CastsShadows;
        public bool? ReceivesShadows => values.ReceivesShadows;
        public ModelMeshingParameters MeshingParameters => values.MeshingParameters;

        public override string DisplayName
        {
            get
            {
                var parts = new List<string>();
                if (Material is ObjectRenderMaterial.Value m) parts.Add($"Material {m}");
                if (CastsShadows is bool c) parts.Add(c ? "Casts shadows" : "Casts no shadows");
                if (ReceivesShadows is bool r) parts.Add(r ? "Receives shadows" : "Receives no shadows");
                if (MeshingParameters != null) parts.Add($"Meshing {MeshingParameters.DisplayName}");
                return parts.Count == 0 ? "Default" : string.Join(", ", parts);
            }
        }
    }
}
