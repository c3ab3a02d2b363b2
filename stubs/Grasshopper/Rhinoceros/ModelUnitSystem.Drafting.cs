// Stand-in for the node editor's model content: fixed units by unit system alone, and units as an optional value.
using Rhino;

namespace Grasshopper.Rhinoceros
{
    public partial class ModelUnitSystem
    {
        public partial struct Value
        {
            public Value(UnitSystem unitSystem) : this(unitSystem, null) { }
        }

        public static implicit operator Value?(ModelUnitSystem units) => units?.values;
    }
}
