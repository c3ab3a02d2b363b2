// Stand-in for the node editor's component base: the tolerances of the document the solution works in.
namespace Grasshopper.Kernel
{
    public abstract partial class GH_Component
    {
        public double DocumentTolerance() => Instances.ActiveRhinoDoc?.ModelAbsoluteTolerance ?? 0.01;
        public double DocumentAngleTolerance() => Instances.ActiveRhinoDoc?.ModelAngleToleranceRadians ?? System.Math.PI / 180.0;
    }
}
