// Stand-in for the node editor's model content: ModelObject, a document object (geometry and its attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>An object: its geometry, name, layer and visibility, display, drafting and render attributes.</summary>
    public partial class ModelObject : ModelContent, IGH_PreviewData
    {
        public new class Attributes : ModelContent.Attributes
        {
            public IGH_GeometricGoo Geometry { get; set; }
            public ModelLayer Layer { get; set; }
            public ObjectVisibility Visibility { get; set; }
            public ObjectDisplay Display { get; set; }
            public ObjectDrafting Drafting { get; set; }
            public ObjectRender Render { get; set; }

            public override ModelData ToModelData() => new ModelObject((Attributes)Copy());
        }

        public ModelObject() : base(new Attributes()) { }
        protected ModelObject(Attributes attributes) : base(attributes) { }

        Attributes Values => (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public IGH_GeometricGoo Geometry => Values.Geometry;
        public ModelLayer Layer => Values.Layer;
        public ObjectVisibility Visibility => Values.Visibility;
        public ObjectDisplay Display => Values.Display;
        public ObjectDrafting Drafting => Values.Drafting;
        public ObjectRender Render => Values.Render;

        /// <summary>The kind of a document object, as object type filters take it.</summary>
        public static ObjectType GetObjectType(RhinoObject obj) => obj?.ObjectType ?? ObjectType.None;

        public static explicit operator ModelObject(RhinoObject obj)
        {
            if (obj is null) return null;
            var doc = obj.Document;
            var a = obj.Attributes;
            var attributes = new Attributes
            {
                Geometry = GeometryOf(obj),
                Layer = (ModelLayer)doc?.Layers[a.LayerIndex],
                Visibility = new ObjectVisibility(new ObjectVisibility.Attributes
                {
                    Hidden = !a.Visible || a.Mode == ObjectMode.Hidden,
                    Locked = a.Mode == ObjectMode.Locked,
                    Viewport = a.ViewportId == Guid.Empty ? null : (ModelPageViewport)doc?.Views.Find(a.ViewportId)?.MainViewport,
                }),
                Display = new ObjectDisplay(new ObjectDisplay.Attributes
                {
                    Color = new ObjectDisplayColor.Value(a.ColorSource, a.ObjectColor),
                    Mode = a.DisplayModeName is null ? null : (ModelDisplayMode)new ModelDisplayMode.Attributes { Name = a.DisplayModeName }.ToModelData(),
                    WireDensity = a.WireDensity,
                }),
                Drafting = new ObjectDrafting(new ObjectDrafting.Attributes
                {
                    Linetype = new ObjectDraftingLinetype.Value(a.LinetypeSource, a.LinetypeIndex < 0 ? ModelLinetype.Continuous : (ModelLinetype)doc?.Linetypes[a.LinetypeIndex]),
                    LineScale = a.LinetypePatternScale,
                    Color = new ObjectDraftingColor.Value(a.PlotColorSource, a.PlotColor),
                    LineWidth = new ObjectDraftingLineWidth.Value(a.PlotWeightSource, a.PlotWeight),
                    Order = a.DisplayOrder,
                }),
                Render = new ObjectRender(new ObjectRender.Attributes
                {
                    Material = new ObjectRenderMaterial.Value(a.MaterialSource, a.MaterialIndex < 0 ? ModelRenderMaterial.Default : (ModelRenderMaterial)doc?.Materials[a.MaterialIndex]),
                    CastsShadows = a.CastsShadows,
                    ReceivesShadows = a.ReceivesShadows,
                    MeshingParameters = a.CustomMeshingName is null && a.CustomMeshingDensity is null ? null
                        : new ModelMeshingParameters(new ModelMeshingParameters.Attributes { Name = a.CustomMeshingName, Density = a.CustomMeshingDensity }),
                }),
            };
            attributes.Id = obj.Id;
            attributes.Name = a.Name;
            attributes.UserText = a.UserStringCount > 0 ? new ModelUserText(a.GetUserStrings()) : null;
            return new ModelObject(attributes);
        }

        /// <summary>The goo of an object's geometry; a block instance gives its definition and transform.</summary>
        static IGH_GeometricGoo GeometryOf(RhinoObject obj)
        {
            if (obj is InstanceObject instance)
                return new GH_InstanceReference(instance.InstanceXform, (ModelInstanceDefinition)instance.InstanceDefinition) { ReferenceID = obj.Id };
            var goo = GH_Convert.ToGeometricGoo(obj.Geometry?.Duplicate());
            if (goo != null) goo.ReferenceID = obj.Id;
            return goo;
        }

        /// <summary>An object id: the active document's object; geometry: a new object of it.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case RhinoObject obj: return ((ModelObject)obj).Content;
                case Guid id: return ActiveDoc?.Objects.FindId(id) is RhinoObject found ? ((ModelObject)found).Content : null;
                case string text when Guid.TryParse(text.Trim(), out var id): return CastFromSource(id);
                case string text: return GeometryFromText(text) is IGH_GeometricGoo parsed ? new Attributes { Geometry = parsed } : null;
                case IGH_GeometricGoo goo: return new Attributes { Geometry = goo };
                default:
                    return GH_Convert.ToGeometricGoo(source) is IGH_GeometricGoo geometry ? new Attributes { Geometry = geometry } : null;
            }
        }

        /// <summary>Geometry in the text form the geometry stand-in prints: a point, then any curve.</summary>
        static IGH_GeometricGoo GeometryFromText(string text)
        {
            if (GH_Convert.TryConvert(text, out Point3d point)) return new GH_Point(point);
            if (GH_Convert.TryConvert(text, out Curve curve)) return new GH_Curve(curve);
            return null;
        }

        public override string IsValidWhyNot
        {
            get
            {
                if (Geometry is null) return "Object: has no geometry";
                if (!Geometry.IsValid) return $"Object: {Geometry.TypeName} {Geometry.IsValidWhyNot}";
                return string.Empty;
            }
        }

        /// <summary>
        /// The objects of a block instance, placed by its transform and with their own attributes;
        /// recursive explodes nested instances too. Other objects give themselves; an invalid one nothing.
        /// </summary>
        public ModelObject[] Explode(bool recursive)
        {
            if (!IsValid) return Array.Empty<ModelObject>();
            if (!(Geometry is GH_InstanceReference reference)) return new[] { this };
            var pieces = new List<ModelObject>();
            foreach (var item in reference.InstanceDefinition?.Objects ?? Array.Empty<ModelObject>())
            {
                if (item is null) continue;
                var attributes = item.ToAttributes();
                attributes.Id = null;
                attributes.Geometry = item.Geometry?.Transform(reference.ModelTransform);
                if (attributes.Layer is null) attributes.Layer = Layer;
                var piece = (ModelObject)attributes.ToModelData();
                if (recursive && piece.Geometry is GH_InstanceReference) pieces.AddRange(piece.Explode(true));
                else pieces.Add(piece);
            }
            return pieces.ToArray();
        }

        /// <summary>The document attributes these settings give, over a starting set.</summary>
        public ObjectAttributes ToObjectAttributes(RhinoDoc doc, ObjectAttributes start)
        {
            var a = start?.Duplicate() ?? new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };
            if (!Name.IsEmpty) a.Name = Name.ToString();
            if (Layer != null && Layer.ToLayerIndex(doc) is int layer && layer >= 0) a.LayerIndex = layer;
            if (Visibility != null)
            {
                if (Visibility.Hidden is bool hidden) a.Visible = !hidden;
                if (Visibility.Locked is bool locked) a.Mode = locked ? ObjectMode.Locked : ObjectMode.Normal;
                // A page viewport known only by name is the document's page of that name.
                if (Visibility.Viewport is ModelViewport viewport &&
                    (viewport.Id ?? doc.Views.GetPageViews().FirstOrDefault(x => x.MainViewport.Name == viewport.Name.ToString())?.MainViewport.Id) is Guid viewportId)
                { a.ViewportId = viewportId; a.Space = ActiveSpace.PageSpace; }
            }
            if (Display != null)
            {
                if (Display.Color is ObjectDisplayColor.Value color) { a.ColorSource = color.Source; a.ObjectColor = color.Color; }
                if (Display.WireDensity is int density) a.WireDensity = density;
                if (Display.Mode != null) a.DisplayModeName = Display.Mode.Name.ToString();
            }
            if (Drafting != null)
            {
                if (Drafting.Linetype != null)
                {
                    a.LinetypeSource = Drafting.Linetype.Source;
                    if (Drafting.Linetype.Linetype != null) a.LinetypeIndex = Drafting.Linetype.Linetype.ToLinetypeIndex(doc);
                }
                if (Drafting.LineScale is double scale) a.LinetypePatternScale = scale;
                if (Drafting.Color != null) { a.PlotColorSource = Drafting.Color.Source; a.PlotColor = Drafting.Color.Color; }
                if (Drafting.LineWidth != null) { a.PlotWeightSource = Drafting.LineWidth.Source; a.PlotWeight = Drafting.LineWidth.Width; }
                if (Drafting.Order is int order) a.DisplayOrder = order;
            }
            if (Render != null)
            {
                if (Render.Material is ObjectRenderMaterial.Value material)
                {
                    a.MaterialSource = material.Source;
                    if (material.Material != null) a.MaterialIndex = material.Material.ToMaterialIndex(doc);
                }
                if (Render.CastsShadows is bool casts) a.CastsShadows = casts;
                if (Render.ReceivesShadows is bool receives) a.ReceivesShadows = receives;
                if (Render.MeshingParameters != null) { a.CustomMeshingName = Render.MeshingParameters.Name; a.CustomMeshingDensity = Render.MeshingParameters.Density; }
            }
            if (UserText != null) foreach (var item in UserText) a.SetUserString(item.Key, item.Value);
            return a;
        }

        /// <summary>Adds the object to a document: its layer, linetype and material first, then its geometry (a block instance with its definition).</summary>
        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            if (doc is null || !IsValid || !(Geometry is IGH_BakeAwareData geometry)) return false;
            return geometry.BakeGeometry(doc, ToObjectAttributes(doc, att), out obj_guid);
        }

        public BoundingBox ClippingBox => Geometry?.Boundingbox ?? BoundingBox.Empty;
        public void DrawViewportWires(GH_PreviewWireArgs args) => (Geometry as IGH_PreviewData)?.DrawViewportWires(args);
        public void DrawViewportMeshes(GH_PreviewMeshArgs args) => (Geometry as IGH_PreviewData)?.DrawViewportMeshes(args);

        public override string DisplayName
        {
            get
            {
                var kind = Geometry?.TypeName ?? "No geometry";
                return Name.IsEmpty ? kind : $"{kind} '{Name}'";
            }
        }

        public override string ToString() => $"{TypeName}: {DisplayName}" + (Layer?.Path is string layer ? $" on {layer}" : string.Empty);
    }
}
