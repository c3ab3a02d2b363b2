// Stand-in for the node editor's model content: the kinds of content and their tracking by the content cache.
using System;
using System.Collections.Generic;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Render;
using Rhino.Display;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros
{
    /// <summary>The kinds of content, numbered from 0; Last is their count. Geometry is objects, RenderContent render materials.</summary>
    public enum ContentType
    {
        None, Object, Light, Block, Layer, Linetype, Hatching, DimStyle, Material,
        RenderMaterial, RenderTexture, RenderEnvironment, View, PageView, ViewFinder, Last,
        Geometry = Object, RenderContent = RenderMaterial,
    }

    public abstract partial class ModelContentEnabler
    {
        /// <summary>Where a cache keeps a piece of content: its cache name, branch, index in the branch, and whether it is a dependency (Secondary &gt; 0).</summary>
        public sealed partial class TrackInfo
        {
            public static readonly TrackInfo Empty = new TrackInfo(null, 0, 0, 0, null);

            TrackInfo(string cacheName, int branch, int index, int secondary, string group)
            {
                CacheName = cacheName; Branch = branch; Index = index; Secondary = secondary; Group = group;
            }

            public string CacheName { get; }
            public int Branch { get; }
            public int Index { get; }
            public int Secondary { get; }
            public string Group { get; }
            public bool IsEmpty => string.IsNullOrEmpty(CacheName);

            /// <summary>A copy with the values given; null keeps a value.</summary>
            public TrackInfo With(string cacheName, int? branch, int? index, int? secondary, string group)
                => new TrackInfo(cacheName ?? CacheName, branch ?? Branch, index ?? Index, secondary ?? Secondary, group ?? Group);

            public override string ToString() => IsEmpty ? "<untracked>" : $"{CacheName} {{{Branch}}}[{Index}]" + (Secondary > 0 ? " secondary" : "");
        }

        /// <summary>Tracking by the id of the document content (object, table entry, render content, view).</summary>
        static readonly Dictionary<Guid, TrackInfo> tracks = new Dictionary<Guid, TrackInfo>();

        sealed class Enabler : ModelContentEnabler
        {
            public Enabler(ContentType type) { Type = type; }
            public readonly ContentType Type;
        }

        public ContentType ContentType => (this as Enabler)?.Type ?? ContentType.None;

        /// <summary>The enabler of a document content or of a model content kind.</summary>
        public static ModelContentEnabler Of(object content) => new Enabler(KindOf(content));

        static ContentType KindOf(object content)
        {
            switch (content)
            {
                case LightObject _: return ContentType.Light;
                case RhinoObject _: case ModelObject _: return ContentType.Object;
                case InstanceDefinition _: case ModelInstanceDefinition _: return ContentType.Block;
                case Layer _: case ModelLayer _: return ContentType.Layer;
                case Linetype _: case ModelLinetype _: return ContentType.Linetype;
                case Material _: case ModelRenderMaterial _: return ContentType.Material;
                case HatchPattern _: case ModelHatchPattern _: return ContentType.Hatching;
                case DimensionStyle _: case Annotations.ModelAnnotationStyle _: return ContentType.DimStyle;
                case Rhino.Render.RenderMaterial _: return ContentType.RenderMaterial;
                case Rhino.Render.RenderTexture _: case ModelRenderTexture _: return ContentType.RenderTexture;
                case Rhino.Render.RenderEnvironment _: case ModelRenderEnvironment _: return ContentType.RenderEnvironment;
                case RhinoPageView _: return ContentType.PageView;
                case RhinoView _: return ContentType.View;
                case ViewInfo _: case Display.ModelNamedView _: return ContentType.ViewFinder;
                default: return ContentType.None;
            }
        }

        /// <summary>The id that tracks a document content (a view's is its main viewport's); empty for anything else.</summary>
        static Guid IdOf(object content)
        {
            switch (content)
            {
                case ModelComponent component: return component.Id;
                case Rhino.Render.RenderContent render: return render.Id;
                case RhinoView view: return view.MainViewport.Id;
                default: return Guid.Empty;
            }
        }

        /// <summary>The cache that keeps the content, if any.</summary>
        public bool TryGetTrackInfo(object content, out TrackInfo info) => tracks.TryGetValue(IdOf(content), out info) && !info.IsEmpty;

        /// <summary>Puts the content under a cache; null or an empty track info takes it out.</summary>
        public void TrackContent(object content, TrackInfo info)
        {
            var id = IdOf(content);
            if (id == Guid.Empty) return;
            if (info is null || info.IsEmpty) tracks.Remove(id);
            else tracks[id] = info;
        }
    }
}
