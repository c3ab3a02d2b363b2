// Stand-in for the node editor's value list editor: a dialog that prints the list and reads the new
// one from standard input, one item a line ("Name" or "Name=Expression"), up to an empty line; a
// line "Cancel" or the end of input cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;

namespace Grasshopper.GUI
{
    public partial class GH_ValueListEditor : Form
    {
        List<GH_ValueListItem> original = new List<GH_ValueListItem>();
        readonly List<GH_ValueListItem> values = new List<GH_ValueListItem>();

        public GH_ValueListEditor() { Text = "Value List Editor"; }

        /// <summary>Whether the accepted list differs from the one assigned.</summary>
        public bool Changed { get; private set; }

        public void AssignValues(List<GH_ValueListItem> items)
        {
            original = items.Select(i => new GH_ValueListItem(i.Name, i.Expression)).ToList();
            values.Clear();
            values.AddRange(original);
        }

        public IEnumerable<GH_ValueListItem> RetrieveValues() => values.Select(i => new GH_ValueListItem(i.Name, i.Expression));

        public new DialogResult ShowDialog()
        {
            Console.Out.WriteLine($"{Text}: {(original.Count == 0 ? "(empty)" : string.Join(", ", original))}");
            Console.Out.WriteLine("Items, one a line (Name or Name=Expression), then an empty line:");
            var typed = new List<GH_ValueListItem>();
            while (true)
            {
                var line = Console.In.ReadLine();
                if (Console.IsInputRedirected) Console.Out.WriteLine(line ?? "Cancel");
                if (line is null || line.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase)) return DialogResult.Cancel;
                if (line.Trim().Length == 0) break;
                var equals = line.IndexOf('=');
                typed.Add(equals < 0 ? new GH_ValueListItem(line.Trim(), line.Trim()) : new GH_ValueListItem(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
            }
            values.Clear();
            values.AddRange(typed);
            Changed = values.Count != original.Count || values.Zip(original, (a, b) => a.Name != b.Name || a.Expression != b.Expression).Any(x => x);
            return DialogResult.OK;
        }
    }

    public static partial class GH_WindowsFormUtil
    {
        /// <summary>Moves the form so that it is centred on the cursor, kept on its screen when asked.</summary>
        public static void CenterFormOnCursor(Form form, bool limitToScreen)
        {
            var cursor = Cursor.Position;
            var location = new System.Drawing.Point(cursor.X - form.Width / 2, cursor.Y - form.Height / 2);
            if (limitToScreen)
            {
                var area = Screen.FromPoint(cursor).WorkingArea;
                location.X = Math.Max(area.Left, Math.Min(location.X, area.Right - form.Width));
                location.Y = Math.Max(area.Top, Math.Min(location.Y, area.Bottom - form.Height));
            }
            form.StartPosition = FormStartPosition.Manual;
            form.Location = location;
        }
    }
}
