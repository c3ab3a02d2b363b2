/*
 * Checks the data output and input components against a temporary file. Trees written under input
 * names come back as outputs with those names, and a missing source raises only a warning. The
 * file dialogs read their answers from standard input, so the class joins the Console collection.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using IOComponents.DataIO;
using Xunit;

namespace IOComponents.Tests
{
  [Collection("Console")]
  public class DataIOTests
  {
    [Fact]
    public void DataOutputWritesTreesThatDataInputReadsBack()
    {
      var file = Path.Combine(TestHost.TempFolder(), "data.ghdata");
      var coords = Path.Combine(TestHost.TempFolder(), "p.txt");
      File.WriteAllLines(coords, new[] { "1,2,3", "4,5,6" });
      var host = TestHost.Create();
      var input = Console.In;
      try
      {
        // The destination and source menu items open a file dialog, answered on standard input.
        Console.SetIn(new StringReader(file + "\n" + file + "\n"));
        host.RunStep("Coords", "F=" + coords);
        var writer = host.RunStep("Data Output", "A=@1.P", "B=@1.P", "!menu=Destination");
        // The message shows the file name without its extension.
        Assert.Equal("data", ((GH_Component)writer).Message);
        Assert.True(File.Exists(file));

        var reader = (GH_Component)host.RunStep("Data Input", "!menu=Source");
        // The first solution finds the stored trees, adds their outputs, and solves again.
        Assert.Equal(new[] { "A", "B" }, reader.Params.Output.Select(x => x.NickName));
        var output = reader.Params.Output[0];
        Assert.Equal(new[] { "{1,2,3}", "{4,5,6}" }, TestHost.Items(reader, "A"));
        // The points stay on the single branch {0}.
        Assert.Equal("{0}", output.VolatileData.Paths.Single().ToString());
      }
      finally { Console.SetIn(input); }
    }

    [Fact]
    public void DataInputWarnsAboutAMissingSource()
    {
      var host = TestHost.Create();
      var reader = (DataInputComponent)host.RunStep("Input");
      // No dialog is used here; the path is set directly to a file that was never created.
      reader.SourceFile = Path.Combine(TestHost.TempFolder(), "none.ghdata");
      reader.ExpireSolution(true);
      Assert.Contains(TestHost.Messages(reader, GH_RuntimeMessageLevel.Warning), m => m.StartsWith("Source file location doesn't exist"));
    }
  }
}
