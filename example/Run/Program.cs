// The start program: Run.exe STEP [-- STEP]... (see the README).
using System;
using System.IO;
using System.Reflection;

namespace Run
{
    static class Program
    {
        static int Main(string[] args)
        {
            var host = new Host(Console.Out);
            // Resolves IOComponents.dll beside the program rather than in the working directory;
            // it loads outside the try, so its failures are not caught.
            host.Load(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IOComponents.dll")));
            // Only ArgumentException (unknown name, input, option or menu item) becomes exit code
            // 1; any other exception escapes Main.
            try { host.RunSteps(args); }
            catch (ArgumentException e) { Console.WriteLine("Error: " + e.Message); return 1; }
            return 0;
        }
    }
}
