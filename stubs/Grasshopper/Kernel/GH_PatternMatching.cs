// Stand-in for the node editor's text matching: plain comparisons, wildcards and regular expressions.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Grasshopper.Kernel
{
    /// <summary>Tests text against a pattern, with or without case, in a culture; null text never matches.</summary>
    public static partial class GH_PatternMatching
    {
        static CompareOptions Options(bool ignoreCase) => ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
        static CompareInfo Compare(CultureInfo culture) => (culture ?? CultureInfo.InvariantCulture).CompareInfo;

        public static bool Contains(string text, string pattern, bool ignoreCase, CultureInfo culture)
            => text != null && pattern != null && Compare(culture).IndexOf(text, pattern, Options(ignoreCase)) >= 0;

        public static bool StartsWith(string text, string pattern, bool ignoreCase, CultureInfo culture)
            => text != null && pattern != null && Compare(culture).IsPrefix(text, pattern, Options(ignoreCase));

        public static bool EndsWith(string text, string pattern, bool ignoreCase, CultureInfo culture)
            => text != null && pattern != null && Compare(culture).IsSuffix(text, pattern, Options(ignoreCase));

        public static bool Equals(string text, string pattern, bool ignoreCase, CultureInfo culture)
            => text != null && pattern != null && Compare(culture).Compare(text, pattern, Options(ignoreCase)) == 0;

        /// <summary>* any text, ? one character, # one digit, [abc] one of, [!abc] none of; the whole text must match.</summary>
        public static bool MatchWildcards(string text, string pattern, bool ignoreCase, CultureInfo culture)
        {
            if (text is null || pattern is null) return false;
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                var end = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
                if (c == '*') regex.Append(".*");
                else if (c == '?') regex.Append('.');
                else if (c == '#') regex.Append("[0-9]");
                else if (end > i + 1)
                {
                    var set = pattern.Substring(i + 1, end - i - 1);
                    regex.Append(set[0] == '!' ? "[^" + Regex.Escape(set.Substring(1)) : "[" + Regex.Escape(set)).Append(']');
                    i = end;
                }
                else regex.Append(Regex.Escape(c.ToString()));
            }
            return MatchRegex(text, regex.Append('$').ToString(), ignoreCase, culture);
        }

        public static bool MatchRegex(string text, string pattern, bool ignoreCase, CultureInfo culture)
        {
            if (text is null || pattern is null) return false;
            var options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            if (culture is null || culture.Equals(CultureInfo.InvariantCulture)) options |= RegexOptions.CultureInvariant;
            return Regex.IsMatch(text, pattern, options);
        }
    }
}
