/*
 * Drives the query components through a test host. Each test makes the host's document the active
 * one, fills it with objects, layers or table entries, and runs a component by name with input
 * tokens and menu items. It then reads the component's output items. Many tests keep the returned
 * step and change the document afterwards, checking that matching document events re-run the query
 * while edits that raise no event do not. The Console collection stops these tests from running in
 * parallel with others of that collection, as WithConsole swaps the process-wide standard input
 * and output.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using Point = Rhino.Geometry.Point;

namespace IOComponents.Tests
{
  [Collection("Console")]
  public class QueryTests
  {
    /// <summary>A host whose document is the active one, as the menus act on the active document.</summary>
    static Run.Host NewHost(out RhinoDoc doc)
    {
      var host = TestHost.Create();
      // ActiveDoc is static, so each test points it at its own host's document before running any
      // step.
      RhinoDoc.ActiveDoc = doc = host.RhinoDocument;
      return host;
    }

    /// <summary>
    /// Every point sits at the origin; only the attributes differ, so name, layer, mode and layout
    /// viewport are what the queries can tell them apart by.
    /// </summary>
    static Guid AddPoint(RhinoDoc doc, string name, int layer = 0, ObjectMode mode = ObjectMode.Normal, Guid viewport = default) =>
      doc.Objects.AddPoint(Point3d.Origin, new ObjectAttributes { Name = name, LayerIndex = layer, Mode = mode, ViewportId = viewport });

    /// <summary>Runs the action with standard input reading the text; gives what it printed.</summary>
    static string WithConsole(string input, Action action)
    {
      // Both streams are saved before the swap and restored in finally, so a failing action does
      // not leave later tests reading the string or writing into the capture.
      var (stdin, stdout) = (Console.In, Console.Out);
      var console = new StringWriter();
      // Each input line answers one prompt; a file dialog reads one line, and an empty line or the
      // end of input cancels it.
      Console.SetIn(new StringReader(input));
      Console.SetOut(console);
      try { action(); }
      finally { Console.SetIn(stdin); Console.SetOut(stdout); }
      return console.ToString();
    }

    static void ClickButton(IGH_DocumentObject obj)
    {
      // The cast assumes the component draws the expire button; a component with other attributes
      // throws here.
      var attributes = (ZuiComponent.ExpireButtonAttributes)obj.Attributes;
      // Layout must run first so ButtonBounds holds the button's place; the click then lands 2
      // units inside its top-left corner.
      attributes.PerformLayout();
      var e = new GH_CanvasMouseEvent(new PointF(attributes.ButtonBounds.X + 2, attributes.ButtonBounds.Y + 2), MouseButtons.Left);
      attributes.RespondToMouseDown(null, e);
      attributes.RespondToMouseUp(null, e);
    }

    [Fact]
    public void QueryModelObjectsSortsObjectsByType()
    {
      var host = NewHost(out var doc);
      AddPoint(doc, "p1");
      doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(1, 0, 0)), new ObjectAttributes { Name = "c1" });

      // Tokens starting with !menu= pick menu items; these two give the Points and Curves outputs
      // read below.
      var step = host.RunStep("M-Objects", "!menu=Points", "!menu=Curves");
      Assert.Equal(2, TestHost.Items(step, "Objects").Count);
      // An item reads as its kind, its geometry type, its quoted name and its layer.
      Assert.Equal(new[] { "Model Object: Point 'p1' on Default" }, TestHost.Items(step, "Points"));
      Assert.Equal(new[] { "Model Object: Curve 'c1' on Default" }, TestHost.Items(step, "Curves"));
    }

    [Fact]
    public void QueryModelObjectsFiltersByNameLayerAndGroupWithWildcards()
    {
      var host = NewHost(out var doc);
      var walls = doc.Layers.Add(new Layer { Name = "Walls", Color = Color.Red });
      // Inner is a child of Walls, so its full path is Walls::Inner: Wall* matches it through the
      // parent, while *::Inner matches only the child.
      var inner = doc.Layers.Add(new Layer { Name = "Inner", ParentLayerId = doc.Layers[walls].Id });
      AddPoint(doc, "a1", walls);
      AddPoint(doc, "a2", inner);
      var b1 = AddPoint(doc, "b1");
      doc.Groups.Add("G1", new[] { b1 });
      AddPoint(doc, "b2");

      // Each call runs a fresh query with the tokens and joins the names, each taken from between
      // the first pair of single quotes of an item.
      string Names(params string[] tokens) => string.Join(",", TestHost.Items(host.RunStep(new[] { "M-Objects" }.Concat(tokens).ToArray()), "Objects").Select(x => x.Split('\'')[1]));
      Assert.Equal("a1,a2", Names("Name=a?"));
      Assert.Equal("a1,a2", Names("Layer=Wall*"));
      Assert.Equal("a2", Names("Layer=*::Inner"));
      Assert.Equal("b1", Names("Group=G*"));
      // An empty Group pattern matches objects in no group, so b1 is the only point left out.
      Assert.Equal("a1,a2,b2", Names("Group="));
      Assert.Equal("", Names("Layer=None*"));
    }

    [Fact]
    public void QueryModelObjectsLeavesOutHiddenAndLockedObjectsWhenAsked()
    {
      var host = NewHost(out var doc);
      AddPoint(doc, "normal");
      var hidden = AddPoint(doc, "hidden", mode: ObjectMode.Hidden);
      AddPoint(doc, "locked", mode: ObjectMode.Locked);

      // Hidden and locked objects are listed by default; setting a flag to false drops that kind.
      Assert.Equal(3, TestHost.Items(host.RunStep("M-Objects"), "Objects").Count);
      Assert.Equal(2, TestHost.Items(host.RunStep("M-Objects", "Hidden=false"), "Objects").Count);
      var step = host.RunStep("M-Objects", "Hidden=false", "Locked=false");
      Assert.Single(TestHost.Items(step, "Objects"));

      // An uncommitted edit raises no event, so the list shows it only once an event expires the query:
      // a new locked object, which stays left out, does not; a new normal one does.
      doc.Objects.FindId(hidden).Attributes.Mode = ObjectMode.Normal;
      AddPoint(doc, "locked2", mode: ObjectMode.Locked);
      Assert.Single(TestHost.Items(step, "Objects"));
      // Adding normal2 re-runs the query, which now also finds the formerly hidden point: normal,
      // hidden and normal2 make three, while locked and locked2 stay out.
      AddPoint(doc, "normal2");
      Assert.Equal(3, TestHost.Items(step, "Objects").Count);
    }

    [Fact]
    public void QueryModelObjectsListsLayoutObjectsOnlyForTheirLayout()
    {
      var host = NewHost(out var doc);
      var page = doc.Views.AddPageView("Sheet");
      AddPoint(doc, "model");
      // Giving the point the page's main viewport id makes it an object of that layout rather than
      // of the model.
      AddPoint(doc, "paper", viewport: page.MainViewport.Id);

      // Running Layouts first gives the later Layout=@1.Layouts token a step output to name.
      host.RunStep("Layouts");
      Assert.Equal("model", TestHost.Items(host.RunStep("M-Objects"), "Objects").Single().Split('\'')[1]);
      Assert.Equal("paper", TestHost.Items(host.RunStep("M-Objects", "Layout=@1.Layouts"), "Objects").Single().Split('\'')[1]);
    }

    [Fact]
    public void QueryLayersFollowsMatchingLayerEventsOnly()
    {
      var host = NewHost(out var doc);
      // Name=A* matches no layer of a new document, so the list starts empty.
      var step = host.RunStep("Layers", "Name=A*");
      Assert.Empty(TestHost.Items(step, "Layers"));

      // A rename made on the table's own layer raises no event: it shows once a matching event expires the query.
      doc.Layers[0].Name = "Alpha";
      // Adding B raises a table event, but B does not match A*, so the query is not re-run and
      // Alpha does not show yet.
      doc.Layers.Add(new Layer { Name = "B", Color = Color.Black });
      Assert.Empty(TestHost.Items(step, "Layers"));
      // A1 matches, so its event re-runs the query, which also picks up the earlier rename to
      // Alpha.
      var a = doc.Layers.Add(new Layer { Name = "A1", Color = Color.Black });
      Assert.Equal(new[] { "Model Layer: Alpha", "Model Layer: A1" }, TestHost.Items(step, "Layers"));
      // A change that keeps the name shows too, as the list holds the layers' values.
      var red = doc.Layers[a].Duplicate();
      red.Color = Color.Red;
      doc.Layers.Modify(red, a, true);
      // The last output item is A1's model layer, and its DisplayColor shows the new colour was
      // read.
      Assert.Equal(Color.Red, ((Grasshopper.Rhinoceros.Model.ModelLayer)((IGH_Component)step).Params.Output[0].VolatileData.AllData(true).Last()).DisplayColor);
      // Deleting A1 re-runs the query, which leaves only the renamed default layer.
      doc.Layers.Delete(a, true);
      Assert.Equal(new[] { "Model Layer: Alpha" }, TestHost.Items(step, "Layers"));
    }

    /// <summary>A component that adds a layer to the document while it solves.</summary>
    class LayerMaker : GH_Component
    {
      public LayerMaker() : base("Layer Maker", "Maker", "Adds a layer while it solves", "Test", "Test") { }
      /// <summary>
      /// A fixed Guid gives the component its identity; it needs no inputs or outputs, as its only
      /// effect is the layer it adds.
      /// </summary>
      public override Guid ComponentGuid => new Guid("{6F1C3A52-8E0B-4D2A-9B7E-1C4D5E6F7A80}");
      protected override void RegisterInputParams(GH_InputParamManager pManager) { }
      protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
      /// <summary>
      /// OnPingDocument gives the component's own document, whose RhinoDocument gets the layer;
      /// each solve adds another layer named Made.
      /// </summary>
      protected override void SolveInstance(IGH_DataAccess DA) => OnPingDocument().RhinoDocument.Layers.Add(new Layer { Name = "Made", Color = Color.Black });
    }

    [Fact]
    public void ALayerAddedDuringALaterSolutionReRunsTheQueryInThatSolution()
    {
      var host = NewHost(out _);
      var step = host.RunStep("Layers");
      // The layer is added while a later solution runs, and the Layers query must re-run within
      // that same solution, so its output already holds Made when it is read.
      host.RunStep(new LayerMaker());
      Assert.Equal(new[] { "Model Layer: Default", "Model Layer: Made" }, TestHost.Items(step, "Layers"));
    }

    [Fact]
    public void SynchroniseOffLeavesTheQueryToItsButton()
    {
      var host = NewHost(out var doc);
      // With Synchronise turned off through its menu item, document events no longer expire the
      // query.
      var step = host.RunStep("Layers", "!menu=Synchronise");
      doc.Layers.Add(new Layer { Name = "New", Color = Color.Black });
      Assert.Equal(new[] { "Model Layer: Default" }, TestHost.Items(step, "Layers"));

      // The expire button re-runs the query by hand, which picks up the layer added before.
      ClickButton(step);
      Assert.Equal(new[] { "Model Layer: Default", "Model Layer: New" }, TestHost.Items(step, "Layers"));
    }

    [Fact]
    public void QueryBlockDefinitionsListsAndFollowsTheTable()
    {
      var host = NewHost(out var doc);
      // The definition holds one point at the origin with null attributes; only its name matters
      // to the C* filter.
      doc.InstanceDefinitions.Add("Chair", "", null, null, Point3d.Origin, new GeometryBase[] { new Point(Point3d.Origin) }, new ObjectAttributes[] { null });
      var step = host.RunStep("Block Definitions", "Name=C*");
      Assert.Single(TestHost.Items(step, "Block Definitions"));
      // Couch also matches C*, and its table event grows the list to two.
      doc.InstanceDefinitions.Add("Couch", "", null, null, Point3d.Origin, new GeometryBase[] { new Point(Point3d.Origin) }, new ObjectAttributes[] { null });
      Assert.Equal(2, TestHost.Items(step, "Block Definitions").Count);
    }

    [Fact]
    public void QueryNamedViewsListsTheSavedViews()
    {
      var host = NewHost(out var doc);
      doc.NamedViews.Add("Plan", doc.Views.First().MainViewport.Id);
      doc.NamedViews.Add("Elevation", doc.Views.Last().MainViewport.Id);
      // Plan and Elevation are saved from the first and last views; only Plan matches P*.
      Assert.Single(TestHost.Items(host.RunStep("Named Views", "Name=P*"), "Views"));
    }

    [Fact]
    public void QueryModelLocationFollowsTheDocumentsLocation()
    {
      var host = NewHost(out var doc);
      var step = host.RunStep("Model Location");
      // A new document's location is all zero; the item gives latitude and longitude in degrees
      // and elevation in metres.
      Assert.Equal(new[] { "Model Earth Location: 0°, 0°, 0 m" }, TestHost.Items(step, "Location"));
      // Setting EarthAnchorPoint raises DocumentPropertiesChanged, which is the event that re-runs
      // the query.
      doc.EarthAnchorPoint = new EarthAnchorPoint { Latitude = 45.5, Longitude = 7.25, Elevation = 300 };
      Assert.Equal(new[] { "Model Earth Location: 45.5°, 7.25°, 300 m" }, TestHost.Items(step, "Location"));
    }

    [Fact]
    public void QueryInstalledFontsFiltersTheSystemFonts()
    {
      var host = NewHost(out _);
      // The test relies on the machine having at least one font found with these settings.
      var all = TestHost.Items(host.RunStep("Fonts", "Font Weight=0", "Font Style=0", "Font Stretch=0"), "Font");
      Assert.NotEmpty(all);
      // The first word of the first font name plus * gives a family pattern; the weight 7 query
      // must give only names ending in Bold.
      var family = all[0].Split(' ')[0] + "*";
      var bold = TestHost.Items(host.RunStep("Fonts", "Font Family=" + family, "Font Weight=7"), "Font");
      Assert.NotEmpty(bold);
      Assert.All(bold, x => Assert.EndsWith(" Bold", x));
      // No installed font is expected to be single-stroke.
      Assert.Empty(TestHost.Items(host.RunStep("Fonts", "Single Stroke=true"), "Font"));
    }

    [Fact]
    public void QueryAnnotationStylesFollowsTheStyleTable()
    {
      var host = NewHost(out var doc);
      var step = host.RunStep("Styles");
      // A new document holds only the Default style; adding one through DimStyles is expected to
      // raise the style table event that re-runs the query.
      Assert.Equal(new[] { "Model Annotation Style: Default" }, TestHost.Items(step, "Annotation Styles"));
      doc.DimStyles.Add(new DimensionStyle { Name = "Architectural" });
      Assert.Equal(2, TestHost.Items(step, "Annotation Styles").Count);
    }

    [Fact]
    public void QueryViewportsAndLayoutsListTheirViews()
    {
      var host = NewHost(out var doc);
      // The last word of each item is the view name, and the four standard viewports come in this
      // order.
      Assert.Equal(new[] { "Top", "Front", "Right", "Perspective" }, TestHost.Items(host.RunStep("Viewports"), "Viewports").Select(x => x.Split(' ').Last()));
      var layouts = host.RunStep("Layouts");
      // A new document has no layouts; adding a page view re-runs the Layouts query.
      Assert.Empty(TestHost.Items(layouts, "Layouts"));
      doc.Views.AddPageView("Sheet");
      Assert.Single(TestHost.Items(layouts, "Layouts"));
    }
  
    [Fact]
    public void QueryLinetypesPutsContinuousFirstAddsTheDefaultsAndImportsAFile()
    {
      var host = NewHost(out var doc);
      // Dots is deleted first so that Add Default Linetypes has a default to restore; it comes
      // back last, while Continuous stays first.
      doc.Linetypes.Delete(doc.Linetypes.Find("Dots"), true);
      var step = host.RunStep("Linetypes", "!menu=Add Default Linetypes");
      var names = TestHost.Items(step, "Linetypes");
      Assert.Equal("Model Linetype: Continuous", names[0]);
      Assert.Equal("Model Linetype: Dots", names.Last());

      var file = Path.Combine(TestHost.TempFolder(), "my.lin");
      // The file holds one linetype, Zigzag, with the description mine.
      File.WriteAllText(file, "*Zigzag, mine\nA, 3, -1, 0, -1\n");
      // The two lines answer the two Import Linetypes dialogs: the first imports the file, and the
      // second names a missing file, which is reported as not found.
      var printed = WithConsole(file + "\n" + file + ".missing\n", () =>
      {
        // Manage Document Linetypes calls RhinoApp.RunScript, which prints the command, so the
        // command shows in the captured output.
        step = host.RunStep("Linetypes", "Name=Z*", "!menu=Import Linetypes", "!menu=Import Linetypes", "!menu=Manage Document Linetypes");
      });
      Assert.Equal(new[] { "Model Linetype: Zigzag" }, TestHost.Items(step, "Linetypes"));
      Assert.Contains("File not found: " + file + ".missing", printed);
      Assert.Contains("RunScript: !_-DocumentPropertiesPage _Linetypes", printed);
    }

    [Fact]
    public void QueryHatchPatternsAddsTheDefaultsAndImportsAFile()
    {
      var host = NewHost(out var doc);
      // Grid is deleted so that Add Default Patterns restores it; it is listed after Grid60, which
      // matched Grid* throughout.
      doc.HatchPatterns.Delete(doc.HatchPatterns.FindName("Grid").Index, true);
      var step = host.RunStep("Hatches", "Name=Grid*", "!menu=Add Default Patterns");
      Assert.Equal(new[] { "Model Hatch Pattern: Grid60", "Model Hatch Pattern: Grid" }, TestHost.Items(step, "Hatch Patterns"));

      var file = Path.Combine(TestHost.TempFolder(), "my.pat");
      File.WriteAllText(file, "*Bricks, courses\n0, 0, 0, 0, 1\n90, 0, 0, 1, 1, 1, -1\n");
      // One input line answers the import dialog; the file holds one pattern, Bricks, the only
      // name matching B*.
      WithConsole(file + "\n", () => step = host.RunStep("Hatches", "Name=B*", "!menu=Import Patterns"));
      Assert.Equal(new[] { "Model Hatch Pattern: Bricks" }, TestHost.Items(step, "Hatch Patterns"));
    }
  }
}
