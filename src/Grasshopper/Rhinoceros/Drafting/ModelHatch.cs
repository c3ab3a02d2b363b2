/*
 * A read-only view of a GH_Hatch: Rotation and Scale read the inner hatch value, and Background
 * casts the goo's colour to ModelColor.
 */
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Drafting
{
  internal class ModelHatch
  {
    readonly GH_Hatch Value;

    public ModelHatch(GH_Hatch value)
    {
      Value = value;
    }
    public ModelHatchPattern Pattern => Value.Pattern;
    public double Rotation => Value.Value.PatternRotation;
    public double Scale => Value.Value.PatternScale;
    public bool ShowBoundary => Value.BoundaryVisible;
    public ModelColor Background => (ModelColor)Value.BackgroundColor;
  }
}
