// Stand-in for the CAD host's SDK: its dialogs (Rhino.UI.Dialogs), which print their title and
// message and read the answer as a line of standard input.
using System;

namespace Rhino.UI
{
    public static partial class Dialogs
    {
        /// <summary>
        /// An edit box holding <paramref name="defaultText"/>: an empty line keeps it, a line
        /// "Cancel" or the end of input cancels (false); a multiline box reads lines up to an empty one.
        /// </summary>
        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            text = defaultText;
            Console.Out.WriteLine($"{title}: {message}");
            Console.Out.Write(multiline ? $"[{defaultText}] (lines, then an empty line): " : $"[{defaultText}]: ");
            Console.Out.Flush();
            var lines = new System.Collections.Generic.List<string>();
            while (true)
            {
                var line = Console.In.ReadLine();
                if (Console.IsInputRedirected) Console.Out.WriteLine(line ?? "Cancel");
                if (line is null || line.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase)) return false;
                if (line.Length == 0 || !multiline)
                {
                    if (line.Length > 0) lines.Add(line);
                    break;
                }
                lines.Add(line);
            }
            if (lines.Count > 0) text = string.Join(Environment.NewLine, lines);
            return true;
        }
    }
}

namespace Rhino.UI.Controls { internal static class NamespaceHolder { } }
