// Stand-in for the CAD host's SDK: file dialogs, which read the file name from standard input.
using System;

namespace Rhino.UI
{
    public partial class OpenFileDialog
    {
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Filter { get; set; }

        public bool ShowOpenDialog() => FileDialogPrompt.Ask(Title, name => FileName = name);
    }

    public partial class SaveFileDialog
    {
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Filter { get; set; }

        public bool ShowSaveDialog() => FileDialogPrompt.Ask(Title, name => FileName = name);
    }

    static partial class FileDialogPrompt
    {
        // Prints the title and reads one line; an empty line or end of input cancels.
        public static bool Ask(string title, Action<string> setFileName)
        {
            Console.WriteLine(title);
            var line = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(line))
                return false;
            setFileName(line.Trim());
            return true;
        }
    }
}
