/*
 * Runs the plug-in's view, viewport, point cloud, user text and text field components through a
 * TestHost. Each test checks outputs, runtime messages, and the canvas or Rhino document the
 * components touch. Steps refer to earlier results as "@n.Output", where n counts the steps on the
 * same host from 1. View casts a step's first output to its single ModelView, so the camera can be
 * checked as a ViewportInfo.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Display;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using RhinoWindows.Forms.Controls;
using Xunit;

namespace IOComponents.Tests
{
  public class ViewportsTests
  {
    /// <summary>
    /// Single throws unless exactly one non-null item is present, so a step with no view fails
    /// here.
    /// </summary>
    static ModelView View(IGH_DocumentObject step) => (ModelView)((IGH_Component)step).Params.Output[0].VolatileData.AllData(true).Single();

    [Fact]
    public void ModelViewBuildsACameraAndSplitsIt()
    {
      var host = TestHost.Create();
      // The Location plane's origin is the camera position. Target=10 is the distance that the
      // parallel extents below are scaled to.
      var built = host.RunStep("View", "Perspective=true", "Location=Plane {0,0,10} {1,0,0} {0,1,0}", "Target=10");
      Assert.Equal(new[] { "Plane {0,0,10} {1,0,0} {0,1,0}" }, TestHost.Items(built, "Location"));
      Assert.Equal(new[] { "10" }, TestHost.Items(built, "Target"));
      // The perspective X extents span 36 units, from -18 to 18.
      Assert.Equal(new[] { "[-18,18]" }, TestHost.Items(built, "X Extents"));

      // Parallel keeps what shows at the target: 36 wide at 50 becomes 7.2 wide at 10.
      var parallel = host.RunStep("View", "V=@1.View", "Perspective=false");
      Assert.Equal(new[] { "False" }, TestHost.Items(parallel, "Perspective"));
      // 36 × 10 / 50 = 7.2, split evenly as -3.6 to 3.6.
      Assert.Equal(new[] { "[-3.6,3.6]" }, TestHost.Items(parallel, "X Extents"));
    }

    [Fact]
    public void ModelViewportTakesNameViewAndModeAndRejectsABadName()
    {
      var host = TestHost.Create();
      var viewport = host.RunStep("Model Viewport", "Name=Plan", "V=Top", "Display Mode=Shaded");
      Assert.Equal(new[] { "Plan" }, TestHost.Items(viewport, "Name"));
      Assert.Equal(new[] { "Model Display Mode: Shaded" }, TestHost.Items(viewport, "Display Mode"));
      // V=Top gives the Top camera, parallel and at {0,0,100}.
      Assert.StartsWith("Plan (Parallel camera {0,0,100}", TestHost.Items(viewport, "View").Single());

      // A leading space makes the viewport name invalid.
      var bad = host.RunStep("Model Viewport", "Name= Plan");
      Assert.Contains("' Plan' is not a valid viewport name.", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ViewportDisplayPutsAViewportPanelOnTheCanvas()
    {
      var host = TestHost.Create();
      // Counting first lets the test tell whether a panel was added.
      var before = Instances.ActiveCanvas.Controls.Count;
      host.RunStep("Viewport Display", "Left=10", "Top=20", "Width=300", "Height=200");
      // The newest Panel holds a ViewportControl, placed at Left and Top with the given Width and
      // Height.
      var panel = Instances.ActiveCanvas.Controls.OfType<Panel>().Last();
      Assert.Equal(before + 1, Instances.ActiveCanvas.Controls.Count);
      Assert.Equal(new System.Drawing.Rectangle(10, 20, 300, 200), panel.Bounds);
      Assert.IsType<ViewportControl>(panel.Controls[0]);

      // Without Height the step only warns, and the control count stays at one more than before.
      var missing = host.RunStep("Viewport Display", "Width=300");
      Assert.Contains("Input parameter H failed to collect data", TestHost.Messages(missing, GH_RuntimeMessageLevel.Warning));
      Assert.Equal(before + 1, Instances.ActiveCanvas.Controls.Count);
    }

    [Fact]
    public void ZoomExtentsFitsTheGeometryKeepingTheDirection()
    {
      var host = TestHost.Create();
      var perspective = host.RhinoDocument.Views.ActiveView.MainViewport;
      // E lists two opposite corners of the box to fit.
      var zoom = host.RunStep("Zoom Ext", "V=Perspective", "E={-5,-5,0}", "E={5,5,3}", "B=1.1");
      var camera = View(zoom).ToViewportInfo();
      Assert.True((camera.CameraDirection - perspective.CameraDirection).IsTiny(1e-9));
      Assert.NotEqual(perspective.CameraLocation, camera.CameraLocation);
      // The world-to-clip transform maps what the camera sees into the cube from -1 to 1 on every
      // axis, so each corner landing inside it is in view.
      var clip = camera.GetXform(CoordinateSystem.World, CoordinateSystem.Clip);
      foreach (var p in new[] { new Point3d(-5, -5, 0), new Point3d(5, 5, 3) })
      {
        var q = clip * p;
        Assert.True(Math.Abs(q.X) <= 1 && Math.Abs(q.Y) <= 1 && Math.Abs(q.Z) <= 1, q.ToString());
      }

      // Without the Extents input the view passes unchanged.
      var none = host.RunStep("Zoom Ext", "V=Top", "!menu=Extents");
      Assert.Empty(TestHost.Messages(none, GH_RuntimeMessageLevel.Error));
      Assert.Equal(new Point3d(0, 0, 100), View(none).ToViewportInfo().CameraLocation);
    }

    [Fact]
    public void PointCloudAttributesFitListsToThePoints()
    {
      var host = TestHost.Create();
      // Three locations and two colours: the last colour repeats for the third point, and the
      // single Hidden value fills all three.
      var cloud = host.RunStep("Point Cloud", "L={0,0,0}", "L={1,0,0}", "L={2,1,0}", "C=255,0,0", "C=0,255,0", "H=true");
      Assert.Equal(new[] { "255,0,0", "0,255,0", "0,255,0" }, TestHost.Items(cloud, "Colours"));
      Assert.Equal(new[] { "True", "True", "True" }, TestHost.Items(cloud, "Hidden"));
      Assert.Contains("Number of colours and point locations do not match", TestHost.Messages(cloud, GH_RuntimeMessageLevel.Warning));
      // No normals were given and none are output.
      Assert.Empty(TestHost.Items(cloud, "Normals"));

      // Colours alone make an empty cloud.
      Assert.Equal(new[] { "PointCloud (0 points)" }, TestHost.Items(host.RunStep("Point Cloud", "C=255,0,0"), "Cloud"));
    }

    [Fact]
    public void ClosestPointGivesIndexAndDistanceAndNothingForAnEmptyCloud()
    {
      var host = TestHost.Create();
      host.RunStep("Point Cloud", "L={0,0,0}", "L={1,0,0}", "L={2,1,0}");
      // {2,1,0} is nearest to {1.9,1.2,0}, at index 2 counted from 0. Its distance is √(0.1² +
      // 0.2²) = √0.05 ≈ 0.2236, against 1.5 for {1,0,0}.
      var cp = host.RunStep("Point Cloud CP", "P={1.9,1.2,0}", "Pc=@1.Cloud");
      Assert.Equal(new[] { "{2,1,0}" }, TestHost.Items(cp, "Closest Point"));
      Assert.Equal(new[] { "2" }, TestHost.Items(cp, "Index"));
      Assert.Equal(Math.Sqrt(0.05), double.Parse(TestHost.Items(cp, "Distance").Single()), 12);

      // Step 3 is a cloud made from a colour only, so it has no points.
      host.RunStep("Point Cloud", "C=255,0,0");
      Assert.Empty(TestHost.Items(host.RunStep("Point Cloud CP", "P={0,0,0}", "Pc=@3.Cloud"), "Index"));
    }

    [Fact]
    public void ReduceKeepsTheAskedCountOfTheCloudsPoints()
    {
      var host = TestHost.Create();
      host.RunStep("Point Cloud", "L={0,0,0}", "L={1,0,0}", "L={2,0,0}", "L={3,0,0}", "L={4,0,0}", "E=7");
      host.RunStep("Reduce", "Pc=@1.Cloud", "S=3");
      // Step 3 splits step 2's reduced cloud back into its lists.
      var split = host.RunStep("Point Cloud", "Pc=@2.Cloud");
      var kept = TestHost.Items(split, "Locations");
      Assert.Equal(3, kept.Count);
      // The three kept points are distinct originals, and each carries its extra value 7.
      Assert.Equal(3, kept.Distinct().Count());
      Assert.All(kept, p => Assert.Contains(p, new[] { "{0,0,0}", "{1,0,0}", "{2,0,0}", "{3,0,0}", "{4,0,0}" }));
      Assert.Equal(new[] { "7", "7", "7" }, TestHost.Items(split, "Extra"));

      // S=0 gives no cloud at all.
      Assert.Empty(TestHost.Items(host.RunStep("Reduce", "Pc=@1.Cloud", "S=0"), "Cloud"));
    }

    [Fact]
    public void UserTextModesOnExistingKeys()
    {
      var host = TestHost.Create();
      host.RunStep("Model Viewport", "Name=Plan");
      // Keys and values of different counts: the last value repeats.
      var merged = host.RunStep("U-Text", "C=@1.Viewport", "K=a", "K=b", "V=1");
      Assert.Equal(new[] { "1", "1" }, TestHost.Items(merged, "Values"));

      // Each run edits step 2's content (a=1, b=1) in the given mode. A further U-Text step then
      // reads @{Count}, which is the edit step just added.
      string[] Run(string mode, params string[] pairs)
      {
        host.RunStep(new[] { "U-Text", "C=@2.Content" }.Concat(pairs).Concat(new[] { "!menu=" + mode }).ToArray());
        return TestHost.Items(host.RunStep("U-Text", $"C=@{host.Steps.Count}.Content"), "Values").ToArray();
      }
      // Ensure adds the missing c but leaves a at 1.
      Assert.Equal(new[] { "1", "1", "x" }, Run("Ensure", "K=a", "K=c", "V=x"));
      // Update changes a to x and ignores c, which is absent.
      Assert.Equal(new[] { "x", "1" }, Run("Update", "K=a", "K=c", "V=x"));
      // Merge updates a and adds c.
      Assert.Equal(new[] { "x", "1", "x" }, Run("Merge", "K=a", "K=c", "V=x"));
      // Replace leaves only the given key.
      Assert.Equal(new[] { "x" }, Run("Replace", "K=c", "V=x"));
      // Remove drops a, whose stored 1 matches its value, and keeps b, whose 1 differs from the 2
      // given with it.
      Assert.Equal(new[] { "1" }, Run("Remove", "K=a", "K=b", "V=1", "V=2"));
    }

    [Fact]
    public void TextFieldExpressionWritesFormulasTheDocumentEvaluates()
    {
      var host = TestHost.Create();
      // The host's document is made active before the point the expression refers to is added to
      // it.
      Rhino.RhinoDoc.ActiveDoc = host.RhinoDocument;
      var attributes = new ObjectAttributes();
      attributes.SetUserString("Rev", "B");
      var id = host.RhinoDocument.Objects.AddPoint(new Point3d(1, 2, 3), attributes);
      var field = TestHost.Items(host.RunStep("Field Expression", $"Object={id}", "Key=Rev"), "Field Expression").Single();
      // The output is the formula text, holding the object id and the key, not its evaluated
      // value.
      Assert.Equal($"%<UserText(\"{id}\",\"Rev\")>%", field);

      var page = host.RunStep("Field Expression", "!menu=Page Number");
      // The Page Number menu item leaves Offset as the only input and gives a fixed formula.
      Assert.Equal(new[] { "Offset" }, ((IGH_Component)page).Params.Input.Select(x => x.Name));
      Assert.Equal(new[] { "%<PageNumber()>%" }, TestHost.Items(page, "Field Expression"));

      var unreferenced = host.RunStep("Field Expression", "!menu=Name");
      ((Grasshopper.Rhinoceros.Model.Params.Param_ModelObject)((IGH_Component)unreferenced).Params.Input[0]).SetPersistentData(new object[] { "{1,2,3}" });
      // A plain point value is not a referenced document object, so solving the step gives an
      // error.
      unreferenced.ExpireSolution(true);
      Assert.Contains("'Model Object' is not a referenced instance.", TestHost.Messages(unreferenced, GH_RuntimeMessageLevel.Error));
    }
  }
}
