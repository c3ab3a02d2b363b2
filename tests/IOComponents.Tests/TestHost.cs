using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;

// The host's document events and the console are shared by every test: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IOComponents.Tests
{
  /// <summary>The start program's host, loaded with the plug-in, as each test's program.</summary>
  static class TestHost
  {
    public static Run.Host Create(out StringWriter output)
    {
      output = new StringWriter();
      var host = new Run.Host(output);
      host.Load(typeof(IOComponents.Properties.ComponentsInfo).Assembly);
      return host;
    }

    public static Run.Host Create() => Create(out _);

    /// <summary>The items of an output, as the host prints them.</summary>
    public static List<string> Items(IGH_DocumentObject obj, string output)
    {
      var param = obj is IGH_Component c ? c.Params.Output.First(p => p.Name == output || p.NickName == output) : (IGH_Param)obj;
      return param.VolatileData.AllData(false).Select(x => x?.ToString()).ToList();
    }

    public static List<string> Messages(IGH_DocumentObject obj, GH_RuntimeMessageLevel level) => ((GH_ActiveObject)obj).AllRuntimeMessages.Where(m => m.Key == level).Select(m => m.Value).ToList();

    public static string TempFolder()
    {
      var folder = Path.Combine(Path.GetTempPath(), "iocomponents-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      return folder;
    }
  }
}
