/*
 * Runs the contextual Get components of the test host with scripted lines on standard input, then
 * checks what the prompts printed and what each parameter ends up holding. The Typing helper swaps
 * the process's standard input and output, so these tests sit in one collection that never runs in
 * parallel. Many cases first answer the Prompt… menu, which reads the name, the prompt text, at
 * least and at most in that order, and then type the values. !contextual runs a parameter's
 * interactive input. Beyond parsing, the cases cover limits, presets chosen by letter, Undo,
 * Cancel, picking document objects and keeping settings through serialisation.
 */
using System;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Xunit;

namespace IOComponents.Tests
{
  /// <summary>Standard input and output are the whole process's: these tests run alone.</summary>
  [CollectionDefinition("Console", DisableParallelization = true)]
  public class ConsoleCollection { }

  /// <summary>
  /// This is the same collection that the other tests replacing standard input join.
  /// </summary>
  [Collection("Console")]
  public class ContextualTests
  {
    /// <summary>Runs the steps with the lines typed on standard input; what the prompts printed.</summary>
    static string Typing(string lines, Action steps)
    {
      // Both streams are saved first and restored in finally, so a failing step can't leave later
      // tests reading a spent StringReader.
      var input = Console.In;
      var output = Console.Out;
      var console = new StringWriter();
      Console.SetIn(new StringReader(lines));
      Console.SetOut(console);
      try { steps(); }
      finally
      {
        Console.SetIn(input);
        Console.SetOut(output);
      }
      // Only what was printed while the steps ran is returned, and the tests look for prompts and
      // refusals in it.
      return console.ToString();
    }

    // The Prompt… menu asks the name, the prompt, at least and at most; an empty line keeps each.
    const string Unlimited = "\n\n\n0\n";

    [Fact]
    public void GetBooleanTakesTheTrueOrFalseOption()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // Maybe is not an option and is reported. T is accepted as True, and without Prompt settings
      // a single value ends the input.
      var console = Typing("Maybe\nT\n", () => step = host.RunStep("Get Boolean", "!contextual"));
      Assert.Contains("Unknown command option \"Maybe\".", console);
      Assert.Equal(new[] { "True" }, TestHost.Items(step, "Get Boolean"));
    }

