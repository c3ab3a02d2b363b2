/*
 * Drives components through a test host one step at a time and checks what they put on their
 * outputs, in runtime messages and in the Rhino document. Each RunStep names a component, or
 * passes an instance, followed by input assignments written as name=value. A value such as @2.O
 * wires in output O of an earlier step, counted from 1 in the order the steps ran, so inserting a
 * step renumbers every later reference. Arguments starting with ! stand for interface actions such
 * as a menu item, the button, preview or bake. Content items are compared by their text, which
 * carries the kind, the name and, for cached items, the layer.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using IOComponents.Rhinoceros.Content;
using Rhino.DocObjects;
using Xunit;

namespace IOComponents.Tests
{
  public class ContentTests
  {
    /// <summary>
    /// Object names are sorted so the assertions don't depend on the order in which the document
    /// keeps its objects.
    /// </summary>
    static string[] Objects(Run.Host host) => host.RhinoDocument.Objects.Select(x => x.Attributes.Name).OrderBy(x => x).ToArray();
    /// <summary>
    /// Gives the full paths of the layers that are not deleted, in document order; a removed layer
    /// can stay in the table marked as deleted, so it is filtered out here.
    /// </summary>
    static string[] Layers(Run.Host host) => host.RhinoDocument.Layers.Where(x => !x.IsDeleted).Select(x => x.FullPath).ToArray();

    [Fact]
    public void PushPullAndPurgeRestoreTheDocument()
    {
      var host = TestHost.Create();
      host.RunStep("Layer", "N=Site");
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=a", "L=Site");
      host.RunStep("Object", "G=Circle {0,0,0} {0,0,1} 5", "N=b");
      // Steps so far are 1 the Site layer, 2 object a and 3 object b. Pushing both into the cache
      // named Walls returns them with their layers, and both stay in the document.
      var push = host.RunStep("Cache", "N=Walls", "C=@2.O", "C=@3.O", "A=Push");
      Assert.Equal(new[] { "Model Object: Curve 'a' on Site", "Model Object: Curve 'b' on Default" }, TestHost.Items(push, "Result"));
      Assert.Equal(new[] { "a", "b" }, Objects(host));
      Assert.Contains("Site", Layers(host));

      // Pushing again under the same name with only a replaces the cached content, and b leaves
      // the document, as the next assertion shows.
      host.RunStep("Cache", "N=Walls", "C=@2.O", "A=Push");
      Assert.Equal(new[] { "a" }, Objects(host));
      Assert.Equal(new[] { "Model Object: Curve 'a' on Site" }, TestHost.Items(host.RunStep("Cache", "N=Walls", "A=Pull"), "Result"));

      // Purge removes the cached objects and the Site layer they brought in, leaving only Default
      // and an empty pull.
      host.RunStep("Cache", "N=Walls", "A=Purge");
      Assert.Empty(Objects(host));
      Assert.Equal(new[] { "Default" }, Layers(host));
      Assert.Empty(TestHost.Items(host.RunStep("Cache", "N=Walls", "A=Pull"), "Result"));

      // A leading space makes the name invalid, and the error quotes the name exactly as it was
      // given.
      var wrong = host.RunStep("Cache", "N= Walls", "C=@2.O", "A=Push");
      Assert.Contains("' Walls' is not a valid cache name.", TestHost.Messages(wrong, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void CacheRunsItsDefaultActionFromTheButtonAndBakesOut()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=a");
      // Step 2 picks Push from the menu and then presses the button, so the button runs whichever
      // action was chosen.
      var cache = host.RunStep("Cache", "N=W", "C=@1.O", "!menu=Push", "!button");
      Assert.Equal(new[] { "Model Object: Curve 'a' on Default" }, TestHost.Items(cache, "Result"));
      var stdin = Console.In;
      // Bake… reads its answer from standard input. Cancel aborts it, so the pull that follows
      // still finds a. The finally restores the original reader even if the step throws.
      try { Console.SetIn(new StringReader("Cancel\n")); host.RunStep("Cache", "N=W", "!menu=Bake…"); }
      finally { Console.SetIn(stdin); }
      Assert.Equal(new[] { "Model Object: Curve 'a' on Default" }, TestHost.Items(host.RunStep("Cache", "N=W", "A=Pull"), "Result"));
      // Step 5 chooses Bake on a Model Action, and step 6 feeds that Action to the cache. The
      // cache is emptied while a stays in the document.
      host.RunStep("Model Action", "!menu=Bake");
      host.RunStep("Cache", "N=W", "A=@5.Action");
      Assert.Empty(TestHost.Items(host.RunStep("Cache", "N=W", "A=Pull"), "Result"));
      Assert.Equal(new[] { "a" }, Objects(host));
    }

    [Fact]
    public void ContentIsFrozenDuplicatedRenamedAndIdentified()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=a");
      // Step 2 passes a component instance instead of a name; the frozen item's text has no layer
      // part.
      var frozen = host.RunStep(new Component_FreezeContent(), "C=@1.O");
      Assert.Equal(new[] { "Model Object: Curve 'a'" }, TestHost.Items(frozen, "Frozen"));

      // Steps 3 and 4 duplicate a under a new name. A leading space in the name is refused, just
      // as it is for cache names.
      Assert.Equal(new[] { "Model Object: Curve 'b'" }, TestHost.Items(host.RunStep("C-Duplicate", "C=@1.O", "N=b"), "Content"));
      Assert.Contains("' b' is not a valid Model Object name", TestHost.Messages(host.RunStep("C-Duplicate", "C=@1.O", "N= b"), GH_RuntimeMessageLevel.Error));

      host.RunStep("Layer", "N=B");
      // Step 6 gives layer B from step 5 the parent A, so its full path becomes A::B, and stores
      // the two tags in order.
      var moved = host.RunStep("Information", "C=@5.L", "P=A", "T=x", "T=y");
      Assert.Equal(new[] { "Model Layer: A::B" }, TestHost.Items(moved, "Content"));
      Assert.Equal(new[] { "A" }, TestHost.Items(moved, "Parent"));
      Assert.Equal(new[] { "x", "y" }, TestHost.Items(moved, "Tags"));
      // At step 7, a has no parent and reports an empty string. At step 8, a parent path that
      // starts with the separator is refused.
      Assert.Equal(new[] { "" }, TestHost.Items(host.RunStep("Information", "C=@1.O"), "Parent"));
      Assert.Contains("'::x' is not a valid parent path.", TestHost.Messages(host.RunStep("Information", "C=@1.O", "P=::x"), GH_RuntimeMessageLevel.Error));

      host.RunStep("Cache", "N=W", "C=@1.O", "A=Push");
      // Step 10 takes the R output of the push at step 9 and gives it the path Walls::c. Its Id
      // must match the single object left in the document, and Single also checks that there is
      // only one.
      var identity = host.RunStep("Identity", "C=@9.R", "P=Walls::c");
      Assert.Equal(new[] { "Walls::c" }, TestHost.Items(identity, "Path"));
      Assert.Equal(new[] { host.RhinoDocument.Objects.Single().Id.ToString() }, TestHost.Items(identity, "Id"));
    }

    [Fact]
    public void UnitsConvertBothWaysAndInitCodeSetsSourceThenTarget()
    {
      var host = TestHost.Create();
      // Step 1 reports 0.002 meters, which is twice the 0.001 m in one millimeter.
      var units = host.RunStep("U-System", "Us=Millimeters", "N=Milli", "F=2");
      Assert.Equal(new[] { "0.002" }, TestHost.Items(units, "Meters"));
      var furlong = host.RunStep("U-System", "Us=furlong");
      // An unknown unit name fails while the input parameter converts its data, so the error is
      // read from input 0 rather than from the component.
      Assert.Contains("Data conversion failed from Text to ModelUnitSystem", TestHost.Messages(((IGH_Component)furlong).Params.Input[0], GH_RuntimeMessageLevel.Error));

      host.RunStep("Object", "G=Line {0,0,0} {1000,0,0}");
      // The init code sets the source and then the target. So 2500 mm gives 2.5 m, and the line
      // from step 3, which ends at X 1000 mm, ends at 1 m.
      Assert.Equal(new[] { "2.5", "Line {0,0,0} {1,0,0}" }, TestHost.Items(host.RunStep("C-Units", "!init=Millimeters:Meters", "D=2500", "D=@3.G"), "Data"));
      // Explicit S and T reverse the direction, and 2.5 m gives 2500 mm.
      Assert.Equal(new[] { "2500" }, TestHost.Items(host.RunStep("C-Units", "S=Meters", "T=Millimeters", "D=2.5"), "Data"));
      // Text can't be converted, and this is reported as a warning, not an error.
      var text = host.RunStep("C-Units", "D=abc");
      Assert.Contains("Unit conversion for Text is not supported", TestHost.Messages(text, GH_RuntimeMessageLevel.Warning));
    }

    [Fact]
    public void DataSignalHoldsStreamsUntilSignalled()
    {
      var host = TestHost.Create();
      // The first solution holds the stream back, so Stream 0 is empty even though 5 is assigned.
      var signal = host.RunStep(new Component_DataSignal(), "Stream 0=5");
      Assert.Empty(TestHost.Items(signal, "Stream 0"));
      ((IGH_Component)signal).ExpireSolution(true);
      Assert.Equal(new[] { "1" }, TestHost.Items(signal, "Solution"));
      // A true toggle is added to the document and wired to input 0, the signal. Once that input
      // expires, the held 5 comes out on Stream 0.
      var toggle = new GH_BooleanToggle { Value = true };
      host.Document.AddObject(toggle, false);
      var input = ((IGH_Component)signal).Params.Input[0];
      input.AddSource(toggle);
      input.ExpireSolution(true);
      Assert.Equal(new[] { "5" }, TestHost.Items(signal, "Stream 0"));
    }

    [Fact]
    public void FiltersCombineWithAndOrNotUnionAndIntersection()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=wall-a");
      host.RunStep("Object", "G=Line {0,0,0} {20,0,0}", "N=wall-b");
      host.RunStep("Object", "G=Line {0,0,0} {30,0,0}", "N=door");
      // Runs a Filter over steps 1 to 3 with the given filter output and keeps the text between
      // the first pair of quotes, so Model Object: Curve 'door' gives door. Each call adds a step,
      // which is why the step numbers at the ends of the lines skip by two.
      string[] Pass(int filter, string output) => TestHost.Items(host.RunStep("Filter", "C=@1.O", "C=@2.O", "C=@3.O", $"F=@{filter}.{output}"), "Content").Select(x => x.Split('\'')[1]).ToArray();

      host.RunStep("Contains", "K=Path", "T=wall");                                  // 4
      // The lines end at X 10, 20 and 30. So Greater 15 keeps wall-b and door, and Less 25 keeps
      // wall-a and wall-b.
      host.RunStep("Greater", "K=Geometry.Boundingbox.Max.X", "V=15");              // 5
      host.RunStep("Less", "K=Geometry.Boundingbox.Max.X", "V=25");                 // 6
      // Requiring both a name containing wall and an end greater than 15 leaves only wall-b.
      host.RunStep("And", "A=@4.F", "B=@5.>");                                       // 7
      Assert.Equal(new[] { "wall-a", "wall-b" }, Pass(4, "F"));
      Assert.Equal(new[] { "wall-b" }, Pass(7, "F"));
      host.RunStep("Or", "A=@4.F", "B=@5.>");                                        // 10
      Assert.Equal(new[] { "wall-a", "wall-b", "door" }, Pass(10, "F"));
      // Not inverts the And from step 7 on its N output, which gives wall-a and door.
      host.RunStep("Not", "F=@7.F");                                                 // 12
      Assert.Equal(new[] { "wall-a", "door" }, Pass(12, "N"));
      // Only wall-b ends between 15 and 25.
      host.RunStep("Intersection", "F=@5.>", "F=@6.<");                              // 14
      Assert.Equal(new[] { "wall-b" }, Pass(14, "F"));
      // The union of containing wall and ending below 25 is wall-a and wall-b.
      host.RunStep("Union", "F=@4.F", "F=@6.<");                                     // 16
      Assert.Equal(new[] { "wall-a", "wall-b" }, Pass(16, "F"));
      host.RunStep("Equals", "K=Geometry.Boundingbox.Max.X", "V=30");               // 18
      Assert.Equal(new[] { "door" }, Pass(18, "="));

      // No object defines the key Colour, so the filter warns and names both the key and the item.
      host.RunStep("Equals", "K=Colour", "V=1");                                     // 20
      var missing = host.RunStep("Filter", "C=@1.O", "F=@20.=");
      Assert.Contains("'Colour' is not defined on 'Model Object: Curve 'wall-a''", TestHost.Messages(missing, GH_RuntimeMessageLevel.Warning));
    }

    [Fact]
    public void TextFiltersMatchByModeCaseAndCulture()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=wall-a");
      host.RunStep("Object", "G=Line {0,0,0} {20,0,0}", "N=Wall-B");
      host.RunStep("Object", "G=Line {0,0,0} {30,0,0}", "N=door");
      string[] Pass(params string[] filter)
      {
        host.RunStep(filter);
        // The step just run is the last one in Steps, so its number equals the count.
        var step = host.Steps.Count;
        return TestHost.Items(host.RunStep("Filter", "C=@1.O", "C=@2.O", "C=@3.O", $"F=@{step}.F"), "Content").Select(x => x.Split('\'')[1]).ToArray();
      }

      // Ending with a matches only wall-a, and starting with d matches only door.
      Assert.Equal(new[] { "wall-a" }, Pass("Contains", "K=Path", "T=a", "!menu=Ends With"));
      Assert.Equal(new[] { "door" }, Pass("Contains", "K=Path", "T=d", "!menu=Starts With"));
      Assert.Equal(new[] { "wall-a" }, Pass("Match", "K=Path", "P=wall-?"));
      // C=false turns off case matching, so Wall-B also matches the wildcard.
      Assert.Equal(new[] { "wall-a", "Wall-B" }, Pass("Match", "K=Path", "P=wall-?", "C=false"));
      // With Regular Expression the pattern is a regex. With Equals on the next line, DOOR matches
      // door, ignoring case under the en-US culture.
      Assert.Equal(new[] { "door" }, Pass("Match", "K=Path", "P=^d.*r$", "!menu=Regular Expression"));
      Assert.Equal(new[] { "door" }, Pass("Match", "K=Path", "P=DOOR", "C=false", "Cu=en-US", "!menu=Equals"));
    }

    [Fact]
    public void ContentIsOrderedAndGroupedByAKey()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G=Line {0,0,0} {30,0,0}", "N=b");
      host.RunStep("Object", "G=Line {0,0,0} {10,0,0}", "N=a");
      host.RunStep("Object", "G=Line {0,0,0} {30,0,0}", "N=c");
      // Sorting by name gives a, b, c, even though the steps created b first.
      var order = host.RunStep("Order", "C=@1.O", "C=@2.O", "C=@3.O", "K=Name");
      Assert.Equal(new[] { "a", "b", "c" }, TestHost.Items(order, "Values"));
      // There are two distinct maximum X values, 10 and 30, so there are two groups, and every
      // output uses the same two branches, {0;0} and {0;1}.
      var group = host.RunStep("Group", "C=@1.O", "C=@2.O", "C=@3.O", "K=Geometry.Boundingbox.Max.X");
      Assert.Equal(new[] { "10", "30" }, TestHost.Items(group, "Values"));
      foreach (var output in ((IGH_Component)group).Params.Output)
        Assert.Equal(new[] { "{0;0}", "{0;1}" }, output.VolatileData.Paths.Select(x => x.ToString()));
      // Geometry as a whole is refused as a grouping key, with an error.
      Assert.Contains("Can't group by 'Geometry'.", TestHost.Messages(host.RunStep("Group", "C=@1.O", "K=Geometry"), GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void GradientStopsGetPositionsAndWrapping()
    {
      var host = TestHost.Create();
      // A position of 1.7 is clamped to 1.
      var stop = host.RunStep("Colour Stop", "C=255,0,0", "P=1.7");
      Assert.Equal(new[] { "255,0,0 at 1" }, TestHost.Items(stop, "Color Stop"));
      // The plain colours after the stop get 0.5 and 1. T=4 gives RadialReflected. R=0.5 is below
      // 1, so the repeat becomes -1 and a warning is raised.
      var gradient = host.RunStep("Colour Gradient", "C=@1.S", "C=0,0,255", "C=0,255,0", "T=4", "R=0.5");
      Assert.Equal(new[] { "255,0,0 at 1", "0,0,255 at 0.5", "0,255,0 at 1" }, TestHost.Items(gradient, "Colours"));
      Assert.Equal(new[] { "RadialReflected repeat -1 [255,0,0 at 1; 0,0,255 at 0.5; 0,255,0 at 1]" }, TestHost.Items(gradient, "Gradient"));
      Assert.Contains("Repeat value must be larger than 1.0", TestHost.Messages(gradient, GH_RuntimeMessageLevel.Warning));
    }

    [Fact]
    public void CurvePreviewDrawsTheLinetypePatternAndBakes()
    {
      var host = TestHost.Create(out var output);
      // One step both previews and bakes. The host output records the draw call, in which Dashed
      // appears as the pattern 5,2.
      host.RunStep("Curve Preview", "C=Line {0,0,0} {10,0,0}", "L=Dashed", "Colour=255,0,0", "!preview", "!bake");
      Assert.Contains("draw curve Line {0,0,0} {10,0,0} pen 0,150,0 1 pattern 5,2", output.ToString());
      var curve = host.RhinoDocument.Objects.Single();
      // The baked curve takes its linetype from the object, with the dash stored as 5 and the gap
      // as -2.
      Assert.Equal(ObjectLinetypeSource.LinetypeFromObject, curve.Attributes.LinetypeSource);
      Assert.Equal(new[] { 5.0, -2.0 }, curve.Attributes.CustomLinetype.GetSegments());
    }
  }
}
