/*
 * Exercises the annotation components through TestHost, which runs each step by its full name or
 * nickname with "Input=value" assignments and returns that step's output items as display strings
 * and its runtime messages. Steps run on the same host can chain: "@n.X" names output X of the
 * n-th step run on that host, counting from 1. Each test asserts on the printed items, or on
 * error, warning and remark text, so changes to how a component formats its output or words a
 * message will break these tests.
 */
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace IOComponents.Tests
{
  public class AnnotationsTests
  {
    /// <summary>
    /// Messages are turned into arrays so that Assert.Contains compares whole message strings
    /// rather than substrings.
    /// </summary>
    static string[] Errors(IGH_DocumentObject step) => TestHost.Messages(step, GH_RuntimeMessageLevel.Error).ToArray();
    static string[] Warnings(IGH_DocumentObject step) => TestHost.Messages(step, GH_RuntimeMessageLevel.Warning).ToArray();

    [Fact]
    public void AlignedDimensionMeasuresBetweenThePointsAndStopsOnCoincidentOnes()
    {
      var host = TestHost.Create();
      // The "<>" in T stands for the measured value: the points are 10 apart, so the text reads
      // "10.00 mm", with two decimals.
      var step = host.RunStep("Aligned Dimension", "A={0,0,0}", "B={10,0,0}", "O=3", "T=<> mm");
      Assert.Equal(new[] { "Linear Dimension \"10.00 mm\" {0,0,0}" }, TestHost.Items(step, "D"));
      Assert.Equal(new[] { "3" }, TestHost.Items(step, "O"));
      // A new style alone keeps the dimension's own text.
      Assert.Equal(new[] { "Linear Dimension \"10.00 mm\" {0,0,0} (Plain)" }, TestHost.Items(host.RunStep("DimAligned", "D=@1.D", "As=Plain"), "D"));
      // Coincident points give no dimension at all, not an empty or zero-length one.
      Assert.Empty(TestHost.Items(host.RunStep("DimAligned", "A={1,1,0}", "B={1,1,0}"), "D"));
    }

    [Fact]
    public void AngleDimensionFromArcTakesTheArcAndItsOffset()
    {
      // The three points lie on a circle of radius 5 about the origin, from +X to -X, so the arc
      // spans 180 degrees.
      var step = TestHost.Create().RunStep("Angle Dimension (Arc)", "A=Arc {5,0,0} {0,5,0} {-5,0,0}", "O=2");
      Assert.Equal(new[] { "Angular Dimension \"180.00 deg\" {0,0,0}" }, TestHost.Items(step, "D"));
      Assert.Equal(new[] { "2" }, TestHost.Items(step, "O"));
    }

    [Fact]
    public void AngleDimensionFromLinesMeetsAtTheirCrossingAndRefusesParallelLines()
    {
      var host = TestHost.Create();
      // One line runs along X and the other along Y, both from the origin, so they meet there at
      // 90 degrees.
      var step = host.RunStep("Angle Dimension (Lines)", "A=Line {0,0,0} {10,0,0}", "B=Line {0,0,0} {0,10,0}");
      Assert.Equal(new[] { "Angular Dimension \"90.00 deg\" {0,0,0}" }, TestHost.Items(step, "D"));
      // The lines y=0 and y=5 never cross, so no vertex exists and the step reports an error
      // instead.
      var parallel = host.RunStep("DimAngle-L", "A=Line {0,0,0} {10,0,0}", "B=Line {0,5,0} {10,5,0}");
      Assert.Contains("Input lines should not be parallel.", Errors(parallel));
    }

    [Fact]
    public void AngleDimensionFromPointsGivesItsPointsBack()
    {
      var step = TestHost.Create().RunStep("Angle Dimension (Points)", "C={0,0,0}", "A={10,0,0}", "B={0,10,0}");
      Assert.Equal(new[] { "Angular Dimension \"90.00 deg\" {0,0,0}" }, TestHost.Items(step, "D"));
      // A and B come back unchanged, in input order, while C is the vertex.
      Assert.Equal(new[] { "{10,0,0}" }, TestHost.Items(step, "A"));
      Assert.Equal(new[] { "{0,10,0}" }, TestHost.Items(step, "B"));
    }

    [Fact]
    public void LinearDimensionMeasuresAlongItsBaseLine()
    {
      var host = TestHost.Create();
      // Both points are projected onto the base line along X: A lands at x=0 and B at x=7. The
      // dimension therefore reads 7.00, and the output line is cut back to span 0 to 7. With no T
      // given, no unit suffix is added.
      var step = host.RunStep("Linear Dimension", "L=Line {0,0,0} {10,0,0}", "A={0,2,0}", "B={7,5,0}");
      Assert.Equal(new[] { "Linear Dimension \"7.00\" {0,0,0}" }, TestHost.Items(step, "D"));
      Assert.Equal(new[] { "Line {0,0,0} {7,0,0}" }, TestHost.Items(step, "L"));
      // A zero-length base line has no direction to measure along, so no dimension comes out.
      Assert.Empty(TestHost.Items(host.RunStep("DimLinear", "L=Line {1,1,0} {1,1,0}"), "D"));
    }

    [Fact]
    public void OrdinateDimensionPutsAMissingLeaderPointOnTheMeasuredAxis()
    {
      // With D=1 the value is the point's y coordinate, 3. The missing leader point is placed at
      // {0,3,0}.
      var step = TestHost.Create().RunStep("Ordinate Dimension", "Fl={5,3,0}", "D=1");
      Assert.Equal(new[] { "Ordinate Dimension \"3.00\" {0,0,0}" }, TestHost.Items(step, "O"));
      Assert.Equal(new[] { "{0,3,0}" }, TestHost.Items(step, "Dimension Location"));
    }

    [Fact]
    public void RadialDimensionClampsItsTypeBetweenDiameterAndRadius()
    {
      var host = TestHost.Create();
      var diameter = host.RunStep("Radial Dimension", "C=Circle {0,0,0} {0,0,1} 5", "Cp={5,0,0}", "Dl={8,0,0}", "Dt=-1");
      Assert.StartsWith("Radial Dimension \"10.00\"", TestHost.Items(diameter, "R").Single());
      Assert.Equal(new[] { "3" }, TestHost.Items(diameter, "Dt"));
      var radius = host.RunStep("DimRadial", "C=Circle {0,0,0} {0,0,1} 5", "Cp={0,5,0}", "Dt=9");
      Assert.Equal(new[] { "4" }, TestHost.Items(radius, "Dt"));
      Assert.StartsWith("Radial Dimension \"5.00\"", TestHost.Items(radius, "R").Single());
    }

    [Fact]
    public void CentermarkFindsTheCenterOfACircle()
    {
      // The circle is centered at {1,2,0} with radius 4, so these are the center and radius at
      // parameter t=0.25.
      var step = TestHost.Create().RunStep("Centermark", "Cv=Circle {1,2,0} {0,0,1} 4", "t=0.25");
      Assert.Equal(new[] { "{1,2,0}" }, TestHost.Items(step, "Cp"));
      Assert.Equal(new[] { "4" }, TestHost.Items(step, "R"));
    }

    [Fact]
    public void CentermarkAndRadialDimensionPreviewTheirCircleDashedWhenSelected()
    {
      var host = TestHost.Create();
      // Each component is checked in turn, with a fresh writer for each one.
      foreach (var step in new[] { host.RunStep("Centermark", "Cv=Circle {1,2,0} {0,0,1} 4"), host.RunStep("DimRadial", "C=Circle {0,0,0} {0,0,1} 5", "Cp={5,0,0}") })
      {
        var output = new StringWriter();
        var args = new GH_PreviewArgs(new Rhino.Display.DisplayPipeline(new Rhino.Display.RhinoViewport(), output));
        ((IGH_PreviewObject)step).DrawViewportWires(args);
        // This check runs before selection, so the dashed pen must not appear in the first draw.
        Assert.DoesNotContain("pattern 15,15", output.ToString());
        step.Attributes.Selected = true;
        ((IGH_PreviewObject)step).DrawViewportWires(args);
        // The writer keeps the first draw's text, but the dashed grey pen can only come from the
        // second, selected draw.
        Assert.Contains("draw curve Circle", output.ToString());
        Assert.Contains("pen 105,105,105 2 pattern 15,15", output.ToString());
      }
    }

    [Fact]
    public void LeaderFollowsAPolylineAndCarriesItsText()
    {
      // The text sits at the polyline's first point, and the polyline comes back unchanged.
      var step = TestHost.Create().RunStep("Leader", "C=Polyline {0,0,0} {5,0,0} {5,3,0}", "T=Note");
      Assert.Equal(new[] { "Leader \"Note\" {0,0,0}" }, TestHost.Items(step, "L"));
      Assert.Equal(new[] { "Polyline {0,0,0} {5,0,0} {5,3,0}" }, TestHost.Items(step, "C"));
    }

    [Fact]
    public void TextEntityIsRebuiltByAStyleAlone()
    {
      var host = TestHost.Create();
      // The plane's origin {1,1,0} becomes the text position.
      var text = host.RunStep("Text Entity", "Tx=Hello", "P=Plane {1,1,0} {1,0,0} {0,1,0}");
      Assert.Equal(new[] { "Text \"Hello\" {1,1,0}" }, TestHost.Items(text, "T"));
      // Only As is given. The text and position come from step 1, and the style name is shown in
      // parentheses.
      var styled = host.RunStep("Text", "T=@1.T", "As=Notes");
      Assert.Equal(new[] { "Text \"Hello\" {1,1,0} (Notes)" }, TestHost.Items(styled, "T"));
    }

    [Fact]
    public void AnnotationDotNeedsALocation()
    {
      var host = TestHost.Create();
      var dot = host.RunStep("Annotation Dot", "L={1,2,3}", "T=Hi", "H=20");
      Assert.Equal(new[] { "TextDot \"Hi\" {1,2,3}" }, TestHost.Items(dot, "Ad"));
      Assert.Equal(new[] { "20" }, TestHost.Items(dot, "H"));
      // Without L the step warns instead of placing a dot.
      Assert.Contains(Warnings(host.RunStep("Dot", "T=Hi")), m => m.StartsWith("Assign a point to the 'Location' input"));
    }

    [Fact]
    public void AnnotationTextOverridesMapViewOrientedToInViewAndWarnOnDimensionWrapping()
    {
      var host = TestHost.Create();
      host.RunStep("Text", "Tx=one two three four");
      var text = host.RunStep("A-Text", "A=@1.T", "Vo=true", "L={2,2,5}", "Wt=true", "Ww=6");
      // With a wrap width of 6, the four words break into two lines. The printed position is
      // {2,2,0}.
      Assert.Equal(new[] { "Text \"one two\\nthree four\" {2,2,0}" }, TestHost.Items(text, "A"));
      Assert.Equal(new[] { "True" }, TestHost.Items(text, "Vo"));
      host.RunStep("DimAligned", "A={0,0,0}", "B={10,0,0}");
      // "<> cm" only changes the suffix: the value stays 10.00, with no unit conversion.
      var dimension = host.RunStep("A-Text", "A=@3.D", "T=<> cm", "L={5,5,0}", "Wt=true");
      Assert.Equal(new[] { "Linear Dimension \"10.00 cm\" {0,0,0}" }, TestHost.Items(dimension, "A"));
      // Vo=true is kept on text, but a dimension reports False. Wrap Text draws a warning on the
      // dimension.
      Assert.Equal(new[] { "False" }, TestHost.Items(dimension, "Vo"));
      Assert.Contains("'Wrap Text' is not supported on Aligned", Warnings(dimension));
    }

    [Fact]
    public void StyleOverridesAreKeptPerObject()
    {
      var host = TestHost.Create();
      host.RunStep("AS-Units", "Lr=1", "P=L=");
      host.RunStep("DimAligned", "A={0,0,0}", "B={10,0,0}", "As=Plain");
      var styled = host.RunStep("A-Style", "A=@2.D", "Ms=5", "Un=@1.U");
      // Length resolution 1 and prefix "L=" from step 1 turn the 10 unit length into "L=10.0".
      Assert.Equal(new[] { "Linear Dimension \"L=10.0\" {0,0,0} (Plain)" }, TestHost.Items(styled, "A"));
      var read = host.RunStep("A-Style", "A=@3.A");
      // Reading back the object made at step 3 gives the overrides that were set on it.
      Assert.Equal(new[] { "5" }, TestHost.Items(read, "Ms"));
      Assert.Equal(new[] { "Annotation Units Settings (LengthResolution 1, LengthPrefix L=)" }, TestHost.Items(read, "Un"));
      // The dimension from step 2 is left without the Ms override: the override belongs to the new
      // object.
      Assert.Empty(TestHost.Items(host.RunStep("A-Style", "A=@2.D"), "Ms"));
      // A point cannot be converted to an annotation, so this input is refused with an error.
      Assert.Contains("Data conversion failed from Point to Annotation.", Errors(host.RunStep("A-Style", "A={1,2,3}")));
    }

    [Fact]
    public void AnnotationStyleNeedsAValidName()
    {
      var host = TestHost.Create();
      host.RunStep("AS-Text", "Th=2.5");
      var style = host.RunStep("Annotation Style", "N=Mine", "Ms=2", "Te=@1.Te");
      Assert.Equal(new[] { "Model Annotation Style: Mine" }, TestHost.Items(style, "As"));
      Assert.Equal(new[] { "Annotation Text Settings (TextHeight 2.5)" }, TestHost.Items(style, "Te"));
      // The name has a leading space, which makes it invalid.
      Assert.Contains("' bad' is not a valid annotation style name.", Errors(host.RunStep("Annotation Style", "N= bad")));
    }

    [Fact]
    public void TextSettingsOfferMaskValuesZeroToTwoOnly()
    {
      var host = TestHost.Create();
      var text = host.RunStep("Annotation Text Settings", "M=2", "Mc=255,0,0", "F=DejaVu Serif");
      Assert.Equal(new[] { "2" }, TestHost.Items(text, "M"));
      Assert.Equal(new[] { "DejaVu Serif" }, TestHost.Items(text, "F"));
      // Mask values 0 to 2 are accepted here, and 3 is an error.
      Assert.Contains("'3' is not a valid mask colour source value", Errors(host.RunStep("AS-Text", "M=3")));
    }

    [Fact]
    public void DimensionSettingsRefuseTextLocationHorizontalToScreen()
    {
      var host = TestHost.Create();
      var dimension = host.RunStep("Annotation Dimension Settings", "Vo=true", "Tl=1", "S=,");
      Assert.Equal(new[] { "True" }, TestHost.Items(dimension, "Vo"));
      Assert.Equal(new[] { "," }, TestHost.Items(dimension, "S"));
      // Tl=1 is accepted, while Tl=2, HorizontalToScreen, is refused.
      Assert.Contains("'HorizontalToScreen' is not a valid text location value", Errors(host.RunStep("AS-Dimension", "Tl=2")));
    }

    [Fact]
    public void ArrowSettingsTakeArrowsByName()
    {
      var host = TestHost.Create();
      var arrows = host.RunStep("Annotation Arrow Settings", "A1=Dot", "S=2", "Fa=1");
      // Arrow 1 is given by name. Fa=1 is shown as ForceInside.
      Assert.Equal(new[] { "Annotation Arrow Settings (Arrow1 Dot, ArrowSize 2, FitArrow ForceInside)" }, TestHost.Items(arrows, "Ar"));
      Assert.Contains("'7' is not a valid fit arrow value", Errors(host.RunStep("AS-Arrows", "Fa=7")));
    }

    [Fact]
    public void UnitsSettingsWarnOnAnUnknownLengthUnitsFormat()
    {
      var host = TestHost.Create();
      Assert.Contains("'42' is not a valid length units format value", Warnings(host.RunStep("AS-Units", "Lu=42")));
    }

    [Fact]
    public void ToleranceSettingsKeepTheirEdits()
    {
      var host = TestHost.Create();
      host.RunStep("Annotation Tolerance Settings", "Tf=1", "Uv=0.1");
      // The edit starts from the step 1 settings, so Symmetrical (Tf=1) and the upper value 0.1
      // carry over. The negative height scale of -0.5 comes out as 0.
      var edited = host.RunStep("AS-Tolerance", "To=@1.To", "Hs=-0.5");
      Assert.Equal(new[] { "Annotation Tolerance Settings (ToleranceFormat Symmetrical, ToleranceUpperValue 0.1, ToleranceHeightScale 0)" }, TestHost.Items(edited, "To"));
      // Tf=9 is outside the known formats and draws a warning.
      Assert.Contains("'9' is not a valid tolerance format value", Warnings(host.RunStep("AS-Tolerance", "Tf=9")));
    }

    [Fact]
    public void LeaderSettingsClampTheLandingLength()
    {
      var host = TestHost.Create();
      // Ct=2 maps to Spline. The negative landing length of -2 becomes 0, and Vo=true maps to
      // InView.
      var leaders = host.RunStep("Annotation Leader Settings", "Ct=2", "Ll=-2", "Vo=true");
      Assert.Equal(new[] { "Annotation Leader Settings (CurveType Spline, LandingLength 0, TextOrientation InView)" }, TestHost.Items(leaders, "Le"));
      Assert.Contains("'7' is not a valid leader curve type value", Warnings(host.RunStep("AS-Leaders", "Ct=7")));
    }

    [Fact]
    public void EvaluateAnnotationTextReadsTheDocumentAndLeavesOtherFields()
    {
      var host = TestHost.Create();
      var attributes = new ObjectAttributes { Name = "Pin" };
      attributes.SetUserString("k", "value");
      // The point carries the name and the user text that the fields below read.
      var id = Rhino.RhinoDoc.ActiveDoc.Objects.AddPoint(new Point3d(1, 2, 3), attributes);
      host.RunStep("Text", $"Tx=%<ObjectName(\"{id}\")>% %<UserText(\"{id}\",\"k\")>% %<ModelUnits()>% %<Area(\"{id}\")>%");
      var step = host.RunStep("Evaluate", "A=@1.T");
      // Name, user text and model units are replaced by their values. The TextFields stub gives no
      // area for a point, so that field stays as written.
      Assert.Equal(new[] { $"Pin value Millimeters %<Area(\"{id}\")>%" }, TestHost.Items(step, "T"));
      // A point is not an annotation, so Evaluate reports an error.
      Assert.Contains("'{0,0,0}' is not a valid annotation type.", Errors(host.RunStep("Evaluate", "A={0,0,0}")));
    }

    [Fact]
    public void ModelFontApproximatesFacesAndChecksItsValues()
    {
      var host = TestHost.Create();
      var bold = host.RunStep("Model Font", "Ff=DejaVu Sans", "W=7", "S=2");
      // Weight 7 with S=2 prints as the "Bold Italic" face.
      Assert.Equal(new[] { "DejaVu Sans Bold Italic" }, TestHost.Items(bold, "F"));
      // Weight 1 has no matching face for this family, which gives a remark, not an error.
      Assert.Contains(TestHost.Messages(host.RunStep("Font", "Ff=DejaVu Sans", "W=1"), GH_RuntimeMessageLevel.Remark), m => m.StartsWith("There is no 'DejaVu Sans' font"));
      Assert.Contains("There is no font installed under Family Name 'No Such Font'.", Warnings(host.RunStep("Font", "Ff=No Such Font")));
      Assert.Contains("'12' is not a valid font weight value.", Errors(host.RunStep("Font", "Ff=DejaVu Sans", "W=12")));
    }

    [Fact]
    public void DegenerateCurvesGiveMessages()
    {
      var host = TestHost.Create();
      // A zero-length curve has no center or radius, so both components give an error.
      Assert.Contains("Curve is too short or invalid.", Errors(host.RunStep("DimRadial", "C=Line {0,0,0} {0,0,0}")));
      Assert.Contains("Curve is too short or invalid.", Errors(host.RunStep("Centermark", "Cv=Line {0,0,0} {0,0,0}")));
      var straight = host.RunStep("Centermark", "Cv=Line {0,0,0} {1,0,0}", "t=0.5");
      // A straight line has no curvature, so at t=0.5 the step warns and the radius comes out as
      // Infinity.
      Assert.Contains("Radius is infinite at: 0.5", Warnings(straight));
      Assert.Equal(new[] { "Infinity" }, TestHost.Items(straight, "R"));
    }
  }
}
