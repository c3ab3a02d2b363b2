using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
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

      var flat = host.RunStep("Directory", "D=" + root, "M=5", "N=*.txt");
      Assert.Equal(new[] { root + "/" }, TestHost.Items(flat, "Directory"));
      Assert.Equal(new[] { Path.Combine(root, "x.txt"), Path.Combine(root, "a", "b", "z.txt") }, TestHost.Items(flat, "Files"));

      var grafted = host.RunStep("Directory", "D=" + root, "M=5", "!menu=Graft by directory");
      var files = ((IGH_Component)grafted).Params.Output[2].VolatileData;
      Assert.Equal(new[] { "{0;0}", "{0;0;0;0}" }, files.Paths.Select(p => p.ToString()));
      Assert.Equal(new[] { "{0;0}" }, ((IGH_Component)grafted).Params.Output[0].VolatileData.Paths.Select(p => p.ToString()));

      var missing = host.RunStep("Directory", "D=" + Path.Combine(root, "none"));
      Assert.Contains(TestHost.Messages(missing, GH_RuntimeMessageLevel.Warning), m => m.EndsWith("doesn't exist."));
    }

    /// <summary>A component of the plug-in's own kind that records what it reads.</summary>
    class Probe : ZuiComponent
    {
      static readonly ParamDefinition[] inputs =
      {
        new ParamDefinition(new Param_Number { Name = "Required", NickName = "R" }),
        new ParamDefinition(new Param_Integer { Name = "Count", NickName = "C", Optional = true }, ParamRelevance.Primary),
        new ParamDefinition(new Param_Integer { Name = "Kind", NickName = "K", Optional = true }, ParamRelevance.Secondary),
      };
      static readonly ParamDefinition[] outputs =
      {
        new ParamDefinition(new Param_Number { Name = "Value", NickName = "V" }),
        new ParamDefinition(new Param_String { Name = "Day", NickName = "D" }, ParamRelevance.Secondary),
      };

      public Probe() : base("Probe", "Probe", "Reads its inputs", "Test", "Test") { }
      protected override ParamDefinition[] Inputs => inputs;
      protected override ParamDefinition[] Outputs => outputs;
      public override Guid ComponentGuid => new Guid("{0E5B1C1A-6A0B-4C1E-9C55-3E7B0E5A9F01}");

      public List<string> Log { get; } = new List<string>();

      protected override void SolveInstance(IGH_DataAccess DA)
      {
        var ok = TryGetData(DA, "Required", out double? required);
        Log.Add($"required {ok} {required}");
        if (!ok) return;
        Log.Add($"count {TryGetData(DA, "Count", out int? count)} {count?.ToString() ?? "null"}");
        Log.Add($"kind {TryGetData(DA, "Kind", out DayOfWeek? kind)} {kind?.ToString() ?? "null"}");
        TrySetData(DA, "Value", () => required);
        TrySetData(DA, "Day", () => { Log.Add("day output asked"); return kind; });
      }
    }

    [Fact]
    public void AbsentEmptyAndFailingInputs()
    {
      var host = TestHost.Create();
      var probe = new Probe();
      host.RunStep(probe, "R=2");
      // Count is shown but empty, Kind is not shown: both read as absent, and the hidden Day
      // output's value is never asked for.
      Assert.Equal(new[] { "required True 2", "count True null", "kind True null" }, probe.Log);

      probe.Log.Clear();
      host.RunStep(probe = new Probe(), "R=abc");
      Assert.Equal(new[] { "required False " }, probe.Log);
      Assert.NotEmpty(TestHost.Messages(probe.Params.Input[0], GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void IntegersConvertToEnumsAndEnumsGoOutAsIntegers()
    {
      var host = TestHost.Create();
      var probe = new Probe();
      host.RunStep(probe, "R=1", "Kind=3", "!menu=Day");
      Assert.Contains("kind True Wednesday", probe.Log);
      Assert.Contains("day output asked", probe.Log);
      Assert.Equal(new[] { "3" }, TestHost.Items(probe, "Day"));
    }

    [Fact]
    public void ShownParametersFollowTheirRelevanceAndAreKeptThroughWriteAndRead()
    {
      var probe = new Probe();
      Assert.Equal(new[] { "Required", "Count" }, probe.Params.Input.Select(p => p.Name));
      Assert.Equal(new[] { "Value" }, probe.Params.Output.Select(p => p.Name));
      Assert.False(probe.CanRemoveParameter(GH_ParameterSide.Input, 0));
      Assert.True(probe.CanRemoveParameter(GH_ParameterSide.Input, 1));
      Assert.True(probe.CanInsertParameter(GH_ParameterSide.Input, 2));
      Assert.Equal("Kind", probe.CreateParameter(GH_ParameterSide.Input, 2).Name);

      var host = TestHost.Create();
      host.RunStep(probe, "R=1", "Kind=1", "!menu=Count");
      Assert.Equal(new[] { "Required", "Kind" }, probe.Params.Input.Select(p => p.Name));

      var archive = new GH_Archive();
      probe.Write(archive.Root);
      var copy = new Probe();
      Assert.True(archive.Deserialize_Binary(archive.Serialize_Binary()));
      copy.Read(archive.Root);
      Assert.Equal(new[] { "Required", "Kind" }, copy.Params.Input.Select(p => p.Name));
      Assert.Equal(new[] { "Value" }, copy.Params.Output.Select(p => p.Name));
    }
  }
}
