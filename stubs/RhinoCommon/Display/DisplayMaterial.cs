// Stand-in for the CAD host's display SDK: the material shaded previews are drawn with.
using System.Drawing;

namespace Rhino.Display
{
    public partial class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }

        public Color Diffuse { get; set; } = Color.White;
        public override string ToString() => $"material {Diffuse.R},{Diffuse.G},{Diffuse.B}";
    }
}
