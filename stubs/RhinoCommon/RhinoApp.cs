// Stand-in for the CAD host's SDK: the application object (command line output and scripts).
using System;

namespace Rhino
{
    public static partial class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);

        public static void WriteLine(string format, params object[] args) => Console.WriteLine(format, args);

        // Host commands are printed, not run.
        public static bool RunScript(string script, bool echo) => RunScript(0, script, echo);

        public static bool RunScript(uint documentSerialNumber, string script, bool echo)
        {
            Console.WriteLine($"RunScript: {script}");
            return true;
        }
    }
}
