using System.IO;
using Grasshopper.Kernel;
using Xunit;

namespace IOComponents.Tests
{
  public class ImportTests
  {
    [Fact]
    public void ImportCoordinatesReadsPointsFromTheChosenColumns()
    {
      var file = Path.Combine(TestHost.TempFolder(), "points.txt");
      File.WriteAllLines(file, new[] { "# x;y;z", "1;2;3", "  # indented comment", "4;;6", "7;8", "single", "" });
      var host = TestHost.Create();
      var step = host.RunStep("Import Coordinates", "F=" + file, "S=;", "C=#", "X=2", "Z=0");
      // Swapped columns, an empty Y that reads 0, a short row that reads 0, and the row without
      // the separator dropped.
      Assert.Equal(new[] { "{3,2,1}", "{6,0,4}", "{0,8,7}" }, TestHost.Items(step, "Points"));
    }

    [Fact]
    public void ImportCoordinatesReportsAMissingFileAndAnEmptySeparator()
    {
      var host = TestHost.Create();
      var missing = host.RunStep("Coords", "F=" + Path.Combine(TestHost.TempFolder(), "none.txt"));
      Assert.Contains(TestHost.Messages(missing, GH_RuntimeMessageLevel.Error), m => m.StartsWith("Error while parsing file:"));
      Assert.Empty(TestHost.Items(missing, "P"));

      var file = Path.Combine(TestHost.TempFolder(), "points.txt");
      File.WriteAllText(file, "1,2,3");
      var empty = host.RunStep("Coords", "F=" + file, "S=");
      Assert.Contains("Separator may not be zero-length", TestHost.Messages(empty, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ImportShpGivesPointsAndCurvesAndNamesAMissingCompanion()
    {
      var folder = TestHost.TempFolder();
      var shp = ShapefileWriter.Write(folder, "sample",
        ShapefileWriter.Point(IOComponents.ImporterSHP.ShapeType.Point, 1.5, -2),
        ShapefileWriter.Parts(IOComponents.ImporterSHP.ShapeType.PolyLine, new[] { new[] { 0d, 0, 10, 0, 10, 5 } }));
      var host = TestHost.Create();
      var step = host.RunStep("SHP", "F=" + shp);
      Assert.Equal(new[] { "{1.5,-2,0}" }, TestHost.Items(step, "Points"));
      Assert.Equal(new[] { "Polyline {0,0,0} {10,0,0} {10,5,0}" }, TestHost.Items(step, "Curves"));

      File.Delete(Path.ChangeExtension(shp, ".dbf"));
      var missing = host.RunStep("SHP", "F=" + shp);
      Assert.Contains("The *.DBF file for the sample project is missing", TestHost.Messages(missing, GH_RuntimeMessageLevel.Error));
    }
  }
}
