// Stand-in for the CAD host's SDK: views of a document (RhinoView, RhinoPageView) and their events.
using System;
using System.Collections.Specialized;
using Rhino.DocObjects;

namespace Rhino.Display
{
    public partial class ViewEventArgs : EventArgs
    {
        internal ViewEventArgs(RhinoView view) { View = view; }
        public RhinoView View { get; }
    }

    /// <summary>A window of a document showing one main viewport.</summary>
    public partial class RhinoView
    {
        internal RhinoView(RhinoDoc document, string name, ViewportInfo camera)
        {
            Document = document;
            MainViewport = new RhinoViewport { Name = name, Info = new ViewportInfo(camera) };
            MainViewport.ParentView = this;
        }

        public RhinoDoc Document { get; }
        public RhinoViewport MainViewport { get; }
        public RhinoViewport ActiveViewport => MainViewport;
        /// <summary>A pipeline drawing this view's main viewport; it prints nothing.</summary>
        public DisplayPipeline DisplayPipeline => new DisplayPipeline(MainViewport, null);

        public static event EventHandler<ViewEventArgs> Create;
        public static event EventHandler<ViewEventArgs> Destroy;
        public static event EventHandler<ViewEventArgs> Modified;
        public static event EventHandler<ViewEventArgs> Rename;

        internal static void OnCreate(RhinoView view) => Create?.Invoke(view.Document, new ViewEventArgs(view));
        internal static void OnDestroy(RhinoView view) => Destroy?.Invoke(view.Document, new ViewEventArgs(view));
        internal static void OnModified(RhinoView view) => Modified?.Invoke(view.Document, new ViewEventArgs(view));
        internal static void OnRename(RhinoView view) => Rename?.Invoke(view.Document, new ViewEventArgs(view));

        /// <summary>Removes the view from its document.</summary>
        public bool Close() => Document.Views.Remove(this);

        /// <summary>Prints the message the view would show for a while.</summary>
        public void ShowToast(string message, int fontSize) => Console.WriteLine($"toast: {message}");

        public override string ToString() => MainViewport.Name;
    }

    /// <summary>A layout: a page of paper (sizes in page units) with its own main viewport and user text.</summary>
    public partial class RhinoPageView : RhinoView
    {
        readonly NameValueCollection userStrings = new NameValueCollection();

        internal RhinoPageView(RhinoDoc document, string pageName, double width, double height) : base(document, pageName, PageCamera(width, height))
        {
            PageWidth = width;
            PageHeight = height;
            MainViewport.ViewportType = ViewportType.PageViewMainViewport;
        }

        // Looks down at the paper, which lies on world XY from the origin.
        static ViewportInfo PageCamera(double width, double height)
        {
            var camera = new ViewportInfo();
            camera.SetCameraLocation(new Rhino.Geometry.Point3d(width / 2, height / 2, 100));
            camera.TargetPoint = new Rhino.Geometry.Point3d(width / 2, height / 2, 0);
            camera.SetFrustum(-width / 2, width / 2, -height / 2, height / 2, 0.1, 1000);
            return camera;
        }

        public string PageName { get => MainViewport.Name; set => MainViewport.Name = value; }
        /// <summary>The index of the page among the document's layouts.</summary>
        public int PageNumber => Array.IndexOf(Document.Views.GetPageViews(), this);
        public double PageWidth { get; set; }
        public double PageHeight { get; set; }
        public string PaperName { get; set; } = string.Empty;

        public string GetUserString(string key) => key is null ? null : userStrings[key];
    }
}
