// Stand-in for the CAD host's SDK: the document's views (the standard viewports and the layouts) and its named views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>A named view: a name and a camera.</summary>
    public partial class ViewInfo
    {
        public ViewInfo() { }
        public ViewInfo(RhinoViewport viewport) { Name = viewport.Name; Viewport = new ViewportInfo(viewport); }

        public string Name { get; set; }
        public ViewportInfo Viewport { get; } = new ViewportInfo();

        public override string ToString() => Name;
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>The views of a document, in the order they were opened; a new model has Top, Front, Right and Perspective.</summary>
    public partial class ViewTable : IEnumerable<RhinoView>
    {
        readonly List<RhinoView> views = new List<RhinoView>();
        RhinoView active;

        internal ViewTable(RhinoDoc document)
        {
            Document = document;
            if (!document.IsHeadless) DefaultViewLayout();
        }

        public RhinoDoc Document { get; }
        public bool RedrawEnabled { get; set; } = true;
        public void Redraw() { }

        public RhinoView ActiveView
        {
            get => active ?? views.FirstOrDefault();
            set { if (value is null || views.Contains(value)) active = value; }
        }

        /// <summary>The view whose main viewport has the id; null where none has.</summary>
        public RhinoView Find(Guid mainViewportId) => views.FirstOrDefault(x => x.MainViewport.Id == mainViewportId);

        public RhinoView[] GetStandardRhinoViews() => views.Where(x => !(x is RhinoPageView)).ToArray();
        public RhinoPageView[] GetPageViews() => views.OfType<RhinoPageView>().ToArray();

        /// <summary>Closes the model views and opens Top, Front and Right (parallel) and Perspective (active), all looking at the origin.</summary>
        public void DefaultViewLayout()
        {
            foreach (var view in GetStandardRhinoViews()) Remove(view);
            Add("Top", new Point3d(0, 0, 100), Vector3d.YAxis, false);
            Add("Front", new Point3d(0, -100, 0), Vector3d.ZAxis, false);
            Add("Right", new Point3d(100, 0, 0), Vector3d.ZAxis, false);
            ActiveView = Add("Perspective", new Point3d(60, -80, 50), Vector3d.ZAxis, true);
        }

        RhinoView Add(string name, Point3d location, Vector3d up, bool perspective)
        {
            var camera = new ViewportInfo();
            camera.SetCameraLocation(location);
            camera.SetCameraDirection(Point3d.Origin - location);
            camera.SetCameraUp(up);
            camera.TargetPoint = Point3d.Origin;
            if (perspective) camera.ChangeToPerspectiveProjection(location.DistanceTo(Point3d.Origin), true, 50);
            return Add(new RhinoView(Document, name, camera));
        }

        T Add<T>(T view) where T : RhinoView
        {
            views.Add(view);
            RhinoView.OnCreate(view);
            return view;
        }

        /// <summary>A new layout of the given paper size (page units), made active.</summary>
        public RhinoPageView AddPageView(string title, double pageWidth = 297, double pageHeight = 210)
        {
            var page = Add(new RhinoPageView(Document, string.IsNullOrEmpty(title) ? $"Page {GetPageViews().Length + 1}" : title, pageWidth, pageHeight));
            ActiveView = page;
            return page;
        }

        internal bool Remove(RhinoView view)
        {
            if (!views.Remove(view)) return false;
            if (active == view) active = null;
            RhinoView.OnDestroy(view);
            return true;
        }

        public IEnumerator<RhinoView> GetEnumerator() => views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's named views, by index; names are unique, ignoring case.</summary>
    public partial class NamedViewTable : IEnumerable<ViewInfo>
    {
        readonly List<ViewInfo> items = new List<ViewInfo>();

        internal NamedViewTable(RhinoDoc document) { Document = document; }

        public RhinoDoc Document { get; }
        public ViewInfo this[int index] => index >= 0 && index < items.Count ? items[index] : null;

        public int FindByName(string name) => items.FindIndex(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Saves the camera of the view with that main viewport under the name, replacing one of the same name; -1 where there is no such view.</summary>
        public int Add(string name, Guid viewportId)
        {
            var view = Document.Views.Find(viewportId);
            if (view is null || !ModelComponent.IsValidComponentName(name)) return -1;
            var info = new ViewInfo(view.MainViewport) { Name = name };
            var index = FindByName(name);
            if (index >= 0) { items[index] = info; return index; }
            items.Add(info);
            return items.Count - 1;
        }

        public bool Delete(int index)
        {
            if (index < 0 || index >= items.Count) return false;
            items.RemoveAt(index);
            return true;
        }

        public IEnumerator<ViewInfo> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
