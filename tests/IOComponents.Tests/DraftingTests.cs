/*
 * Exercises the drafting components (drafting scale, hatch pattern import and export, hatch, hatch
 * line, hatch pattern and linetype) by driving them through TestHost and comparing the text of
 * their outputs and runtime messages. Each test creates a fresh host and runs steps in order. An
 * input written as @n.X takes output X of that host's n-th step, counting from 1, so inserting a
 * step renumbers every later reference. Some steps change the active Rhino document or write files
 * into a temporary folder, and the assertions after them depend on that order.
 */
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Drafting;
using Xunit;

namespace IOComponents.Tests
{
  public class DraftingTests
  {
    /// <summary>
    /// Boundary text for a 10 by 4 rectangle in the XY plane, closed by repeating its first point;
    /// its centre {5,2,0} is where the Hatch step's plane output sits.
    /// </summary>
    const string Rectangle = "B=Polyline {0,0,0} {10,0,0} {10,4,0} {0,4,0} {0,0,0}";

    /// <summary>
    /// Error-level messages of a step as an array, so Assert.Equal can compare them item by item.
    /// </summary>
    static string[] Error(IGH_DocumentObject step) => TestHost.Messages(step, GH_RuntimeMessageLevel.Error).ToArray();

    [Fact]
    public void DraftingScaleWritesTheDocumentInOneUndoRecordAndIgnoresAZeroScale()
    {
      var host = TestHost.Create();
      var doc = Rhino.RhinoDoc.ActiveDoc;
      // The three values Drafting Scale writes, captured before any step runs so the single Undo
      // below can be checked against them.
      var before = (doc.ModelSpaceHatchScale, doc.Linetypes.LinetypeScale, doc.ModelSpaceHatchScalingEnabled);
      var step = host.RunStep("Drafting Scale", "Hs=true", "Hsf=2.5", "Lsf=0.5");
      Assert.Equal(new[] { "True" }, TestHost.Items(step, "Hs"));
      Assert.Equal(new[] { "2.5" }, TestHost.Items(step, "Hsf"));
      Assert.Equal(new[] { "0.5" }, TestHost.Items(step, "Lsf"));

      // A zero hatch scale is not applied: the step still outputs the 2.5 written by the previous
      // step.
      var zero = host.RunStep("Drafting Scale", "Hsf=0");
      Assert.Equal(new[] { "2.5" }, TestHost.Items(zero, "Hsf"));

      // One Undo must bring back all three values from before both steps, so the first step's
      // three writes have to sit in one undo record; had the zero step recorded a change, this
      // Undo would reverse that one instead.
      Assert.True(doc.Undo());
      Assert.Equal(before, (doc.ModelSpaceHatchScale, doc.Linetypes.LinetypeScale, doc.ModelSpaceHatchScalingEnabled));
    }

    [Fact]
    public void ExportHatchPatternWritesOnExportOrButtonAndKeepsAnExistingFile()
    {
      var file = Path.Combine(TestHost.TempFolder(), "out.pat");
      var host = TestHost.Create();
      // Two patterns are exported with E=true, and the written file is expected to begin with the
      // first one given, Grid.
      var export = host.RunStep("E-Hatch", "F=" + file, "Hp=Grid", "Hp=Solid", "E=true");
      Assert.Equal(new[] { "True" }, TestHost.Items(export, "Exported"));
      Assert.StartsWith("*Grid, Square grid", File.ReadAllText(file));

      // The same path again with E=true but no overwrite: the step warns with the quoted path,
      // writes nothing and reports Exported False.
      var again = host.RunStep("E-Hatch", "F=" + file, "Hp=Hatch1", "E=true");
      Assert.Contains($"'{file}' already exists", TestHost.Messages(again, GH_RuntimeMessageLevel.Warning));
      Assert.Equal(new[] { "False" }, TestHost.Items(again, "Exported"));

      // O=true together with the button press replaces the file, which then begins with Hatch1.
      var button = host.RunStep("E-Hatch", "F=" + file, "Hp=Hatch1", "O=true", "!button");
      Assert.Equal(new[] { "True" }, TestHost.Items(button, "Exported"));
      Assert.StartsWith("*Hatch1", File.ReadAllText(file));
    }

    [Fact]
    public void ImportHatchPatternReadsTheDefaultFileWhenItsInputIsRemovedAndNamesAMissingFile()
    {
      var host = TestHost.Create();
      // After the File Path menu item is picked, the step runs with no file input and lists the
      // nine patterns of the default file, compared here with the display prefix stripped.
      var step = host.RunStep("I-Hatch", "!menu=File Path");
      Assert.Equal(new[] { "Solid", "Hatch1", "Hatch2", "Hatch3", "Dash", "Grid", "Grid60", "Plus", "Squares" },
        TestHost.Items(step, "Hatch Patterns").Select(x => x.Replace("Model Hatch Pattern: ", "")));

      var missing = Path.Combine(TestHost.TempFolder(), "none.pat");
      // A path to a missing file gives exactly one error, quoting the full path.
      Assert.Equal(new[] { $"'{missing}' file is missing." }, Error(host.RunStep("I-Hatch", "F=" + missing)));
    }

