/*
 * Exercises the model components (layers, objects, attribute groups, earth locations, block
 * definitions and instances, block import and export, and explode) through TestHost. Each test
 * runs a numbered sequence of steps on a fresh host, where @n.X wires in output X of the n-th step
 * counted from 1, and checks outputs, messages and, through Block, the definition objects
 * themselves. Several tests check that editing a wired value gives a changed copy and leaves the
 * earlier step's output as it was. The import tests first write their files through Export.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Model;
using Xunit;

namespace IOComponents.Tests
{
  public class ModelObjectsTests
  {
    /// <summary>
    /// Translation by 10 along X, written as the four rows of a 4x4 matrix.
    /// </summary>
    const string MoveX = "T=Transform {1,0,0,10} {0,1,0,0} {0,0,1,0} {0,0,0,1}";
    /// <summary>
    /// Translation by 5 along Y.
    /// </summary>
    const string MoveY = "T=Transform {1,0,0,0} {0,1,0,5} {0,0,1,0} {0,0,0,1}";

    /// <summary>
    /// Short forms of the TestHost lookups, returned as arrays so Assert.Equal compares them item
    /// by item.
    /// </summary>
    static string[] Items(IGH_DocumentObject step, string output) => TestHost.Items(step, output).ToArray();
    static string[] Errors(IGH_DocumentObject step) => TestHost.Messages(step, GH_RuntimeMessageLevel.Error).ToArray();
    static string[] Warnings(IGH_DocumentObject step) => TestHost.Messages(step, GH_RuntimeMessageLevel.Warning).ToArray();
    /// <summary>
    /// The i-th item of the step's first output as a block definition; AllData(false) keeps null
    /// items, so i counts them too.
    /// </summary>
    static ModelInstanceDefinition Block(IGH_DocumentObject step, int i = 0) =>
      (ModelInstanceDefinition)((IGH_Component)step).Params.Output[0].VolatileData.AllData(false).ElementAt(i);

    /// <summary>A block of a point on layer Walls and an unlayered line, exported to a file through E-Block.</summary>
    static Run.Host Export(string file, string notes = "hello")
    {
      // Steps 1 to 4 of the returned host; the block holds both objects, which is why imports of
      // this file report 2 objects.
      var host = TestHost.Create();
      host.RunStep("Model Object", "G={1,2,3}", "N=Pt", "L=Walls");
      host.RunStep("Model Object", "G=Line {0,0,0} {5,0,0}", "N=Beam");
      host.RunStep("Block Definition", "N=Part", "O=@1.O", "O=@2.O", "Nt=" + notes);
      // The file must not exist yet, since E-Block only warns and writes nothing for an existing
      // path.
      host.RunStep("E-Block", "Bd=@3.Bd", "F=" + file, "E=true");
      return host;
    }

    [Fact]
    public void ModelLayerBuildsALayerEditsAWiredOneAndRejectsABadName()
    {
      var host = TestHost.Create();
      // Hidden, a red display colour and the Hidden linetype, each echoed by its own output.
      var walls = host.RunStep("Model Layer", "N=Walls", "H=true", "Dc=255,0,0", "Lt=Hidden");
      Assert.Equal(new[] { "Model Layer: Walls" }, Items(walls, "Layer"));
      Assert.Equal(new[] { "True" }, Items(walls, "Hidden"));
      Assert.Equal(new[] { "255,0,0" }, Items(walls, "Display Colour"));
      Assert.Equal(new[] { "Model Linetype: Hidden" }, Items(walls, "Linetype"));

      // Renaming a wired layer keeps its other fields, here Hidden.
      var doors = host.RunStep("Layer", "L=@1.L", "N=Doors");
      Assert.Equal(new[] { "Model Layer: Doors" }, Items(doors, "Layer"));
      Assert.Equal(new[] { "True" }, Items(doors, "Hidden"));

      Assert.Equal(new[] { "' bad' is not a valid layer name." }, Errors(host.RunStep("Layer", "N= bad")));
      // No name: no layer, and a remark rather than an error.
      var unnamed = host.RunStep("Layer", "H=true");
      Assert.Empty(Items(unnamed, "Layer"));
      Assert.Single(TestHost.Messages(unnamed, GH_RuntimeMessageLevel.Remark));
    }

    [Fact]
    public void HideModelLayerSetsTheModelAndNewDetailFlagsOfAWiredLayer()
    {
      var host = TestHost.Create();
      host.RunStep("Layer", "N=Walls");
      // M and D set the wired layer's model and new-detail flags.
      var hide = host.RunStep("Hide Model Layer", "L=@1.L", "M=true", "D=false");
      Assert.Equal(new[] { "Model Layer: Walls" }, Items(hide, "Layer"));
      Assert.Equal(new[] { "True" }, Items(hide, "Model"));
      Assert.Equal(new[] { "False" }, Items(hide, "New Detail"));

      // Only D is given for the layer from step 2; Model stays True from that step.
      var again = host.RunStep("L-Hide", "L=@2.L", "D=true");
      Assert.Equal(new[] { "True" }, Items(again, "Model"));
      Assert.Equal(new[] { "True" }, Items(again, "New Detail"));
      // Without a layer the step collects nothing and warns.
      Assert.Equal(new[] { "Input parameter L failed to collect data" }, Warnings(host.RunStep("L-Hide", "M=true")));
    }

    [Fact]
    public void ModelObjectBuildsFromGeometryRenamesAWiredObjectAndRejectsABadName()
    {
      var host = TestHost.Create();
      // The object text gives the geometry kind, the quoted name and the layer.
      var beam = host.RunStep("Model Object", "G=Line {0,0,0} {5,0,0}", "N=Beam", "L=Walls");
      Assert.Equal(new[] { "Model Object: Curve 'Beam' on Walls" }, Items(beam, "Object"));
      Assert.Equal(new[] { "Line {0,0,0} {5,0,0}" }, Items(beam, "Geometry"));

      // Renaming keeps the layer, which also comes out as a layer.
      var post = host.RunStep("Object", "O=@1.O", "N=Post");
      Assert.Equal(new[] { "Model Object: Curve 'Post' on Walls" }, Items(post, "Object"));
      Assert.Equal(new[] { "Model Layer: Walls" }, Items(post, "Layer"));

      Assert.Equal(new[] { "' x' is not a valid object name." }, Errors(host.RunStep("Object", "G={1,2,3}", "N= x")));
      // A name but no geometry: no object, the name passed through, and one warning.
      var shapeless = host.RunStep("Object", "N=Lonely");
      Assert.Empty(Items(shapeless, "Object"));
      Assert.Equal(new[] { "Lonely" }, Items(shapeless, "Name"));
      Assert.Single(Warnings(shapeless));
    }

    [Fact]
    public void ViewportOverridesPassesTheObjectThroughWithoutOverrides()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G={1,2,3}", "N=Pt");
      // The object comes out as given, while the viewport and display mode outputs stay empty.
      var overrides = host.RunStep("Viewport Overrides", "O=@1.O", "V=Top", "Dm=Shaded");
      Assert.Equal(new[] { "Model Object: Point 'Pt'" }, Items(overrides, "Object"));
      Assert.Empty(Items(overrides, "Viewport"));
      Assert.Empty(Items(overrides, "Display Mode"));
      Assert.Equal(new[] { "Input parameter O failed to collect data" }, Warnings(host.RunStep("Overrides", "V=Top")));
    }

    [Fact]
    public void VisibilityAndDisplayAttributesGoOntoAnObjectAndSplitBackOut()
    {
      var host = TestHost.Create();
      // Steps 1 to 4 build visibility and display attribute groups and put them on a point object.
      host.RunStep("Visibility Attributes", "H=true", "L=false");
      host.RunStep("Display Colour", "S=1", "C=255,0,0");
      host.RunStep("Display Attributes", "Dc=@2.Dc", "Dm=Wireframe");
      host.RunStep("Object", "G={1,2,3}", "V=@1.V", "Ds=@3.Ds");

      // Step 5 adds Locked to step 4's visibility, joining Hidden from step 1.
      var visibility = host.RunStep("Visibility", "V=@4.V", "L=true");
      Assert.Equal(new[] { "Hidden, Locked" }, Items(visibility, "Visibility"));
      Assert.Equal(new[] { "True" }, Items(visibility, "Hidden"));
      var display = host.RunStep("Display", "Ds=@4.Ds");
      Assert.Equal(new[] { "Model Display Mode: Wireframe" }, Items(display, "Display Mode"));
      // Step 7 splits the colour out of step 6's display group, giving back source 1 and red.
      var colour = host.RunStep("Display Colour", "Dc=@6.Dc");
      Assert.Equal(new[] { "1" }, Items(colour, "Source"));
      Assert.Equal(new[] { "255,0,0" }, Items(colour, "Colour"));

      // Baked, the object is one document object that keeps its display mode.
      host.RunStep("Object", "G={1,2,3}", "Ds=@3.Ds", "!bake");
      // Step 9 lists the document objects; steps 10 and 11 read the one baked object's display
      // mode back.
      Assert.Single(Items(host.RunStep("M-Objects"), "Objects"));
      host.RunStep("Object", "O=@9.O");
      Assert.Equal(new[] { "Model Display Mode: Wireframe" }, Items(host.RunStep("Display", "Ds=@10.Ds"), "Display Mode"));
    }

    [Fact]
    public void DraftingAndRenderAttributesGoOntoAnObjectAndSplitBackOut()
    {
      var host = TestHost.Create();
      // Steps 1 to 7: linetype, print colour and print width groups go into drafting attributes
      // with scale 2 and draw order 4, a material group goes into render attributes without cast
      // shadows, and both attach to a point.
      host.RunStep("Object Linetype", "S=1", "Model Linetype=Dashed");
      host.RunStep("Print Colour", "S=1", "C=0,0,255");
      host.RunStep("Print Width", "S=1", "W=0.35");
      host.RunStep("Drafting Attributes", "L=@1.Linetype", "S=2", "Pc=@2.Pc", "Pw=@3.Pw", "Do=4");
      host.RunStep("Render Material", "S=1", "M=Glass");
      host.RunStep("Render Attributes", "Om=@5.Om", "Cs=false", "Rs=true");
      host.RunStep("Object", "G={1,2,3}", "Dr=@4.Dr", "R=@6.R");

      var drafting = host.RunStep("Drafting", "Dr=@7.Dr");
      // Source 1 shows as the from-object setting for linetype, print colour and print width
      // alike.
      Assert.Equal(new[] { "Linetype LinetypeFromObject Dashed, Scale 2, Colour PlotColorFromObject 0,0,255, Width PlotWeightFromObject 0.35, Order 4" },
        Items(drafting, "Drafting"));
      // Step 9 splits step 8's linetype group, giving back Dashed.
      Assert.Equal(new[] { "Model Linetype: Dashed" }, Items(host.RunStep("Object Linetype", "L=@8.Linetype"), "Model Linetype"));
      Assert.Equal(new[] { "0,0,255" }, Items(host.RunStep("Print Colour", "Pc=@2.Pc"), "Colour"));
      // The width comes out with its mm unit.
      Assert.Equal(new[] { "0.35 mm" }, Items(host.RunStep("Print Width", "Pw=@3.Pw"), "Width"));

      // Step 12 splits the object's render attributes; step 13 splits the material group from it.
      var render = host.RunStep("Render Attributes", "R=@7.R");
      Assert.Equal(new[] { "False" }, Items(render, "Casts Shadows"));
      Assert.Equal(new[] { "True" }, Items(render, "Receives Shadows"));
      var material = host.RunStep("Object Material", "Om=@12.Om");
      Assert.Equal(new[] { "1" }, Items(material, "Source"));
      Assert.Equal(new[] { "Model Render Material: Glass" }, Items(material, "Material"));
    }

    [Fact]
    public void AttributeSourcesOutsideTheirEnumWarnAndOutputNothing()
    {
      var host = TestHost.Create();
      // Each source component given 9, outside its enum, warns in its own wording and outputs no
      // source.
      foreach (var (name, kind) in new[] { ("Display Colour", "display color"), ("Object Linetype", "drafting lintype"), ("Print Colour", "drafting color"),
        ("Print Width", "print width color"), ("Render Material", "drafting material") })
      {
        var step = host.RunStep(name, "S=9");
        Assert.Equal(new[] { $"'9' is not a valid {kind} source value" }, Warnings(step));
        Assert.Empty(Items(step, "Source"));
      }
    }

    [Fact]
    public void ModelEarthLocationKeepsElevationInMetresAndRejectsAnUnknownZero()
    {
      var host = TestHost.Create();
      // Elevation 400 shows as 0.4 m in the location text.
      var office = host.RunStep("Model Earth Location", "N=Office", "La=47.5", "Lo=8.5", "E=400");
      Assert.Equal(new[] { "Model Earth Location: Office (47.5°, 8.5°, 0.4 m)" }, Items(office, "Location"));
      // Editing the wired location sets elevation only: 10 shows as 0.01 m, the Elevation output
      // keeps 10, and latitude 47.5 carries over.
      var lower = host.RunStep("Earth Location", "L=@1.L", "E=10");
      Assert.Equal(new[] { "Model Earth Location: Office (47.5°, 8.5°, 0.01 m)" }, Items(lower, "Location"));
      Assert.Equal(new[] { "10" }, Items(lower, "Elevation"));
      Assert.Equal(new[] { "47.5" }, Items(lower, "Latitude"));
      // Elevation zero 9 is an error.
      Assert.Equal(new[] { "'9' is not a valid elevation zero value" }, Errors(host.RunStep("Earth Location", "Ecs=9")));
    }

    [Fact]
    public void ModelBlockDefinitionAndInstanceBuildAndEditAndNeedAValidName()
    {
      var host = TestHost.Create();
      host.RunStep("Object", "G={1,2,3}", "N=Pt");
      // Step 2 wraps the point in a definition with notes.
      var inner = host.RunStep("Model Block Definition", "N=Inner", "O=@1.O", "Nt=notes");
      Assert.Equal(new[] { "Model Block Definition: Inner (1 objects)" }, Items(inner, "Block Definition"));
      Assert.Equal(new[] { "Model Object: Point 'Pt'" }, Items(inner, "Objects"));
      // Renaming keeps the notes, read from the definition object itself.
      var renamed = host.RunStep("Block Definition", "Bd=@2.Bd", "N=Outer");
      Assert.Equal(new[] { "Model Block Definition: Outer (1 objects)" }, Items(renamed, "Block Definition"));
      Assert.Equal("notes", Block(renamed).Notes);

      // Step 4 places Inner moved 10 along X.
      var instance = host.RunStep("Model Block Instance", "Bd=@2.Bd", MoveX);
      Assert.Equal(new[] { "Block Instance of Inner at {10,0,0}" }, Items(instance, "Block Instance"));
      // Editing the wired instance with MoveY replaces its transform rather than composing it: it
      // ends at {0,5,0}, not {10,5,0}, still an instance of Inner.
      var moved = host.RunStep("Block Instance", "Bi=@4.Bi", MoveY);
      Assert.Equal(new[] { "Block Instance of Inner at {0,5,0}" }, Items(moved, "Block Instance"));
      Assert.Equal(new[] { "Model Block Definition: Inner (1 objects)" }, Items(moved, "Block Definition"));

      // An invalid name gives a warning here, whereas I-Block gives an error for the same name.
      Assert.Equal(new[] { "' bad' is not a valid block definition name." }, Warnings(host.RunStep("Block Definition", "N= bad")));
      // Notes with no name give one error.
      Assert.Single(Errors(host.RunStep("Block Definition", "Nt=x")));
    }

    [Fact]
    public void ExportModelBlockDefinitionWritesOnItsButtonOrExportInputAndKeepsAnExistingFile()
    {
      var folder = TestHost.TempFolder();
      var file = Path.Combine(folder, "Part.3dm");
      var host = TestHost.Create();
      host.RunStep("Object", "G={1,2,3}", "N=Pt");
      host.RunStep("Block Definition", "N=Part", "O=@1.O");
      // The button writes the file and the path is echoed.
      var button = host.RunStep("Export Model Block Definition", "Bd=@2.Bd", "F=" + file, "!button");
      Assert.Equal(new[] { "True" }, Items(button, "Exported"));
      Assert.Equal(new[] { file }, Items(button, "File Path"));
      Assert.True(File.Exists(file));

      // E=true on an existing file warns with the path and writes nothing.
      var again = host.RunStep("E-Block", "Bd=@2.Bd", "F=" + file, "E=true");
      Assert.Equal(new[] { $"'{file}' already exists" }, Warnings(again));
      Assert.Equal(new[] { "False" }, Items(again, "Exported"));
      // The extension picks the format: the OBJ holds the point as a vertex line.
      var obj = Path.Combine(folder, "part.obj");
      Assert.Equal(new[] { "True" }, Items(host.RunStep("E-Block", "Bd=@2.Bd", "F=" + obj, "E=true"), "Exported"));
      Assert.Contains("v 1 2 3", File.ReadAllLines(obj));

      // An unsupported extension and a relative path each give exactly one error.
      Assert.Equal(new[] { "'.zzz' file extension is not a supported." }, Errors(host.RunStep("E-Block", "Bd=@2.Bd", "F=" + Path.Combine(folder, "x.zzz"))));
      Assert.Equal(new[] { "'rel.3dm' is not a valid absolute file path." }, Errors(host.RunStep("E-Block", "Bd=@2.Bd", "F=rel.3dm")));
    }

    [Fact]
    public void ImportModelBlockDefinitionReadsAFileOnlyWhenAskedAndNamesAMissingFile()
    {
      var folder = TestHost.TempFolder();
      var file = Path.Combine(folder, "Part.3dm");
      var host = Export(file);
      var waiting = host.RunStep("Import Model Block Definition", "F=" + file);
      Assert.Equal(new[] { "Model Block Definition: Part (0 objects)" }, Items(waiting, "Block Definition"));
      Assert.Equal(new[] { "Block 'Part' is not loaded" }, Warnings(waiting));
      // The button loads both objects.
      Assert.Equal(new[] { "Model Block Definition: Part (2 objects)" }, Items(host.RunStep("I-Block", "F=" + file, "!button"), "Block Definition"));

      // N renames the imported definition.
      Assert.Equal(new[] { "Model Block Definition: Named (2 objects)" }, Items(host.RunStep("I-Block", "F=" + file, "N=Named", "I=true"), "Block Definition"));
      // The missing-file error names only the file, not its folder.
      Assert.Equal(new[] { "File 'none.3dm' does not exist" }, Errors(host.RunStep("I-Block", "F=" + Path.Combine(folder, "none.3dm"), "I=true")));
      Assert.Equal(new[] { "' bad' is not a valid block definition name." }, Errors(host.RunStep("I-Block", "F=" + file, "N= bad")));
      // Update type 7 is out of range and warns.
      Assert.Equal(new[] { "'7' is not a valid block definition update type value" }, Warnings(host.RunStep("I-Block", "F=" + file, "T=7")));
    }

    [Fact]
    public void AttributeEditsGoOntoACopyAndLeaveTheWiredValueAsItWas()
    {
      // Steps 1 to 5 make an object, a layer, a block, a location and a hide step on the layer.
      var host = TestHost.Create();
      var beam = host.RunStep("Object", "G=Line {0,0,0} {5,0,0}", "N=Beam", "L=Walls");
      var walls = host.RunStep("Layer", "N=Walls", "H=false");
      var block = host.RunStep("Block Definition", "N=Part", "O=@1.O", "Nt=first");
      var office = host.RunStep("Earth Location", "N=Office", "La=47.5");
      host.RunStep("L-Hide", "L=@2.L", "M=false");

      // Steps 6 to 10 edit each of those wired values.
      host.RunStep("Object", "O=@1.O", "N=Post", "L=Doors");
      host.RunStep("Layer", "L=@2.L", "N=Doors", "H=true");
      host.RunStep("L-Hide", "L=@5.L", "M=true");
      host.RunStep("Block Definition", "Bd=@3.Bd", "N=Other", "Nt=second");
      host.RunStep("Earth Location", "L=@4.L", "N=Home", "La=10");

      // Each earlier output must be unchanged, so each edit above works on a copy.
      Assert.Equal(new[] { "Model Object: Curve 'Beam' on Walls" }, Items(beam, "Object"));
      Assert.Equal(new[] { "Model Layer: Walls" }, Items(walls, "Layer"));
      // Steps 11 and 12 read step 2's layer and step 5's flag again.
      Assert.Equal(new[] { "False" }, Items(host.RunStep("Layer", "L=@2.L"), "Hidden"));
      Assert.Equal(new[] { "False" }, Items(host.RunStep("L-Hide", "L=@5.L"), "Model"));
      Assert.Equal("first", Block(block).Notes);
      Assert.Equal(new[] { "Model Block Definition: Part (1 objects)" }, Items(block, "Block Definition"));
      // Only latitude was given, so longitude and elevation show as ?.
      Assert.Equal(new[] { "Model Earth Location: Office (47.5°, ?°, ? m)" }, Items(office, "Location"));
    }

    [Fact]
    public void ExplodeGivesTheDefinitionsObjectsPlacedAndRecursiveExplodesNestedBlocksDownToGeometry()
    {
      var host = TestHost.Create();
      // Steps 1 to 11 nest blocks: Pt in Inner, an Inner instance moved 10 along X in Middle, a
      // Middle instance at the origin with line Beam in Outer, and an Outer instance moved 5 along
      // Y as object 11.
      host.RunStep("Object", "G={1,2,3}", "N=Pt");
      host.RunStep("Block Definition", "N=Inner", "O=@1.O");
      host.RunStep("Block Instance", "Bd=@2.Bd", MoveX);
      host.RunStep("Object", "G=@3.Bi", "N=Ref");
      host.RunStep("Block Definition", "N=Middle", "O=@4.O");
      host.RunStep("Block Instance", "Bd=@5.Bd");
      host.RunStep("Object", "G=@6.Bi", "N=Mid");
      host.RunStep("Object", "G=Line {0,0,0} {5,0,0}", "N=Beam");
      host.RunStep("Block Definition", "N=Outer", "O=@7.O", "O=@8.O");
      host.RunStep("Block Instance", "Bd=@9.Bd", MoveY);
      host.RunStep("Object", "G=@10.Bi");

      // Step 12 explodes one level: Outer's members placed by MoveY, read back by step 13.
      host.RunStep("Explode Object", "O=@11.O");
      Assert.Equal(new[] { "Block Instance of Middle at {0,5,0}", "Line {0,5,0} {5,5,0}" }, Items(host.RunStep("Object", "O=@12.O"), "Geometry"));
      // Step 14 explodes recursively, chosen by menu and shown as the message; step 15 reads the
      // point {1,2,3} moved 10 in X and 5 in Y, {11,7,3}.
      var recursive = host.RunStep("Explode", "O=@11.O", "!menu=Recursive");
      Assert.Equal("Recursive", ((IGH_Component)recursive).Message);
      Assert.Equal(new[] { "{11,7,3}", "Line {0,5,0} {5,5,0}" }, Items(host.RunStep("Object", "O=@14.O"), "Geometry"));
      // Exploding a plain object returns that object.
      Assert.Equal(new[] { "Model Object: Point 'Pt'" }, Items(host.RunStep("Explode", "O=@1.O"), "Objects"));
    }

    [Fact]
    public void ImportCachesByThePathAsGivenWithinAndAcrossSolutions()
    {
      var folder = TestHost.TempFolder();
      var upper = Path.Combine(folder, "Part.3dm");
      var lower = Path.Combine(folder, "part.3dm");
      // Two files whose paths differ only in case, holding different notes; the host of the second
      // export runs the import.
      Export(lower, "lower");
      var host = Export(upper);
      // A fixed write time, so that a later change keeping that time can be tested.
      var time = new DateTime(2020, 1, 1);
      File.SetLastWriteTime(upper, time);

      // One path twice, then a path differing from it only in case: each is cached under the path as given.
      var import = host.RunStep("I-Block", "F=" + upper, "F=" + upper, "F=" + lower, "I=true");
      Assert.Empty(Errors(import));
      // Both entries for the upper path read hello and the lower one reads lower.
      Assert.Equal(new[] { "hello", "hello", "lower" }, Enumerable.Range(0, 3).Select(i => Block(import, i).Notes));

      // A file changed but with its old time is still taken from the cache in the next solution.
      File.Copy(lower, upper, true);
      File.SetLastWriteTime(upper, time);
      ((IGH_ActiveObject)import).ExpireSolution(false);
      // Expiring the import and starting a new solution runs it again; the upper path still reads
      // hello because its write time hasn't changed.
      host.Document.NewSolution(false);
      Assert.Equal(new[] { "hello", "hello", "lower" }, Enumerable.Range(0, 3).Select(i => Block(import, i).Notes));
    }
  }
}
