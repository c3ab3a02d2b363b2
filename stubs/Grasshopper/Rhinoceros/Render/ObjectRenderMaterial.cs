// Stand-in for the node editor's model content: ObjectRenderMaterial, where an object's render material comes from.
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Render
{
    /// <summary>The source of an object's render material and, for its own material, the material.</summary>
    public partial class ObjectRenderMaterial : ModelValue<ObjectRenderMaterial.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(ObjectMaterialSource source, ModelRenderMaterial material) { Source = source; Material = material; }
            public ObjectMaterialSource Source { get; set; }
            public ModelRenderMaterial Material { get; set; }
            public ModelData ToModelData() => new ObjectRenderMaterial(this);
            public override string ToString() => Source == ObjectMaterialSource.MaterialFromObject ? $"{Source} {Material?.DisplayName}" : Source.ToString();
        }

        public ObjectRenderMaterial() { }
        public ObjectRenderMaterial(Value value) : base(value) { }

        public ObjectMaterialSource Source => values.Source;
        public ModelRenderMaterial Material => values.Material;

        public static implicit operator ObjectRenderMaterial(Value value) => new ObjectRenderMaterial(value);
        public static explicit operator Value(ObjectRenderMaterial value) => value.values;

        public override string DisplayName => values.ToString();
    }
}
