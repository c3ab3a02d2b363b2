// Stand-in for the CAD host's SDK: the layers right under a layer.
using System.Linq;

namespace Rhino.DocObjects
{
    public partial class Layer
    {
        /// <summary>The live layers right under this one; null when it has none.</summary>
        public Layer[] GetChildren()
        {
            var children = Document?.Layers.Where(x => !x.IsDeleted && x.ParentLayerId == Id).ToArray();
            return children?.Length > 0 ? children : null;
        }
    }
}
