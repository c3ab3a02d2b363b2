// Stand-in for the CAD host's SDK: the application's main thread.
using System.Threading;

namespace Rhino
{
    public static partial class RhinoApp
    {
        static readonly Thread mainThread = Thread.CurrentThread;

        /// <summary>True on the thread that started the host (the first to use the application object).</summary>
        public static bool IsOnMainThread => Thread.CurrentThread == mainThread;
    }
}
