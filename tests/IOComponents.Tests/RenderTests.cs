/*
 * Drives the plug-in's render components through a TestHost and checks their outputs, runtime
 * messages and the Rhino document they write to. Each test makes a fresh host and runs components
 * by name, with input assignments such as "L={0,0,10}". Results are read either as printed strings
 * through TestHost.Items or as typed values through Value. An argument "@n.Out" wires an input to
 * output Out of the n-th step on the same host, counted from 1. Flags such as "!bake" and
 * "!menu=..." bake a result into the document or pick a menu item, as the later queries and
 * outputs show.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Rhino.Geometry;
using Rhino.Render;
using Xunit;

namespace IOComponents.Tests
{
  public class RenderTests
  {
    /// <summary>
    /// Matches the output by its full Name only, while TestHost.Items also accepts a nickname.
    /// AllData(true) drops nulls, and Single throws unless exactly one item of type T remains, so a
    /// step that outputs nothing or several items fails here.
    /// </summary>
    static T Value<T>(IGH_DocumentObject step, string output) =>
      ((IGH_Component)step).Params.Output.First(p => p.Name == output).VolatileData.AllData(true).OfType<T>().Single();

    static Vector3d Vector(IGH_DocumentObject step, string output) => Value<GH_Vector>(step, output).Value;

    static string Write(string name, string text)
    {
      // Each call gets its own new temporary folder, so the tests that write red.rmtl more than
      // once never read each other's file.
      var file = Path.Combine(TestHost.TempFolder(), name);
      File.WriteAllText(file, text);
      return file;
    }

    static string Picture()
    {
      var file = Path.Combine(TestHost.TempFolder(), "wood.png");
      // A blank 120 by 60 pixel PNG. Only its size and resolution matter, and the file name wood
      // becomes the material name.
      using (var bitmap = new Bitmap(120, 60)) bitmap.Save(file, ImageFormat.Png);
      return file;
    }

    /// <summary>
    /// Material XML with a name, two tags separated by a semicolon, a red diffuse colour and one
    /// child texture in the bump slot. The import, environment and texture-query tests all reuse
    /// it.
    /// </summary>
    const string Rmtl = "<material name='Red Plastic' tags='plastic;red'><field name='diffuse' type='color'>1,0,0,1</field>" +
                        "<texture slot='bump-texture' name='Dimples'><field name='filename' type='string'>d.png</field></texture></material>";

    [Fact]
    public void DirectionalLightBuildsOneAndRejectsAZeroDirection()
    {
      var host = TestHost.Create();
      // E=false shows in the printed item as "(off)".
      var light = host.RunStep("D-Light", "L={0,0,10}", "D={1,1,-1}", "E=false", "C=255,0,0", "I=2");
      Assert.Equal(new[] { "WorldDirectional light at {0,0,10} towards {1,1,-1} (off)" }, TestHost.Items(light, "Dl"));
      // The directional light keeps I=2 as an Intensity of 2, whereas the point light and the
      // edited light below expect it multiplied by 1000.
      Assert.Equal(2, Value<GH_Light>(light, "Directional Light").Value.Intensity);

      // Only D is given, so the zero vector alone must raise the error.
      var zero = host.RunStep("D-Light", "D={0,0,0}");
      Assert.Contains("Direction is invalid", TestHost.Messages(zero, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void PointLightTakesShadowIntensityAsAPercentageAndRejectsAnUnknownFalloff()
    {
      var host = TestHost.Create();
      var light = host.RunStep("Point Light", "L={1,2,3}", "E=true", "C=255,255,255", "I=2", "Si=150", "F=1");
      var value = Value<GH_Light>(light, "Point Light").Value;
      // Si=150 is read as a percentage and capped at 1.0, and I=2 becomes an Intensity of 2000.
      Assert.Equal((LightStyle.WorldPoint, 1.0, 2000.0), (value.LightStyle, value.ShadowIntensity, value.Intensity));

      // The inputs match the line above except F=7, a falloff number the component refuses.
      var bad = host.RunStep("Point Light", "L={1,2,3}", "E=true", "C=255,255,255", "I=2", "Si=50", "F=7");
      Assert.Contains("'7' is not a valid falloff value", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void SpotlightAimsAtATargetGivenWithoutALocation()
    {
      var host = TestHost.Create();
      // With only T set, the step still outputs the target as given.
      var alone = host.RunStep("Spotlight", "T={5,0,0}");
      Assert.Equal(new[] { "{5,0,0}" }, TestHost.Items(alone, "Target"));
      var aimed = host.RunStep("Spotlight", "L={0,0,10}", "T={5,0,0}", "A=30");
      // Direction is target minus location, {5,0,0} - {0,0,10} = {5,0,-10}, and is not normalised.
      // A=30 is taken in degrees and reads back as π/6 radians.
      Assert.Equal(new Vector3d(5, 0, -10), Value<GH_Light>(aimed, "Spotlight").Value.Direction);
      Assert.Equal(Math.PI / 6, Value<GH_Light>(aimed, "Spotlight").Value.SpotAngleRadians, 9);
    }

    [Fact]
    public void RectangularLightKeepsItsRotationWhenResizedAndRejectsAnUnknownFalloff()
    {
      var host = TestHost.Create();
      // The plane's X axis is world Y, so the rectangle is turned 90° about Z.
      host.RunStep("Rectangular Light", "P=Plane {0,0,3} {0,1,0} {-1,0,0}", "L=4", "W=2");
      // Step 1's light is fed back in and only L changes, so W=2 and the plane must survive the
      // edit.
      var resized = host.RunStep("Rectangular Light", "Rl=@1.Rl", "L=6");
      Assert.True((Value<GH_Plane>(resized, "Plane").Value.XAxis - Vector3d.YAxis).IsTiny(1e-9));
      Assert.Equal(new[] { "6", "2" }, TestHost.Items(resized, "Length").Concat(TestHost.Items(resized, "Width")));

      // Every other attribute is valid, so the falloff 5 is the only error.
      var bad = host.RunStep("Rectangular Light", "Rl=@1.Rl", "E=true", "C=255,255,255", "I=1", "Si=1", "F=5");
      Assert.Contains("'5' is not a valid falloff value", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void LinearLightIsAWorldLinearLightAndRejectsAnInvalidLine()
    {
      var host = TestHost.Create();
      var light = host.RunStep("Linear Light", "L=Line {0,0,3} {5,0,3}");
      // The printed direction is end minus start: {5,0,3} - {0,0,3} = {5,0,0}.
      Assert.Equal(new[] { "WorldLinear light at {0,0,3} towards {5,0,0}" }, TestHost.Items(light, "Ll"));
      // A zero-length line, whose start equals its end, must be rejected.
      var bad = host.RunStep("Linear Light", "L=Line {0,0,3} {0,0,3}");
      Assert.Contains("Line is invalid", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void LightAttributesEditACopyOfTheLight()
    {
      var host = TestHost.Create();
      var source = host.RunStep("D-Light", "L={0,0,10}");
      var edited = host.RunStep("Light", "L=@1.Dl", "E=false", "I=3", "F=2");
      Assert.Equal(new[] { "False", "3", "2" }, new[] { "E", "I", "F" }.SelectMany(x => TestHost.Items(edited, x)));
      Assert.Equal(3000, Value<GH_Light>(edited, "Light").Value.Intensity);
      // Read again after the edit, step 1's light is still enabled with Intensity 1.0, so the
      // Light component changed a copy.
      var original = Value<GH_Light>(source, "Directional Light").Value;
      Assert.Equal((true, 1.0), (original.IsEnabled, original.Intensity));

      // With no light input nothing is output, even though E is set.
      var missing = host.RunStep("Light", "E=false");
      Assert.Empty(TestHost.Items(missing, "Light"));
    }

    [Fact]
    public void ModelMaterialNamesAShaderAndAsksForAName()
    {
      var host = TestHost.Create();
      var red = host.RunStep("Material", "N=Red", "S=255,0,0");
      Assert.Equal(new[] { "Model Render Material: Red", "Red", "Basic Material (diffuse 255,0,0)" }, new[] { "M", "N", "S" }.SelectMany(x => TestHost.Items(red, x)));

      // Without N, the step outputs no material and warns instead.
      var unnamed = host.RunStep("Material", "S=0,0,255");
      Assert.Empty(TestHost.Items(unnamed, "Material"));
      Assert.Contains(TestHost.Messages(unnamed, GH_RuntimeMessageLevel.Warning), m => m.StartsWith("Assign a 'Name'"));
      // A leading space makes the name invalid, and the error quotes the name as given.
      var bad = host.RunStep("Material", "N= Red");
      Assert.Contains("' Red' is not a valid material name.", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
      // A baked material is found by its name.
      host.RunStep("Material", "N=Blue", "S=0,0,255", "!bake");
      // A new Materials query filtered by N=Blue finds the material baked on the line above.
      Assert.Equal(new[] { "Model Render Material: Blue" }, TestHost.Items(host.RunStep("Materials", "N=Blue"), "Materials"));
    }

    [Fact]
    public void ImportModelMaterialReadsAMaterialFileOrMakesAPictureMaterial()
    {
      var host = TestHost.Create();
      var file = host.RunStep("I-Material", "F=" + Write("red.rmtl", Rmtl));
      var material = Value<ModelRenderMaterial>(file, "Material");
      // The name, the first child texture and the tags come from the XML. The tags "plastic;red"
      // read back joined by a comma and a space.
      Assert.Equal(("Red Plastic", "Dimples", "plastic, red"), (material.Name.ToString(), material.RenderMaterial.FirstChild.Name, material.Tags.ToString()));

      var png = Picture();
      // The PNG becomes a Picture Material named after the file, with the image in its
      // bitmap-texture slot.
      var picture = Value<ModelRenderMaterial>(host.RunStep("I-Material", "F=" + png), "Material").RenderMaterial;
      Assert.Equal(("Picture Material", "wood", "bitmap-texture"), (picture.TypeName, picture.Name, picture.FirstChild.ChildSlotName));
      Assert.True(picture.FirstChild.Fields.TryGetValue("rdk-texture-size", out Vector3d size));
      // The texture width is pixels over dots per inch, which gives inches, times 0.0254 metres
      // per inch. At 96 dpi that is 120 / 96 × 0.0254 = 0.03175. The resolution is read back from
      // the saved file.
      using (var image = Image.FromFile(png)) Assert.Equal(120 / image.HorizontalResolution * 0.0254, size.X, 9);
      // An .hdr file holding only its header line is also accepted, named sky after the file.
      var hdr = host.RunStep("I-Material", "F=" + Write("sky.hdr", "#?RADIANCE\n"));
      Assert.Equal("sky", Value<ModelRenderMaterial>(hdr, "Material").RenderMaterial.Name);

      // This path is never created, so the component must report a missing file.
      var missing = host.RunStep("I-Material", "F=" + Path.Combine(TestHost.TempFolder(), "none.rmtl"));
      Assert.Contains(TestHost.Messages(missing, GH_RuntimeMessageLevel.Error), m => m.EndsWith("file is missing."));
    }

    [Fact]
    public void ImportModelEnvironmentReadsAnEnvironmentFileOnly()
    {
      var host = TestHost.Create();
      var sky = host.RunStep("I-Environment", "F=" + Write("sky.renv", "<environment name='Evening'><field name='background-color' type='color'>1,0.5,0,1</field></environment>"));
      Assert.Equal(new[] { "Model Render Environment: Evening" }, TestHost.Items(sky, "Environment"));
      // The environment importer refuses a material file.
      var wrong = host.RunStep("I-Environment", "F=" + Write("red.rmtl", Rmtl));
      Assert.Contains(TestHost.Messages(wrong, GH_RuntimeMessageLevel.Error), m => m.EndsWith("is not a valid render environment file."));
    }

    [Fact]
    public void BasicEnvironmentFromANameEditsACopyAndRejectsAnUnknownProjection()
    {
      var host = TestHost.Create();
      // A name alone makes an environment, without any warning.
      var named = host.RunStep("Basic Environment", "N=Sky");
      Assert.Equal(new[] { "Model Render Environment: Sky" }, TestHost.Items(named, "Environment"));
      Assert.Empty(TestHost.Messages(named, GH_RuntimeMessageLevel.Warning));

      // Step 2: P=9 is accepted, and the assert below shows it stored as hemispherical.
      var source = host.RunStep("Basic Environment", "N=Sky", "Bc=0,0,255", "P=9");
      // Step 3 edits step 2's environment. Bc comes through unchanged and only P becomes 3.
      var edited = host.RunStep("Basic Environment", "Ev=@2.Ev", "P=3");
      Assert.Equal(new[] { "0,0,255", "3" }, TestHost.Items(edited, "Bc").Concat(TestHost.Items(edited, "P")));
      // Step 2 still reports P=9 after step 3 ran, so the edit worked on a copy.
      Assert.Equal(new[] { "9" }, TestHost.Items(source, "P"));
      Assert.Equal("hemispherical", Value<ModelRenderEnvironment>(source, "Environment").GetFieldValue<string>("background-projection"));

      // P=12 is outside the accepted projection numbers.
      var bad = host.RunStep("Basic Environment", "N=Sky", "P=12");
      Assert.Contains("Background projection type is not valid", TestHost.Messages(bad, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void SkylightTakesAnEnvironment()
    {
      var host = TestHost.Create();
      host.RunStep("Basic Environment", "N=Sky");
      var skylight = host.RunStep("Skylight", "E=true", "Ce=true", "Ev=@1.Ev");
      // The printed skylight names the environment made in step 1.
      Assert.Equal(new[] { "Model Render Skylight: Skylight on with its own environment (Sky)" }, TestHost.Items(skylight, "Skylight"));
    }

    [Fact]
    public void SunDirectionFollowsDateTimeAndPlaceOrAzimuthAndAltitude()
    {
      var host = TestHost.Create();
      // Greenwich at the March equinox, noon UTC: the sun is about 2° east of south, 38.5° high.
      var sun = host.RunStep("Sun", "Dt=2000-03-20 12:00", "Ds=false", "Dsm=0", "Tz=0", "La=51.48", "Lo=0");
      var at = Value<ModelRenderSun>(sun, "Sun");
      // Precision 0 rounds both sides to whole degrees, so 177.6 and 38.6 stand for 178 and 39.
      Assert.Equal(177.6, at.Azimuth.Value, 0);
      Assert.Equal(38.6, at.Altitude.Value, 0);
      // D=1 makes Direction a unit vector pointing down from the sun. Its Z is therefore -sin
      // 38.57° ≈ -0.62, checked to two decimals.
      var direction = Vector(host.RunStep("S-Preview", "S=@1.S", "D=1", "!menu=Direction"), "Direction");
      Assert.Equal(-Math.Sin(Rhino.RhinoMath.ToRadians(38.57)), direction.Z, 2);

      // Manual: due east on the horizon, with north along Y, lights towards -X.
      host.RunStep("Sun (Manual Control)", "Az=90", "Al=0");
      // Step 3 is the manual sun. Azimuth 90° with north along +Y is +X, and its light travels
      // towards -X.
      Assert.True((Vector(host.RunStep("S-Preview", "S=@3.S", "D=1", "!menu=Direction"), "Direction") - new Vector3d(-1, 0, 0)).IsTiny(1e-9));

      var north = host.RunStep("Sun", "N=30");
      // Only N is set, and the printed sun shows the north angle.
      Assert.Equal(new[] { "Model Render Sun: north 30°" }, TestHost.Items(north, "Sun"));
      var nan = host.RunStep("Sun (Manual Control)", "Al=NaN");
      // A NaN altitude is rejected with an error.
      Assert.Contains("Altitude value is invalid", TestHost.Messages(nan, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void SunPreviewDrawsTheSunOrTheMoon()
    {
      // output collects what the host prints, including the preview's draw calls.
      var host = TestHost.Create(out var output);
      // Near midnight the sun is below the horizon, in front of the default camera looking down.
      host.RunStep("Sun", "Dt=2024-01-25 23:30", "E=true", "Ds=false", "Dsm=0", "Tz=0", "La=51.48", "Lo=0");
      // D=10 makes the direction 10 long. The Moon menu item makes the preview draw the moon and
      // set the component message.
      var preview = host.RunStep("S-Preview", "S=@1.S", "D=10", "!preview", "!menu=Moon", "!menu=Direction");
      Assert.Contains("draw point ", output.ToString());
      // The preview draws a point and labels it with the time of the sun's date.
      Assert.Contains("draw text \"23:30\"", output.ToString());
      Assert.Equal("Moon", ((IGH_Component)preview).Message);

      // A sun with no manual setting is not under manual control: the moon is computed, not put opposite the sun.
      var sun = new ModelRenderSun.Attributes { Enabled = true, DateTime = new DateTime(2024, 1, 26, 0, 0, 0, DateTimeKind.Utc), Latitude = 51.48, Longitude = 0, North = 90 };
      // The wire from step 1 is removed and the hand-made sun set as persistent data. Expiring the
      // step then makes it solve again with that sun.
      var param = (Param_ModelContent)((IGH_Component)preview).Params.Input[0];
      param.RemoveAllSources();
      param.SetPersistentData(sun.ToModelData());
      preview.ExpireSolution(true);
      // The expected moon position uses the same instant, longitude 0 and latitude 51.48, and
      // becomes a light direction with north at 90, as the sun has.
      var (azimuth, altitude, _) = IOComponents.Rhinoceros.Render.Component_SunPreview.MoonHorizontalCoordinates(sun.DateTime.Value, 0, 51.48);
      // Dividing by D=10 brings the output back to unit length before the comparison within 1e-6.
      Assert.True((Vector(preview, "Direction") / 10 - Sun.LightDirection(azimuth, altitude, 90)).IsTiny(1e-6));
    }

    [Fact]
    public void MoonPositionAtAKnownFullMoon()
    {
      // Full moon on 2024-01-25 at 17:54 UTC: seen from Greenwich at midnight it stands near the
      // meridian, a little east of south, about 60° high (declination about +22°).
      var (azimuth, altitude, distance) = IOComponents.Rhinoceros.Render.Component_SunPreview.MoonHorizontalCoordinates(new DateTime(2024, 1, 26, 0, 0, 0, DateTimeKind.Utc), 0, 51.48);
      // This overload takes an absolute tolerance: 167 ± 3° for azimuth and 60.5 ± 3° for
      // altitude.
      Assert.Equal(167, azimuth, 3.0);
      Assert.Equal(60.5, altitude, 3.0);
      // The bounds span the moon's nearest to farthest distance from Earth, in metres.
      Assert.InRange(distance, 356e6, 407e6);
    }

    [Fact]
    public void MaterialAndTextureQueriesFindNestedContentAndFollowTheDocument()
    {
      var host = TestHost.Create();
      // Run before anything is baked, the query lists only Default.
      var materials = host.RunStep("Materials");
      Assert.Equal(new[] { "Model Render Material: Default" }, TestHost.Items(materials, "Materials"));
      host.RunStep("I-Material", "F=" + Picture(), "!bake");
      host.RunStep("I-Material", "F=" + Write("red.rmtl", Rmtl), "!bake");
      // The same step now also lists both bakes, so it follows the document. Substring(23) cuts
      // the 23-character prefix "Model Render Material: ".
      Assert.Equal(new[] { "Default", "wood", "Red Plastic" }, TestHost.Items(materials, "Materials").Select(x => x.Substring(23)));
      var textures = host.RunStep("Textures");
      // Texture items are named material::texture. The picture material's texture is also named
      // wood.
      Assert.Equal(new[] { "Model Render Texture: wood::wood", "Model Render Texture: Red Plastic::Dimples" }, TestHost.Items(textures, "Textures"));
      // d* matches Dimples but not wood, so letter case is ignored.
      var filtered = host.RunStep("Textures", "N=d*");
      Assert.Equal(new[] { "Model Render Texture: Red Plastic::Dimples" }, TestHost.Items(filtered, "Textures"));
      // Each of three child textures is listed once.
      host.RunStep("I-Material", "F=" + Write("three.rmtl", "<material name='Three'><texture slot='a' name='a'/><texture slot='b' name='b'/><texture slot='c' name='c'/></material>"), "!bake");
      // Skip(2) passes wood and Dimples, and Substring(22) cuts the 22 characters of "Model Render
      // Texture: ".
      Assert.Equal(new[] { "Three::a", "Three::b", "Three::c" }, TestHost.Items(host.RunStep("Textures"), "Textures").Skip(2).Select(x => x.Substring(22)));
    }

    [Fact]
    public void EnvironmentQueryListsBakedEnvironmentsByName()
    {
      var host = TestHost.Create();
      // Created before the bake, this step still lists the baked Sky afterwards.
      var environments = host.RunStep("Environments");
      host.RunStep("Basic Environment", "N=Sky", "Bc=0,0,255", "!bake");
      Assert.Equal(new[] { "Model Render Environment: Sky" }, TestHost.Items(environments, "Environments"));
      // A name matching nothing gives an empty list and no error.
      Assert.Empty(TestHost.Items(host.RunStep("Environments", "N=Fog"), "Environments"));
    }

    [Fact]
    public void LightQueryListsLightsByStyleAndName()
    {
      var host = TestHost.Create();
      var lights = host.RunStep("Lights", "!menu=Point Light");
      host.RunStep("D-Light", "L={0,0,10}", "!bake");
      host.RunStep("Point Light", "L={1,2,3}", "!bake");
      host.RunStep("Point Light", "L={4,5,6}", "!bake");
      // The first output holds all three baked lights, of both styles.
      Assert.Equal(3, TestHost.Items(lights, "Lights").Count);
      // Output[1] holds only the point lights, the style picked in the menu, in the order they
      // were baked.
      Assert.Equal(new[] { "{1,2,3}", "{4,5,6}" }, ((IGH_Component)lights).Params.Output[1].VolatileData.AllData(true)
        .Cast<Grasshopper.Rhinoceros.Model.ModelObject>().Select(x => ((GH_Light)x.Geometry).Value.Location.ToString()));
      Assert.Empty(TestHost.Items(host.RunStep("Lights", "N=Key"), "Lights"));
    }

    [Fact]
    public void RenderOptionsGiveTheDocumentSunAndSkylight()
    {
      var host = TestHost.Create();
      // The document's sun is changed directly, not through a component.
      var sun = host.RhinoDocument.RenderSettings.Sun;
      sun.ManualControl = true;
      sun.Azimuth = 200;
      var render = host.RunStep("Query Render Options");
      Assert.Contains("manual", TestHost.Items(render, "Sun").Single());
      Assert.Equal(new[] { "Model Render Skylight: Skylight off" }, TestHost.Items(render, "Skylight"));
      sun.Altitude = 20;
      // The altitude was set after the step ran, yet its Sun output shows it, so the step follows
      // the document's render settings.
      Assert.EndsWith("azimuth 200° altitude 20°", TestHost.Items(render, "Sun").Single());
    }
  }
}
