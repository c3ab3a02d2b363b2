// Stand-in for the node editor's model content: a layer's state as its objects see it (a parent's state passes to its children).
using System;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
    public partial class ModelLayer
    {
        public static bool IsLayerLocked(Layer layer) => layer != null && (layer.IsLocked || IsLayerLocked(ParentOf(layer)));
        public static bool IsLayerHidden(Layer layer) => layer != null && (!layer.IsVisible || IsLayerHidden(ParentOf(layer)));
        public static bool IsLayerHiddenOnModel(Layer layer) => layer != null && (!layer.ModelIsVisible || IsLayerHiddenOnModel(ParentOf(layer)));

        static Layer ParentOf(Layer layer) => layer.ParentLayerId == Guid.Empty ? null : layer.Document?.Layers.FindId(layer.ParentLayerId);
    }
}
