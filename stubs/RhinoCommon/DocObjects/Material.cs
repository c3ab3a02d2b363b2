// Stand-in for the CAD host's SDK: a document material (the Render slice adds its render fields).
using System.Drawing;

namespace Rhino.DocObjects
{
    public partial class Material : ModelComponent
    {
        public Color DiffuseColor { get; set; } = Color.White;

        public Material Duplicate() => DuplicateComponent<Material>();
    }
}
