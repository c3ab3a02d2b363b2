// Stand-in for the node editor's model content: ModelView, a camera with a title, and ModelNamedView, a document's named view.
using System;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>A camera (a ViewportInfo, kept as a copy) and the title of the view it comes from.</summary>
    public partial class ModelView : ModelValue
    {
        ViewportInfo info = new ViewportInfo();

        public ModelView() { }
        public ModelView(ViewportInfo info, string title) { this.info = new ViewportInfo(info); Title = title; }

        public string Title { get; private set; }
        public ViewportInfo ToViewportInfo() => new ViewportInfo(info);

        public override IGH_Goo Duplicate() => new ModelView(info, Title);

        /// <summary>Takes a view, a camera, a viewport or named view, or the name of one in the active document.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is ModelData)) source = goo.ScriptVariable();
            if (source is string text && RhinoDoc.ActiveDoc is RhinoDoc doc)
                source = (object)doc.Views.FirstOrDefault(x => string.Equals(x.MainViewport.Name, text.Trim(), StringComparison.OrdinalIgnoreCase))
                    ?? doc.NamedViews[doc.NamedViews.FindByName(text.Trim())];
            ModelView view;
            switch (source)
            {
                case ModelView v: view = v; break;
                case ModelStandardViewport v: view = v.View; break;
                case ModelNamedView v: view = v.View; break;
                case ViewportInfo v: view = new ModelView(v, Title); break;
                case ViewInfo v: view = new ModelView(v.Viewport, v.Name); break;
                case RhinoView v: view = new ModelView(new ViewportInfo(v.MainViewport), v.MainViewport.Name); break;
                case RhinoViewport v: view = new ModelView(new ViewportInfo(v), v.Name); break;
                default: return false;
            }
            if (view is null) return false;
            info = new ViewportInfo(view.info);
            Title = view.Title;
            return true;
        }

        public override string DisplayName => $"{Title ?? "Untitled"} ({info})";
    }

    /// <summary>A named view of a document: its name and camera.</summary>
    public partial class ModelNamedView : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public ModelView View { get; set; }
            public override ModelData ToModelData() => new ModelNamedView((Attributes)Copy());
        }

        public ModelNamedView() : base(new Attributes()) { }
        protected ModelNamedView(Attributes attributes) : base(attributes) { }

        public ModelView View => ((Attributes)Content).View;

        public static ModelNamedView Cast(ViewInfo view) => view is null ? null : (ModelNamedView)view;

        public static explicit operator ModelNamedView(ViewInfo view) =>
            view is null ? null : new ModelNamedView(new Attributes { Name = view.Name, View = new ModelView(view.Viewport, view.Name) });

        /// <summary>A named view, or the name of one in the active document.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            if (source is string text && ActiveDoc is RhinoDoc doc) source = doc.NamedViews[doc.NamedViews.FindByName(text.Trim())];
            return source is ViewInfo view ? ((ModelNamedView)view).Content : null;
        }
    }
}
