/*
 * Builds a small folder tree in a temporary folder and runs the Directory component over it. The
 * tests check a flat listing filtered by name, a listing grafted by folder, and the warning for a
 * folder that does not exist.
 */
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Xunit;

namespace IOComponents.Tests
{
  public class ZuiComponentTests
  {
    [Fact]
    public void QueryDirectoryListsFlatOrGraftedAndWarnsOnAMissingFolder()
    {
      var root = TestHost.TempFolder();
      Directory.CreateDirectory(Path.Combine(root, "a", "b"));
      File.WriteAllText(Path.Combine(root, "x.txt"), "");
      File.WriteAllText(Path.Combine(root, "a", "b", "z.txt"), "");
      File.WriteAllText(Path.Combine(root, "a", "b", "skip.md"), "");
      var host = TestHost.Create();

      // *.txt leaves out skip.md, and z.txt, two folders down, is still listed with M=5.
      var flat = host.RunStep("Directory", "D=" + root, "M=5", "N=*.txt");
      // The directory item ends with a forward slash.
      Assert.Equal(new[] { root + "/" }, TestHost.Items(flat, "Directory"));
      Assert.Equal(new[] { Path.Combine(root, "x.txt"), Path.Combine(root, "a", "b", "z.txt") }, TestHost.Items(flat, "Files"));

      var grafted = host.RunStep("Directory", "D=" + root, "M=5", "!menu=Graft by directory");
      var files = ((IGH_Component)grafted).Params.Output[2].VolatileData;
      // Root files sit under {0;0} and the files in a/b two levels deeper, under {0;0;0;0}. Folder
      // a holds no files and gets no branch.
      Assert.Equal(new[] { "{0;0}", "{0;0;0;0}" }, files.Paths.Select(p => p.ToString()));
      Assert.Equal(new[] { "{0;0}" }, ((IGH_Component)grafted).Params.Output[0].VolatileData.Paths.Select(p => p.ToString()));

      var missing = host.RunStep("Directory", "D=" + Path.Combine(root, "none"));
      Assert.Contains(TestHost.Messages(missing, GH_RuntimeMessageLevel.Warning), m => m.EndsWith("doesn't exist."));
    }
  }
}
