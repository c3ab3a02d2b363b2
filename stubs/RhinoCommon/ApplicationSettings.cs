// Stand-in for the CAD host's SDK: application settings (data folder, language).
using System;
using System.IO;

namespace Rhino.ApplicationSettings
{
    public static partial class FileSettings
    {
        public static string GetDataFolder(bool currentUser) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData");
    }

    public static partial class AppearanceSettings
    {
        public static int LanguageIdentifier { get; set; } = 1033;
    }
}
