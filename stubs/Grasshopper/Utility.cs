// Stand-in for the node editor's utilities.
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Grasshopper
{
    public static partial class Utility
    {
        /// <summary>Matches text against a pattern of the Like operator: * ? # [list] [!list].</summary>
        public static bool LikeOperator(string text, string pattern) => LikeOperator_Ordinal(text ?? string.Empty, pattern ?? string.Empty);

        static bool LikeOperator_Ordinal(string text, string pattern) => Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(text, pattern, CompareMethod.Binary);
    }
}
