// Stand-in for the GUI toolkit's platform: Eto.Forms with the open-file dialog, answered on standard input, and the message box.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;

namespace EtoPlatform
{
    /// <summary>An Eto platform that knows only the open-file dialog and the message box.</summary>
    public class CommandLinePlatform : Eto.Platform
    {
        public CommandLinePlatform()
        {
            Add<OpenFileDialog.IHandler>(() => new OpenFileDialogHandler());
            MessageBoxHandlers.Add(this);
        }

        public override string ID => "CommandLine";
        public override bool IsDesktop => true;

        /// <summary>Makes this platform the current one, once.</summary>
        public static void Initialize()
        {
            if (!(Instance is CommandLinePlatform)) Eto.Platform.Initialize(new CommandLinePlatform());
        }
    }

    /// <summary>Prints the title and filters, then reads the file path from standard input; an empty line cancels.</summary>
    class OpenFileDialogHandler : Eto.WidgetHandler<object, OpenFileDialog>, OpenFileDialog.IHandler
    {
        readonly List<FileFilter> filters = new List<FileFilter>();

        public string FileName { get; set; }
        public int CurrentFilterIndex { get; set; }
        public bool CheckFileExists { get; set; }
        public string Title { get; set; }
        public Uri Directory { get; set; }
        public bool MultiSelect { get; set; }
        public IEnumerable<string> Filenames => FileName is null ? Enumerable.Empty<string>() : new[] { FileName };

        public void InsertFilter(int index, FileFilter filter) => filters.Insert(index, filter);
        public void RemoveFilter(int index) => filters.RemoveAt(index);
        public void ClearFilters() => filters.Clear();

        public DialogResult ShowDialog(Window parent)
        {
            Console.WriteLine($"{Title} [{string.Join("; ", filters.Select(f => $"{f.Name}: {string.Join(" ", f.Extensions)}"))}]:");
            var path = Console.In.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path)) return DialogResult.Cancel;
            if (CheckFileExists && !File.Exists(path))
            {
                Console.WriteLine($"File not found: {path}");
                return DialogResult.Cancel;
            }
            FileName = path;
            return DialogResult.Ok;
        }
    }
}
