// Stand-in for the CAD host's command line (Rhino.Input): the result of a get, and option names.
using System.Linq;

namespace Rhino.Input
{
    public enum GetResult { NoResult, Cancel, Nothing, Option, Number, Undo, Point, Object, String }

    public static partial class RhinoGet
    {
        /// <summary>
        /// A valid command option name made from any text: only letters, digits and underscores are
        /// kept, so "Level 2 (top)" gives "Level2top"; null when nothing is left.
        /// </summary>
        public static string StringToCommandOptionName(string englishString)
        {
            var name = new string((englishString ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
            return name.Length == 0 ? null : name;
        }

        internal static bool IsValidOptionName(string name) =>
            !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
    }
}
