// Stand-in for the CAD host's display pipeline: the text entity draw call, printed as one line.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class DisplayPipeline
    {
        public void DrawText(TextEntity text, Color color) => Print("text", "\"" + text.PlainText + "\"", Model(text.Plane.Origin), "height " + text.TextHeight, color);
    }
}
