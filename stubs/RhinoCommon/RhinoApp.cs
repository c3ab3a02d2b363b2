// Stand-in for the CAD host's SDK: the application object (command line output and scripts).
using System;

namespace Rhino
{
    public static partial class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);

        // Host commands are printed, not run.
        public static bool RunScript(uint documentSerialNumber, string script, bool echo)
        {
            Console.WriteLine($"RunScript: {script}");
            return true;
        }
    }
}
