// Stand-in for the node editor's model content parameters: Param_MatchText, a text pattern with its matching method.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Params
{
    /// <summary>Text patterns; the parameter's method (chosen from its menu) decides how a text matches one.</summary>
    public partial class Param_MatchText : GH_StandardParam<GH_String>
    {
        public enum MatchMethod { Equals, Contains, StartsWith, EndsWith, Wildcard, Regex }

        public Param_MatchText() : base("Match Text", "Match", "A text pattern to match") { }

        /// <summary>Wildcards (* any text, ? one character, # one digit, [abc] one of) by default.</summary>
        public MatchMethod Method { get; set; } = MatchMethod.Wildcard;

        /// <summary>True where text matches the pattern by this parameter's method; reversed when Negate is set; a null pattern matches all.</summary>
        public bool MatchText(string text, string pattern, bool ignoreCase, CultureInfo culture)
        {
            if (pattern is null) return true;
            if (text is null) return Negate;
            return Match(text, pattern, ignoreCase, culture) != Negate;
        }

        bool Match(string text, string pattern, bool ignoreCase, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.InvariantCulture;
            var compare = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
            switch (Method)
            {
                case MatchMethod.Equals: return culture.CompareInfo.Compare(text, pattern, compare) == 0;
                case MatchMethod.Contains: return culture.CompareInfo.IndexOf(text, pattern, compare) >= 0;
                case MatchMethod.StartsWith: return culture.CompareInfo.IsPrefix(text, pattern, compare);
                case MatchMethod.EndsWith: return culture.CompareInfo.IsSuffix(text, pattern, compare);
                case MatchMethod.Regex: return Regex.IsMatch(text, pattern, ignoreCase ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.CultureInvariant);
                default: return Regex.IsMatch(text, WildcardToRegex(pattern), ignoreCase ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.CultureInvariant);
            }
        }

        static string WildcardToRegex(string pattern)
        {
            var text = new System.Text.StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                switch (c)
                {
                    case '*': text.Append(".*"); break;
                    case '?': text.Append('.'); break;
                    case '#': text.Append("[0-9]"); break;
                    case '[':
                        var end = pattern.IndexOf(']', i + 1);
                        if (end < 0) { text.Append("\\["); break; }
                        var set = pattern.Substring(i + 1, end - i - 1);
                        text.Append('[').Append(set.StartsWith("!") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                        i = end;
                        break;
                    default: text.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return text.Append('$').ToString();
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            foreach (MatchMethod method in Enum.GetValues(typeof(MatchMethod)))
            {
                var m = method;
                Menu_AppendItem(menu, m.ToString(), (s, e) => { RecordUndoEvent("Match method"); Method = m; ExpireSolution(true); }, null, true, Method == m);
            }
            Menu_AppendSeparator(menu);
            base.AppendAdditionalMenuItems(menu);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("MatchMethod", (int)Method);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var method = (int)MatchMethod.Wildcard;
            if (reader.TryGetInt32("MatchMethod", ref method)) Method = (MatchMethod)method;
            return base.Read(reader);
        }
    }
}
