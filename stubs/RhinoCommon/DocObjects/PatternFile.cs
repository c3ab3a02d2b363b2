// Stand-in for the CAD host's SDK: the reading of the .pat and .lin files, shared by hatch patterns and linetypes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Rhino.DocObjects
{
    static class PatternFile
    {
        /// <summary>The entries of a file; null when it cannot be read or a line is not a pattern line.</summary>
        internal static T[] ReadFile<T>(string path, Func<TextReader, T[]> read)
        {
            try
            {
                using (var reader = new StreamReader(path))
                    return read(reader);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return null;
            }
        }

        // "*Name[, description]" starts an entry (made by start from the name and description); each following line goes
        // to addLine with the entry, which returns false when it is not a pattern line; ";" starts a comment line.
        internal static T[] Read<T>(TextReader reader, Func<string, string, T> start, Func<T, string, bool> addLine)
        {
            var entries = new List<T>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var text = line.Trim();
                if (text.Length == 0 || text[0] == ';') continue;
                if (text[0] == '*')
                {
                    var comma = text.IndexOf(',');
                    entries.Add(start((comma < 0 ? text.Substring(1) : text.Substring(1, comma - 1)).Trim(), comma < 0 ? string.Empty : text.Substring(comma + 1).Trim()));
                    continue;
                }
                if (entries.Count == 0 || !addLine(entries[entries.Count - 1], text)) return null;
            }
            return entries.ToArray();
        }

        /// <summary>The numbers of the fields; null when one is not a number.</summary>
        internal static double[] Numbers(IEnumerable<string> fields)
        {
            var numbers = fields.Select(x => double.TryParse(x.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            return numbers.Any(double.IsNaN) ? null : numbers;
        }
    }
}
