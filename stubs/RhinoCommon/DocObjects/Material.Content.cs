// Stand-in for the CAD host's SDK: how many objects and layers use a material, and its render content's id.
using System;
using System.Linq;

namespace Rhino.DocObjects
{
    public partial class Material
    {
        /// <summary>The live objects and layers of its document that use this material.</summary>
        public int UseCount => Document is null || IsDeleted ? 0 :
            Document.Objects.Count(x => x.Attributes.MaterialIndex == Index) + Document.Layers.Count(x => !x.IsDeleted && x.RenderMaterialIndex == Index);

        public Guid RenderMaterialInstanceId => RenderMaterial?.Id ?? Guid.Empty;
    }
}