    [Fact]
    public void GetNumberTakesTypedNumbersUntilEnter()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // After the Prompt answers, ten is refused, 2.5 and -1e3 are parsed, and the empty line ends
      // the input; -1e3 is -1000.
      var console = Typing(Unlimited + "ten\n2.5\n-1e3\n\n", () => step = host.RunStep("Get Number", "!menu=Prompt", "!contextual"));
      Assert.Contains("Unknown command option or number \"ten\".", console);
      Assert.Equal(new[] { "2.5", "-1000" }, TestHost.Items(step, "Get Number"));
    }

    [Fact]
    public void GetIntegerRefusesFractions()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // 2.5 is refused as an integer, and the next line, 7, is taken.
      var console = Typing("2.5\n7\n", () => step = host.RunStep("Get Integer", "!contextual"));
      Assert.Contains("Unknown command option or integer \"2.5\".", console);
      Assert.Equal(new[] { "7" }, TestHost.Items(step, "Get Integer"));
    }

    [Fact]
    public void GetStringTakesWholeLinesAndPresets()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // The Presets menu reads Small box and Large until an empty line. The option is shown
      // without the space, and typing Smallbox returns the preset's own text, Small box, while
      // hello world is taken whole.
      var console = Typing(Unlimited + "Small box\nLarge\n\nhello world\nSmallbox\n\n", () => step = host.RunStep("Get String", "!menu=Prompt", "!menu=Presets", "!contextual"));
      Assert.Contains("Get String (0 given) ( Smallbox  Large ): ", console);
      Assert.Equal(new[] { "hello world", "Small box" }, TestHost.Items(step, "Get String"));
    }

    [Fact]
    public void GetDataEvaluatesExpressionsAndDropsBrokenOnes()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // Each line is evaluated: 2+3*4 gives 14, the quotes are stripped, true becomes True and
      // {1,2,3}*2 gives {2,4,6}. 2+ fails to evaluate and is left out.
      Typing(Unlimited + "2+3*4\n\"quoted text\"\nplain\ntrue\n{1,2,3}*2\n2+\n\n", () => step = host.RunStep("Get Data", "!menu=Prompt", "!contextual"));
      Assert.Equal(new[] { "14", "quoted text", "plain", "True", "{2,4,6}" }, TestHost.Items(step, "Get Data"));
    }

    [Fact]
    public void GetFilePathGivesTheFileThatImportCoordinatesReads()
    {
      var file = Path.Combine(TestHost.TempFolder(), "points.txt");
      File.WriteAllLines(file, new[] { "1,2,3", "4,5,6" });
      var host = TestHost.Create();
      IGH_DocumentObject import = null;
      // The typed path answers the file prompt of step 1, whose output feeds Import Coordinates.
      var console = Typing(file + "\n", () =>
      {
        host.RunStep("Get File Path", "!contextual");
        import = host.RunStep("Import Coordinates", "F=@1.Get File Path");
      });
      Assert.Contains("Select one existing file.: ", console);
      Assert.Equal(new[] { "{1,2,3}", "{4,5,6}" }, TestHost.Items(import, "Points"));
    }

    [Fact]
    public void GetPointTakesTypedCoordinates()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null, relative = null;
      // here is refused. The second Get Point reads @1,1,1 from {1,2,3}, giving {2,3,4}, even
      // though the two points are in separate steps.
      var console = Typing("here\n{1,2,3}\n@1,1,1\n", () => { step = host.RunStep("Get Point", "!contextual"); relative = host.RunStep("Get Point", "!contextual"); });
      Assert.Contains("Unknown command option or point \"here\".", console);
      Assert.Equal(new[] { "{1,2,3}" }, TestHost.Items(step, "Get Point"));
      // "@x,y,z" is taken from the last point picked.
      Assert.Equal(new[] { "{2,3,4}" }, TestHost.Items(relative, "Get Point"));
    }

    [Fact]
    public void GetLineTakesAStartAndAnEndRelativeToIt()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // The end is relative to the start, so {1,1,0} plus {3,4,0} is {4,5,0}.
      Typing("1,1,0\n@3,4,0\n", () => step = host.RunStep("Get Line", "!contextual"));
      Assert.Equal(new[] { "Line {1,1,0} {4,5,0}" }, TestHost.Items(step, "Get Line"));
    }

    [Fact]
    public void GetPlaneTakesAnOriginAndPointsOnItsAxes()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // From the origin {1,1,0}, the point {1,3,0} gives the X axis {0,1,0}, and {-5,1,0} gives
      // the Y axis {-1,0,0}.
      Typing("1,1,0\n1,3,0\n-5,1,0\n", () => step = host.RunStep("Get Plane", "!contextual"));
      Assert.Equal(new[] { "Plane {1,1,0} {0,1,0} {-1,0,0}" }, TestHost.Items(step, "Get Plane"));
      // Undo while the X axis is asked goes back to the origin.
      Typing(Unlimited + "0,0,0\n1,0,0\n0,1,0\n5,5,5\nUndo\n7,7,0\n8,7,0\n7,8,0\n\n", () => step = host.RunStep("Get Plane", "!menu=Prompt", "!contextual"));
      Assert.Equal(new[] { "{0,0,0}", "{7,7,0}" }, TestHost.Items(step, "Get Plane").Select(x => x.Split(' ')[1]));
    }

    [Fact]
    public void GetGeometryPicksObjectsOfTheDocumentByTheirIds()
    {
      var host = TestHost.Create();
      var curve = host.RhinoDocument.Objects.AddLine(new Rhino.Geometry.Line(new Rhino.Geometry.Point3d(0, 0, 0), new Rhino.Geometry.Point3d(1, 0, 0)), null);
      IGH_DocumentObject step = null;
      // A fresh Guid matches nothing and is refused with a message about the document; the curve's
      // Id is then accepted.
      var console = Typing(Guid.NewGuid() + "\n" + curve + "\n", () => step = host.RunStep("Get Geometry", "!contextual"));
      Assert.Contains("in the document.", console);
      Assert.Equal(new[] { "Line {0,0,0} {1,0,0}" }, TestHost.Items(step, "Get Geometry"));
      // The pick leaves no object selected.
      Assert.Equal(0, host.RhinoDocument.Objects.Count(o => o.IsSelected(false) > 0));
      // With Curves off the type filter, the curve is refused.
      Assert.Contains("cannot be picked here.", Typing(curve + "\nCancel\n", () => host.RunStep("Get Geometry", "!menu=Curves", "!contextual")));
    }

    [Fact]
    public void GetObjectPicksABakedObjectAndDeletesItAfterTheSolution()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // Step 1 reads the point, step 2 bakes it, and step 3 answers its pick with #1.
      Typing("2,3,4\n#1\n", () =>
      {
        host.RunStep("Get Point", "!contextual");
        host.RunStep("Context Bake", "Content=@1.Get Point", "!contextual");
        step = host.RunStep("Get Object", "!menu=Delete input after solve", "!contextual");
      });
      var picked = Assert.Single(((IGH_Param)step).VolatileData.AllData(true));
      Assert.Equal("{2,3,4}", ((Grasshopper.Rhinoceros.Model.ModelObject)picked).Geometry.ToString());
      // With Delete input after solve, the baked point is gone once the solution ends, while the
      // parameter keeps what it picked.
      Assert.Equal(0, host.RhinoDocument.Objects.Count());
    }

    [Fact]
    public void ContextPrintPrintsItsText()
    {
      var host = TestHost.Create(out var output);
      Typing("first line\n", () =>
      {
        host.RunStep("Get String", "!contextual");
        host.RunStep("Context Print", "Tx=@1.Get String", "Tx=second", "!contextual");
      });
      // The typed text and the literal text are printed in order. Replace strips carriage returns
      // so the check holds with either line ending.
      Assert.Contains("  print: first line\n  print: second\n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void AtLeastHoldsEnterBackAndAtMostEndsTheInput()
    {
      var host = TestHost.Create();
      IGH_DocumentObject fewer = null, most = null;
      // At least 2, at most 3: Enter after one value asks again, Enter after two accepts them.
      Typing("\n\n2\n3\nTrue\n\nFalse\n\n" + "\n\n2\n3\nT\nF\nT\n", () =>
      {
        // The first input, limited to at least 2 and at most 3, asks again after True and Enter,
        // and accepts after False. The second input has the same limits and ends by itself after
        // its third value, T F T, without Enter.
        fewer = host.RunStep("Get Boolean", "!menu=Prompt", "!contextual");
        most = host.RunStep("Get Boolean", "!menu=Prompt", "!contextual");
      });
      Assert.Equal(new[] { "True", "False" }, TestHost.Items(fewer, "Get Boolean"));
      Assert.Equal(new[] { "True", "False", "True" }, TestHost.Items(most, "Get Boolean"));
    }

    [Fact]
    public void MinimumAndMaximumRefuseNumbersOutOfRange()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // The menus read a minimum of 2 and a maximum of 10. Then 50 and 1 are refused with their
      // messages, and 10 is accepted and ends the input.
      var console = Typing("2\n10\n50\n1\n10\n", () => step = host.RunStep("Get Number", "!menu=Minimum", "!menu=Maximum", "!contextual"));
      Assert.Contains("Number must be at most 10.", console);
      Assert.Contains("Number must be at least 2.", console);
      Assert.Equal(new[] { "10" }, TestHost.Items(step, "Get Number"));
    }

    [Fact]
    public void PresetsAreChosenByTheirOptionLetter()
    {
      var host = TestHost.Create();
      IGH_DocumentObject step = null;
      // Preset B (3) equals the index of the Undo option that follows the two presets.
      var console = Typing(Unlimited + "1\n3\n\nA\nb\n\n", () => step = host.RunStep("Get Integer", "!menu=Prompt", "!menu=Presets", "!contextual"));
      // Presets 1 and 3 are read until the empty line. Then A gives 1 and lower-case b gives 3.
      Assert.Contains("( A=1  B=3  Undo ): ", console);
      Assert.Equal(new[] { "1", "3" }, TestHost.Items(step, "Get Integer"));
      // A preset named by text is an option too, so the letters still pick their own presets.
      Typing(Unlimited + "x\n3\n\nB\n\n", () => step = host.RunStep("Get Integer", "!menu=Prompt", "!menu=Presets", "!contextual"));
      // With the presets x and 3, B still picks 3, even though x is text.
      Assert.Equal(new[] { "3" }, TestHost.Items(step, "Get Integer"));
      // For Get Number, ten is kept as a preset, and B picks 5.
      Typing(Unlimited + "ten\n5\n\nB\n\n", () => step = host.RunStep("Get Number", "!menu=Prompt", "!menu=Presets", "!contextual"));
      Assert.Equal(new[] { "5" }, TestHost.Items(step, "Get Number"));
    }

    [Fact]
    public void UndoDropsTheLastValueThenStepsBackToTheInputBefore()
    {
      var host = TestHost.Create(out var output);
      IGH_DocumentObject number = null, point = null;
      Typing(Unlimited + "4\n5\nUndo\n\n" + "Undo\n6\n\n0,0,1\n", () =>
      {
        // Get Number takes 4 and 5, Undo drops 5, and Enter accepts 4. At Get Point, Undo goes
        // back to step 1, which is asked again with its prompt settings kept and now ends with 6
        // alone; then the point 0,0,1 is read.
        number = host.RunStep("Get Number", "!menu=Prompt", "!contextual");
        point = host.RunStep("Get Point", "!contextual");
      });
      Assert.Contains("  back to Get Number (step 1)", output.ToString());
      Assert.Equal(new[] { "6" }, TestHost.Items(number, "Get Number"));
      Assert.Equal(new[] { "{0,0,1}" }, TestHost.Items(point, "Get Point"));
    }

    [Fact]
    public void EscapeKeepsWhatTheInputHadBefore()
    {
      var host = TestHost.Create(out var output);
      IGH_DocumentObject step = null;
      // The same parameter runs twice. 4 then Enter assigns 4. The second run gets 5 then Cancel,
      // which assigns nothing and keeps the 4.
      Typing(Unlimited + "4\n\n" + "5\nCancel\n", () => step = host.RunStep("Get Number", "!menu=Prompt", "!contextual", "!contextual"));
      Assert.Contains("  Get Number: nothing assigned", output.ToString());
      Assert.Equal(new[] { "4" }, TestHost.Items(step, "Get Number"));
    }

    [Fact]
    public void SettingsAreKeptThroughWriteAndRead()
    {
      var host = TestHost.Create();
      var archive = new GH_Archive();
      // Step 1 has no menu settings of its own; it gets them only through the archive.
      var copy = (IGH_Param)host.RunStep("Get Number");
      // The Prompt answers are Depth, Depth {0}, at least 0 and at most 5. Then come minimum 2,
      // maximum 10, and presets 1 and 4. The copy later refuses 50, picks B and ends with Enter.
      var console = Typing("Depth\nDepth {0}\n0\n5\n2\n10\n1\n4\n\n" + "50\nB\n\n", () =>
      {
        var original = host.RunStep("Get Number", "!menu=Prompt", "!menu=Minimum", "!menu=Maximum", "!menu=Presets");
        // The settings are written, serialised to binary and read back, so they go through a full
        // round trip.
        original.Write(archive.Root);
        Assert.True(archive.Deserialize_Binary(archive.Serialize_Binary()));
        copy.Read(archive.Root);
        // AutoAssignContextualData is invoked by reflection, so the copy prompts as its contextual
        // run would.
        copy.GetType().GetMethod("AutoAssignContextualData").Invoke(copy, new object[] { new GH_ParameterContext(host.RhinoDocument, 0) });
      });
      // {0} shows the count given so far. The presets and the maximum came across intact.
      Assert.Contains("Depth 0 ( A=1  B=4 ): ", console);
      Assert.Contains("Number must be at most 10.", console);
      Assert.Equal(new[] { "4" }, copy.VolatileData.AllData(true).Select(x => x.ToString()));
    }
  }
}
