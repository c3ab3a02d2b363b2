// Stand-in for the CAD host's command line: whether a document's command line is waiting for input.
namespace Rhino.Input
{
    public static partial class RhinoGet
    {
        /// <summary>True while a getter waits for input; getters run here only when a player asks, never during a solution.</summary>
        public static bool InGet(RhinoDoc doc) => false;
    }
}
