// Stand-in for the CAD host's SDK: application settings (data folder, language).
using System;
using System.IO;

namespace Rhino.ApplicationSettings
{
    public static partial class FileSettings
    {
        // Beside this assembly, which is where the program (or a test runner without app domains) loaded it from.
        public static string GetDataFolder(bool currentUser) => Path.Combine(Path.GetDirectoryName(typeof(FileSettings).Assembly.Location), "HostData");
    }

    public static partial class AppearanceSettings
    {
        public static int LanguageIdentifier { get; set; } = 1033;
    }
}
