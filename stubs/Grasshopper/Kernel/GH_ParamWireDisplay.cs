// Stand-in for the node editor's ways of drawing the wires into a parameter.
namespace Grasshopper.Kernel
{
    public enum GH_ParamWireDisplay { @default, faint, hidden }
}
