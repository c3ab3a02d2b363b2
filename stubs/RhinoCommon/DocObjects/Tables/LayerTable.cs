// Stand-in for the CAD host's SDK: the document's layer table.
using System;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class LayerTable : CommonComponentTable<Layer>
    {
        internal LayerTable(RhinoDoc document) : base(document) { }

        public int CurrentLayerIndex { get; private set; }

        // A hidden or locked layer, or a deleted one, cannot be current.
        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            // quiet is unused; in RhinoCommon it suppresses the warning box when the layer cannot
            // become current.
            var layer = Live(layerIndex);
            if (layer is null || !layer.IsVisible || layer.IsLocked)
                return false;
            if (layerIndex == CurrentLayerIndex)
                return true;
            var old = CurrentLayerIndex;
            CurrentLayerIndex = layerIndex;
            RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(Document, LayerTableEventType.Current, layerIndex, this[old], layer));
            return true;
        }

        // The table keeps a copy; -1 for an invalid name or a name its parent already holds.
        public int Add(Layer layer)
        {
            if (layer is null || !IsValidName(layer.Name))
                return -1;
            if (layer.ParentLayerId != Guid.Empty && FindId(layer.ParentLayerId) is null)
                return -1;
            if (Items.Any(x => !x.IsDeleted && x.ParentLayerId == layer.ParentLayerId && string.Equals(x.Name, layer.Name, StringComparison.OrdinalIgnoreCase)))
                return -1;
            var copy = layer.Duplicate();
            copy.Id = layer.Id;
            var index = AddItem(copy);
            RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(Document, LayerTableEventType.Added, index, null, copy));
            return index;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            Items.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;

        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            var layer = Live(layerIndex);
            if (layer is null || newSettings is null || !IsValidName(newSettings.Name))
                return false;
            if (Items.Any(x => x != layer && !x.IsDeleted && x.ParentLayerId == newSettings.ParentLayerId && string.Equals(x.Name, newSettings.Name, StringComparison.OrdinalIgnoreCase)))
                return false;
            var old = layer.Duplicate();
            old.Id = layer.Id;
            layer.CopySettingsFrom(newSettings);
            RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(Document, LayerTableEventType.Modified, layerIndex, old, layer));
            return true;
        }

        // The current layer, a layer with objects and a parent of live layers are kept.
        public bool Delete(int layerIndex, bool quiet)
        {
            // quiet is unused here as well, so none of RhinoCommon's warnings on a failed delete
            // appear.
            var layer = Live(layerIndex);
            if (layer is null || layerIndex == CurrentLayerIndex)
                return false;
            if (Document.Objects.All.Any(x => !x.IsDeleted && !x.IsInstanceDefinitionGeometry && x.Attributes.LayerIndex == layerIndex))
                return false;
            if (Items.Any(x => !x.IsDeleted && x.ParentLayerId == layer.Id))
                return false;
            layer.IsDeleted = true;
            RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(Document, LayerTableEventType.Deleted, layerIndex, layer, null));
            return true;
        }

        static bool IsValidName(string name) => ModelComponent.IsValidComponentName(name) && !name.Contains(Layer.PathSeparator);
    }
}
