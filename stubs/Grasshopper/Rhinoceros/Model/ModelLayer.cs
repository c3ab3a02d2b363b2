// Stand-in for the node editor's model content: ModelLayer, a document layer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>A layer, known by its full path ("Parent::Child"); unset settings are null.</summary>
    public partial class ModelLayer : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public bool? Hidden { get; set; }
            public bool? Locked { get; set; }
            public Color? DisplayColor { get; set; }
            public ModelRenderMaterial Material { get; set; }
            public ModelLinetype Linetype { get; set; }
            public Color? DraftingColor { get; set; }
            public double? LineWeight { get; set; }
            public bool? HiddenOnModel { get; set; }
            public bool? HiddenOnNewDetail { get; set; }

            public override ModelData ToModelData() => new ModelLayer((Attributes)Copy());
        }

        public ModelLayer() : base(new Attributes()) { }
        protected ModelLayer(Attributes attributes) : base(attributes) { }

        Attributes Values => (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public bool? Hidden => Values.Hidden;
        public bool? Locked => Values.Locked;
        public Color? DisplayColor => Values.DisplayColor;
        public ModelRenderMaterial Material => Values.Material;
        public ModelLinetype Linetype => Values.Linetype;
        public Color? DraftingColor => Values.DraftingColor;
        public double? LineWeight => Values.LineWeight;
        public bool? HiddenOnModel => Values.HiddenOnModel;
        public bool? HiddenOnNewDetail => Values.HiddenOnNewDetail;

        public static explicit operator ModelLayer(Layer layer)
        {
            if (layer is null) return null;
            var doc = layer.Document;
            var attributes = new Attributes
            {
                Hidden = !layer.IsVisible,
                Locked = layer.IsLocked,
                DisplayColor = layer.Color,
                Material = layer.RenderMaterialIndex < 0 ? ModelRenderMaterial.Default : (ModelRenderMaterial)doc?.Materials[layer.RenderMaterialIndex],
                Linetype = layer.LinetypeIndex < 0 ? ModelLinetype.Continuous : (ModelLinetype)doc?.Linetypes[layer.LinetypeIndex],
                DraftingColor = layer.PlotColor,
                LineWeight = layer.PlotWeight,
                HiddenOnModel = !layer.ModelIsVisible,
                HiddenOnNewDetail = !layer.PerViewportIsVisibleInNewDetails,
                Path = layer.FullPath,
            };
            attributes.From(layer);
            var parent = layer.ParentLayerId == Guid.Empty ? null : doc?.Layers.FindId(layer.ParentLayerId);
            if (parent != null) attributes.Parent = (ModelLayer)parent;
            return new ModelLayer(attributes);
        }

        /// <summary>A full path: the document's layer there, or a new layer of that path.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case Layer layer: return ((ModelLayer)layer).Content;
                case string text when !string.IsNullOrWhiteSpace(text):
                    text = text.Trim();
                    var doc = ActiveDoc;
                    var index = doc?.Layers.FindByFullPath(text, -1) ?? -1;
                    if (index >= 0) return ((ModelLayer)doc.Layers[index]).Content;
                    var at = text.LastIndexOf(ModelContentName.Separator, StringComparison.Ordinal);
                    return new Attributes { Name = at < 0 ? text : text.Substring(at + ModelContentName.Separator.Length), Path = text };
                default: return null;
            }
        }

        public override string IsValidWhyNot
        {
            get
            {
                if (Path is null) return "Layer: has no name";
                return Path.Split(new[] { ModelContentName.Separator }, StringSplitOptions.None).All(ModelComponent.IsValidComponentName) ? string.Empty : $"Layer: '{Path}' is not a valid layer path";
            }
        }

        /// <summary>
        /// The index of this layer in a document: the layer of its path, made (with its parents)
        /// where missing; the settings that are set are applied to it.
        /// </summary>
        public int ToLayerIndex(RhinoDoc doc)
        {
            if (Path is null || !IsValid) return -1;
            var index = -1;
            var parentId = Guid.Empty;
            var names = Path.Split(new[] { ModelContentName.Separator }, StringSplitOptions.None);
            if (Content.Parent is ModelLayer parent && parent.ToLayerIndex(doc) is int parentIndex && parentIndex >= 0)
            {
                parentId = doc.Layers[parentIndex].Id;
                names = new[] { doc.Layers[parentIndex].FullPath, names[names.Length - 1] };
            }
            for (int i = 0; i < names.Length; i++)
            {
                var path = string.Join(ModelContentName.Separator, names.Take(i + 1));
                index = doc.Layers.FindByFullPath(path, -1);
                if (index < 0) index = doc.Layers.Add(new Layer { Name = names[i], ParentLayerId = parentId });
                if (index < 0) return -1;
                parentId = doc.Layers[index].Id;
            }
            var layer = doc.Layers[index].Duplicate();
            var changed = false;
            void Set<T>(T? value, Func<Layer, T> get, Action<Layer, T> set) where T : struct
            {
                if (value is T v && !EqualityComparer<T>.Default.Equals(get(layer), v)) { set(layer, v); changed = true; }
            }
            Set(Hidden, x => !x.IsVisible, (x, v) => x.IsVisible = !v);
            Set(Locked, x => x.IsLocked, (x, v) => x.IsLocked = v);
            Set(DisplayColor, x => x.Color, (x, v) => x.Color = v);
            Set(DraftingColor, x => x.PlotColor, (x, v) => x.PlotColor = v);
            Set(LineWeight, x => x.PlotWeight, (x, v) => x.PlotWeight = v);
            Set(HiddenOnModel, x => !x.ModelIsVisible, (x, v) => x.ModelIsVisible = !v);
            Set(HiddenOnNewDetail, x => !x.PerViewportIsVisibleInNewDetails, (x, v) => x.PerViewportIsVisibleInNewDetails = !v);
            if (Material != null) Set<int>(Material.ToMaterialIndex(doc), x => x.RenderMaterialIndex, (x, v) => x.RenderMaterialIndex = v);
            if (Linetype != null) Set<int>(Linetype.ToLinetypeIndex(doc), x => x.LinetypeIndex, (x, v) => x.LinetypeIndex = v);
            if (changed) doc.Layers.Modify(layer, index, true);
            return index;
        }

        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var index = ToLayerIndex(doc);
            obj_guid = index < 0 ? Guid.Empty : doc.Layers[index].Id;
            return index >= 0;
        }
    }
}
