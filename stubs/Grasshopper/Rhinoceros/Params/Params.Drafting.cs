// Stand-in for the node editor's model content parameters: the unit systems a unit parameter offers.
namespace Grasshopper.Rhinoceros.Params
{
    public partial class Param_ModelUnitSystem
    {
        /// <summary>The unit systems offered as choices; null offers all.</summary>
        public ModelUnitSystem[] Values { get; set; }
    }
}
