// Stand-in for the node editor's model content: DisplayScalingStyle, how a linetype's segments scale in views.
namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>Drafting: segments scale with the view; Model: segments are model lengths.</summary>
    public enum DisplayScalingStyle { Drafting = 0, Model = 1 }
}