    [Fact]
    public void PatFileWrittenReadsBackTheSamePatterns()
    {
      var file = Path.Combine(TestHost.TempFolder(), "round.pat");
      var host = TestHost.Create();
      // Step 1 is a hatch line with one dash of 1 and one gap of -0.5.
      host.RunStep("Hatch Line", "Start={1,2,0}", "D={1,1,0}", "Shift=0.25", "O=0.5", "Segments=1", "Segments=-0.5");
      // Step 2 names pattern Stripes from step 1's line, and its notes come from D.
      host.RunStep("Hatch Pattern", "N=Stripes", "D=Diagonal; dashed", "L=@1.L");
      // Step 3 reads the default file's nine patterns; step 4 writes Stripes plus those nine, ten
      // in all, to round.pat.
      host.RunStep("I-Hatch", "!menu=File Path");
      host.RunStep("E-Hatch", "F=" + file, "Hp=@2.P", "Hp=@3.P", "E=true");
      // Step 5 reads the written file back; steps 6 and 7 split the written and the read patterns
      // so that their names and lines can be compared list to list.
      var read = host.RunStep("I-Hatch", "F=" + file);
      var written = host.RunStep("Hatch Pattern", "P=@2.P", "P=@3.P");
      var back = host.RunStep("Hatch Pattern", "P=@5.P");

      Assert.Equal(10, TestHost.Items(read, "P").Count);
      Assert.Equal(TestHost.Items(written, "N"), TestHost.Items(back, "N"));
      Assert.Equal(TestHost.Items(written, "L"), TestHost.Items(back, "L"));
      // The read patterns as objects in file order, to check that notes survive the round trip:
      // Stripes first, then the default file's Solid.
      var notes = ((IGH_Component)read).Params.Output[0].VolatileData.AllData(true).Cast<ModelHatchPattern>().Select(x => x.Notes);
      Assert.Equal(new[] { "Diagonal; dashed", "Solid fill" }, notes.Take(2));
    }

