using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace IOComponents.Tests
{
  public class TextFieldTests
  {
    // Picks a Text Field Expression preset, sets its inputs ("Name=value") and returns the field it writes.
    static string Field(Run.Host host, string preset, params string[] inputs)
    {
      var step = (IGH_Component)host.RunStep("Field Expression", "!menu=" + preset);
      foreach (var pair in inputs.Select(x => x.Split(new[] { '=' }, 2)))
      {
        var input = step.Params.Input.First(p => p.Name == pair[0] || p.NickName == pair[0]);
        input.GetType().GetMethod("SetPersistentData", new[] { typeof(object[]) }).Invoke(input, new object[] { new object[] { pair[1] } });
      }
      step.ExpireSolution(true);
      return TestHost.Items(step, "Field Expression").Single();
    }

    // The field evaluated against the host's document.
    static string Evaluate(Run.Host host, string preset, params string[] inputs)
    {
      var field = Field(host, preset, inputs);
      Assert.True(Rhino.Runtime.TextFields.TryFormat(field, host.RhinoDocument, out var value), field);
      return value;
    }

    [Fact]
    public void ObjectFieldsMeasureTheReferencedGeometryInTheAskedUnits()
    {
      var host = TestHost.Create();
      var objects = host.RhinoDocument.Objects;
      var rectangle = new PolylineCurve(new Polyline(new[] { new Point3d(0, 0, 0), new Point3d(20, 0, 0), new Point3d(20, 10, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0) }));
      var curve = objects.AddCurve(rectangle, null);
      Assert.Equal("200", Evaluate(host, "Surface Area", $"Object={curve}"));
      Assert.Equal("2", Evaluate(host, "Surface Area", $"Object={curve}", "Units=Centimeters"));
      Assert.Equal("60", Evaluate(host, "Curve Length", $"Object={curve}"));
      Assert.Equal("0.06", Evaluate(host, "Curve Length", $"Object={curve}", "Units=Meters"));
      Assert.Equal("1,3", Evaluate(host, "Point Coordinate", $"Object={objects.AddPoint(new Point3d(1, 2, 3), null)}", "Y=false"));

      // A planar brep with a hole: the hole's area is taken away.
      var hole = new PolylineCurve(new Polyline(new[] { new Point3d(1, 1, 0), new Point3d(3, 1, 0), new Point3d(3, 3, 0), new Point3d(1, 3, 0), new Point3d(1, 1, 0) }));
      var brep = objects.Add(Brep.CreatePlanarBreps(new Curve[] { rectangle, hole }, 0.001).Single(), null);
      Assert.Equal("196", Evaluate(host, "Surface Area", $"Object={brep}"));

      // A closed mesh has a volume; an open brep (the host's breps are planar faces) keeps its field.
      var cube = new Mesh();
      for (int i = 0; i < 8; i++) cube.Vertices.Add(i & 1, (i >> 1) & 1, (i >> 2) & 1);
      foreach (var f in new[] { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } })
        cube.Faces.AddFace(f[0], f[1], f[2], f[3]);
      cube.Transform(Transform.Scale(Point3d.Origin, 2));
      Assert.Equal("8", Evaluate(host, "Solid Volume", $"Object={objects.AddMesh(cube)}"));
      Assert.Equal("24", Evaluate(host, "Surface Area", $"Object={objects.AddMesh(cube)}"));
      var open = Field(host, "Solid Volume", $"Object={brep}", "Open=true");
      Assert.False(Rhino.Runtime.TextFields.TryFormat(open, host.RhinoDocument, out var kept));
      Assert.Equal(open, kept);
    }

    [Fact]
    public void LayoutFieldsReadTheActivePageAndStayWithoutOne()
    {
      var host = TestHost.Create();
      var views = host.RhinoDocument.Views;
      views.AddPageView("Cover");
      var plan = views.AddPageView("Plan", 420, 297);
      plan.PaperName = "A3";
      Assert.Equal("4", Evaluate(host, "Page Number", "Offset=2"));
      Assert.Equal("2", Evaluate(host, "Number of Pages"));
      Assert.Equal("420", Evaluate(host, "Width"));
      Assert.Equal("A3", Evaluate(host, "Size Name"));

      // Date modified: now for an unsaved document, else the file's write time.
      Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Evaluate(host, "Date Modified", "Format=yyyy/MM/dd"));
      var file = System.IO.Path.Combine(TestHost.TempFolder(), "plan.3dm");
      Assert.True(host.RhinoDocument.SaveAs(file, 0, false, true, false, true));
      System.IO.File.SetLastWriteTime(file, new DateTime(2001, 2, 3));
      Assert.Equal("2001/02/03", Evaluate(host, "Date Modified", "Format=yyyy/MM/dd"));

      // On a model view there is no page to read.
      views.ActiveView = views.GetStandardRhinoViews().First();
      Assert.False(Rhino.Runtime.TextFields.TryFormat("%<PageName()>% of %<NumPages()>%", host.RhinoDocument, out var text));
      Assert.Equal("%<PageName()>% of 2", text);
    }
  }
}
