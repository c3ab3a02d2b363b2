// Stand-in for the CAD host's SDK: the document's material table; index -1 is the default material (null here).
using System;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class MaterialTable : CommonComponentTable<Material>
    {
        internal MaterialTable(RhinoDoc document) : base(document) { }

        public int Add(Material material)
        {
            if (material is null)
                return -1;
            var copy = material.Duplicate();
            copy.Id = material.Id;
            var index = AddItem(copy);
            RhinoDoc.RaiseMaterialTableEvent(new MaterialTableEventArgs(Document, MaterialTableEventType.Added, index, null));
            return index;
        }

        public int Find(string materialName, bool ignoreDeletedMaterials) =>
            Items.FirstOrDefault(x => (!ignoreDeletedMaterials || !x.IsDeleted) && string.Equals(x.Name, materialName, StringComparison.OrdinalIgnoreCase))?.Index ?? -1;

        // A material still used by a live object or layer is kept.
        public bool DeleteAt(int materialIndex)
        {
            var material = Live(materialIndex);
            if (material is null)
                return false;
            if (Document.Objects.All.Any(x => !x.IsDeleted && x.Attributes.MaterialIndex == materialIndex) ||
                Document.Layers.Any(x => !x.IsDeleted && x.RenderMaterialIndex == materialIndex))
                return false;
            material.IsDeleted = true;
            RhinoDoc.RaiseMaterialTableEvent(new MaterialTableEventArgs(Document, MaterialTableEventType.Deleted, materialIndex, material));
            return true;
        }
    }
}