    [Fact]
    public void ModelHatchBuildsFromAPlanarBoundaryAndEditsAWiredHatch()
    {
      var host = TestHost.Create();
      // The rectangle with the Grid pattern and rotation 0.5; the plane output is centred on the
      // rectangle at {5,2,0} with the world X and Y axes.
      var hatch = host.RunStep("Hatch", Rectangle, "Hp=Grid", "R=0.5");
      Assert.Equal(new[] { "Hatch Grid" }, TestHost.Items(hatch, "H"));
      Assert.Equal(new[] { "Polyline {0,0,0} {10,0,0} {10,4,0} {0,4,0} {0,0,0}" }, TestHost.Items(hatch, "B"));
      Assert.Equal(new[] { "Plane {5,2,0} {1,0,0} {0,1,0}" }, TestHost.Items(hatch, "P"));

      // Editing the hatch wired from step 1 sets scale and base point while the pattern and the
      // rotation 0.5 carry over.
      var edit = host.RunStep("Hatch", "H=@1.H", "S=3", "Bp={1,1,0}");
      Assert.Equal(new[] { "Hatch Grid" }, TestHost.Items(edit, "H"));
      Assert.Equal(new[] { "3" }, TestHost.Items(edit, "S"));
      Assert.Equal(new[] { "0.5" }, TestHost.Items(edit, "R"));
      Assert.Equal(new[] { "{1,1,0}" }, TestHost.Items(edit, "Bp"));

      // A zero scale falls below the 1e-6 minimum and is refused with an error.
      Assert.Equal(new[] { "Scale value may not be less than 1e-6" }, Error(host.RunStep("Hatch", Rectangle, "S=0")));
      // The XZ plane given here doesn't hold the XY rectangle, so the boundary is refused for this
      // plane.
      Assert.Equal(new[] { "Input parameter Boundary is not valid for Hatch creation." },
        Error(host.RunStep("Hatch", Rectangle, "P=Plane {0,0,0} {1,0,0} {0,0,1}")));
      // Lifting one vertex to z=1 makes the polyline non-planar; the text then fails to convert to
      // a surface, and the error sits on the second input parameter rather than on the component.
      var bent = (IGH_Component)host.RunStep("Hatch", "B=Polyline {0,0,0} {10,0,0} {10,4,1} {0,4,0} {0,0,0}");
      Assert.Equal(new[] { "Data conversion failed from Text to Surface" }, TestHost.Messages(bent.Params.Input[1], GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ModelHatchLineSplitsAWiredLineAndRebuildsItWithOneFieldChanged()
    {
      var host = TestHost.Create();
      // Z is dropped: start {1,2,3} becomes {1,2,0}, and direction {0,2,5} is read by its XY part
      // (0,2), an angle of 90°. The line text shows the angle, the base, the (shift, offset) pair
      // and the dashes.
      var line = host.RunStep("Hatch Line", "Start={1,2,3}", "D={0,2,5}", "Shift=0.5", "O=2", "Segments=1", "Segments=-0.5");
      Assert.Equal(new[] { "90° {1,2} {0.5,2} 1,-0.5" }, TestHost.Items(line, "L"));
      Assert.Equal(new[] { "{1,2,0}" }, TestHost.Items(line, "Start"));

      // Only Shift changes on the wired line; angle, base, offset 2 and dashes carry over.
      var edit = host.RunStep("Hatch Line", "L=@1.L", "Shift=0.25");
      Assert.Equal(new[] { "90° {1,2} {0.25,2} 1,-0.5" }, TestHost.Items(edit, "L"));
      Assert.Equal(new[] { "2" }, TestHost.Items(edit, "Offset"));

      // A zero offset is an error.
      Assert.Equal(new[] { "Offset value must not equal zero" }, Error(host.RunStep("Hatch Line", "O=0")));
    }

    [Fact]
    public void ModelHatchPatternNamesAPatternOfLinesAndRejectsABadName()
    {
      var host = TestHost.Create();
      // Steps 1 and 2 make two lines with offset 0.5, the second along Y.
      host.RunStep("Hatch Line", "O=0.5");
      host.RunStep("Hatch Line", "O=0.5", "D={0,1,0}");
      var pattern = host.RunStep("Hatch Pattern", "N=Stripes", "L=@1.L", "L=@2.L");
      Assert.Equal(new[] { "Model Hatch Pattern: Stripes" }, TestHost.Items(pattern, "P"));
      Assert.Equal(2, TestHost.Items(pattern, "L").Count);
      // A document pattern named by text brings its lines.
      Assert.Equal(2, TestHost.Items(host.RunStep("Hatch Pattern", "P=Grid"), "L").Count);

      // A name with a leading space is refused, and the error quotes the name.
      Assert.Equal(new[] { "' bad' is not a valid hatch pattern name." }, Error(host.RunStep("Hatch Pattern", "N= bad")));
      // Notes with no name give no pattern and a single warning.
      var unnamed = host.RunStep("Hatch Pattern", "D=orphan");
      Assert.Empty(TestHost.Items(unnamed, "P"));
      Assert.Single(TestHost.Messages(unnamed, GH_RuntimeMessageLevel.Warning));
    }

    [Fact]
    public void ModelLinetypeBuildsOneWithItsScalingStyleAndSplitsADocumentLinetype()
    {
      var host = TestHost.Create();
      // Segments keep their order and sign, with 0 kept as a segment; Wu=mm comes out as
      // Millimeters and the scaling style output reads 0.
      var linetype = host.RunStep("Linetype", "N=Dash2", "S=5", "S=-2", "S=0", "S=-2", "Cs=1", "W=0.5", "Wu=mm");
      Assert.Equal(new[] { "Model Linetype: Dash2" }, TestHost.Items(linetype, "L"));
      Assert.Equal(new[] { "5", "-2", "0", "-2" }, TestHost.Items(linetype, "S"));
      Assert.Equal(new[] { "1" }, TestHost.Items(linetype, "Cs"));
      Assert.Equal(new[] { "Millimeters" }, TestHost.Items(linetype, "Wu"));
      Assert.Equal(new[] { "0" }, TestHost.Items(linetype, "Scaling Style"));

      // Naming a document linetype splits it into its segments, 2 and -1 for Hidden.
      var hidden = host.RunStep("Linetype", "L=Hidden");
      Assert.Equal(new[] { "2", "-1" }, TestHost.Items(hidden, "S"));
    }

    [Fact]
    public void ModelLinetypeDropsSegmentsThatAreNotNumbersAndRejectsAnUnknownCapStyle()
    {
      var host = TestHost.Create();
      // The non-number x is dropped, leaving 4 and -1 in order.
      var segments = host.RunStep("Linetype", "N=Gappy", "S=4", "S=x", "S=-1");
      Assert.Equal(new[] { "4", "-1" }, TestHost.Items(segments, "S"));

      // Cap style 7 is outside the accepted values and gives one error.
      Assert.Equal(new[] { "'7' is not a valid line cap style value" }, Error(host.RunStep("Linetype", "N=Bad", "Cs=7")));
    }
  }
}
