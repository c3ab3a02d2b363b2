// Stand-in for the CAD host's SDK: the document's render content tables. Render materials are the
// render side of the document's materials; environments and textures are lists of their own.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino.Render
{
    public partial class RenderMaterialTable : IEnumerable<RenderMaterial>
    {
        readonly RhinoDoc document;

        internal RenderMaterialTable(RhinoDoc document) { this.document = document; }

        public IEnumerator<RenderMaterial> GetEnumerator() => document.Materials.Where(x => !x.IsDeleted).Select(x => x.RenderMaterial).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The material table's events, told as render content events.</summary>
        internal static void OnMaterialTableEvent(object sender, MaterialTableEventArgs e)
        {
            if (!(e.Document.Materials[e.Index]?.RenderMaterial is RenderMaterial material)) return;
            switch (e.EventType)
            {
                case MaterialTableEventType.Added: case MaterialTableEventType.Undeleted: RenderContent.RaiseAdded(e.Document, material); break;
                case MaterialTableEventType.Deleted: RenderContent.RaiseDeleting(e.Document, material); break;
                case MaterialTableEventType.Modified: material.OnChanged(e.OldSettings?.RenderMaterial); break;
            }
        }
    }

    public abstract partial class RenderContentList<T> : IEnumerable<T> where T : RenderContent
    {
        readonly List<T> items = new List<T>();
        readonly RhinoDoc document;

        internal RenderContentList(RhinoDoc document) { this.document = document; }

        public bool Add(T content)
        {
            if (content is null || content.Parent != null || items.Contains(content)) return false;
            items.Add(content);
            content.DocumentOwner = document;
            RenderContent.RaiseAdded(document, content);
            return true;
        }

        public IEnumerator<T> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class RenderEnvironmentTable : RenderContentList<RenderEnvironment> { internal RenderEnvironmentTable(RhinoDoc document) : base(document) { } }

    public partial class RenderTextureTable : RenderContentList<RenderTexture> { internal RenderTextureTable(RhinoDoc document) : base(document) { } }
}
