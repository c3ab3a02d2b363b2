// Stand-in for the node editor's model content: named unit systems, and a unit system renamed or scaled.
using Rhino;

namespace Grasshopper.Rhinoceros
{
    public partial class ModelUnitSystem
    {
        public partial struct Value
        {
            public static Value Meters => new Value(UnitSystem.Meters, null);
            public static Value Millimeters => new Value(UnitSystem.Millimeters, null);

            /// <summary>The units given, named anew where a name is given, and as custom units of factor times them where a factor is.</summary>
            public Value(ModelUnitSystem units, string name, double? factor) : this()
            {
                this = factor is double f ? new Value(units, name, f) : units is null ? default : (Value)units;
                if (name != null) Name = name;
            }
        }

        /// <summary>The name given to the units, else how they read.</summary>
        public string Name => values.ToString();
    }
}
