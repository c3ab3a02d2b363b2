// Stand-in for the node editor's context of a contextual input: the step of the run and the host's
// document, made by the player of a definition that asks its inputs in turn.
namespace Grasshopper.Kernel
{
    public partial class GH_ParameterContext
    {
        public GH_ParameterContext(Rhino.RhinoDoc rhinoDoc, int solveIndex)
        {
            RhinoDoc = rhinoDoc;
            SolveIndex = solveIndex;
        }

        /// <summary>The index of the input being asked; an input lowers it to step back to the one before.</summary>
        public int SolveIndex { get; set; }

        public Rhino.RhinoDoc RhinoDoc { get; }
    }
}
