// Stand-in for the CAD host's SDK: taking render content out of a document.
using System.Linq;

namespace Rhino.Render
{
    public partial class RenderMaterialTable
    {
        /// <summary>Deletes the document material that shows this render material (not while it is in use).</summary>
        public bool Remove(RenderMaterial material)
            => document.Materials.FirstOrDefault(x => !x.IsDeleted && ReferenceEquals(x.RenderMaterial, material)) is DocObjects.Material holder && document.Materials.DeleteAt(holder.Index);
    }

    public abstract partial class RenderContentList<T>
    {
        public bool Remove(T content)
        {
            if (content is null || !items.Contains(content)) return false;
            RenderContent.RaiseDeleting(document, content);
            items.Remove(content);
            content.DocumentOwner = null;
            return true;
        }
    }
}
