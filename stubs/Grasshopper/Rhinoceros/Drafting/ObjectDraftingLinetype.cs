// Stand-in for the node editor's model content: ObjectDraftingLinetype, where an object's linetype comes from.
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>The source of an object's linetype and, for its own linetype, the linetype.</summary>
    public partial class ObjectDraftingLinetype : ModelValue<ObjectDraftingLinetype.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(ObjectLinetypeSource source, ModelLinetype linetype) { Source = source; Linetype = linetype; }
            public ObjectLinetypeSource Source { get; set; }
            public ModelLinetype Linetype { get; set; }
            public ModelData ToModelData() => new ObjectDraftingLinetype(this);
            public override string ToString() => Source == ObjectLinetypeSource.LinetypeFromObject ? $"{Source} {Linetype?.DisplayName}" : Source.ToString();
        }

        public ObjectDraftingLinetype() { }
        public ObjectDraftingLinetype(Value value) : base(value) { }

        public ObjectLinetypeSource Source => values.Source;
        public ModelLinetype Linetype => values.Linetype;

        public static implicit operator ObjectDraftingLinetype(Value value) => new ObjectDraftingLinetype(value);

        public override string DisplayName => values.ToString();
    }
}
