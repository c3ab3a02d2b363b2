// Stand-in for the node editor's model content: the units a unit system stands on.
using Rhino;

namespace Grasshopper.Rhinoceros
{
    public partial class ModelUnitSystem
    {
        /// <summary>The units themselves; for a document's units, the units that document uses.</summary>
        public UnitSystem BaseSystem => UnitSystem;
    }
}
