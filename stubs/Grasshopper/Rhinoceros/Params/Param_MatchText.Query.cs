// Stand-in for the node editor's model content parameters: Param_MatchText's negation.
namespace Grasshopper.Rhinoceros.Params
{
    public partial class Param_MatchText
    {
        /// <summary>When set, a text matches where it does not match the pattern.</summary>
        public bool Negate { get; set; }
    }
}
