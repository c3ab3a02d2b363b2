// Stand-in for the CAD host's SDK: render content found by id, and how many document materials use it.
using System;
using System.Linq;

namespace Rhino.Render
{
    public abstract partial class RenderContent
    {
        /// <summary>The document's top-level render material, environment or texture of that id; null for none.</summary>
        public static RenderContent FromId(RhinoDoc doc, Guid id)
        {
            if (doc is null) return null;
            return doc.RenderMaterials.Cast<RenderContent>().Concat(doc.RenderEnvironments).Concat(doc.RenderTextures).FirstOrDefault(x => x.Id == id);
        }

        /// <summary>The live document materials that show this content; 0 for content no material shows.</summary>
        public int UseCount() => DocumentOwner?.Materials.Count(x => !x.IsDeleted && ReferenceEquals(x.RenderMaterial, this)) ?? 0;
    }
}
