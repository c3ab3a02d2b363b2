// Stand-in for the node editor's model content: the shared shape of model values held as one settings struct.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros
{
    /// <summary>A model value whose settings are one struct of kind A; the value and its settings cast both ways.</summary>
    public abstract partial class ModelValue<A> : ModelValue where A : struct, ModelData.Attributes
    {
        protected A values;

        protected ModelValue() { }
        protected ModelValue(A attributes) { values = attributes; }

        public override ModelData.Attributes Attribs => values;

        public override IGH_Goo Duplicate()
        {
            var copy = (ModelValue<A>)MemberwiseClone();
            return copy;
        }

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is ModelData)) source = goo.ScriptVariable();
            switch (source)
            {
                case A attributes: values = attributes; return true;
                case ModelValue<A> other when other.GetType() == GetType(): values = other.values; return true;
                default: return false;
            }
        }
    }
}
