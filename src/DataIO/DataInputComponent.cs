/*
 * Reads a data file into a variable set of tree outputs and keeps those outputs in step with the
 * file on disk. The chosen path lives in SourceFile, whose setter replaces the file watcher. A
 * change on disk schedules a solution after DelayOnSourceChange, and the scheduled callback
 * expires the component. SolveInstance hands the file bytes to the interop's ReadData and either
 * fills each output or, when the number of returned names differs from the output count, stores
 * that number in _outputCount and schedules TopologyAdjustment, which resizes the outputs and
 * expires again so the next solve can fill them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;
using Rhino;
using Rhino.UI;

namespace IOComponents.DataIO
{
  public sealed class DataInputComponent : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// Delays in milliseconds; the menu compares the current delay with these to check one entry,
    /// and 5 ms is also the floor applied in FileChanged and Read.
    /// </summary>
    const int ShortDelay = 5;
    const int MediumDelay = 500;
    const int LongDelay = 2000;

    public readonly static Guid _inputId = new Guid("{D8033E3F-8387-4FFC-AB99-929218E8C740}");

    string _sourceFile;
    GH_FileWatcher _watcher;
    /// <summary>
    /// Number of names returned by the last ReadData call; it stays -1 until a read gets that far,
    /// and TopologyAdjustment does nothing while it is negative.
    /// </summary>
    int _outputCount = -1;

    const string IoDestinationKey = "Destination";
    const string IoRelativePathKey = "RelativePath";
    const string IoDelayKey = "UpdateDelay";

    public DataInputComponent() : base("Data Input", "Input", "Read a bunch of data from a file.", "Params", "Util")
    {
      UpdateMessage();

      // A new component starts with the short delay, so it reacts to file edits within a few
      // milliseconds.
      DelayOnSourceChange = TimeSpan.FromMilliseconds(ShortDelay);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager) { }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

    protected override Bitmap Icon => Resources.InputData_24x24;

    public override Guid ComponentGuid => _inputId;
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      var source = Menu_AppendItem(menu, "Source", DestinationClicked, null, true, !string.IsNullOrEmpty(SourceFile));

      if (string.IsNullOrEmpty(SourceFile))
      {
        source.ToolTipText = "Specify a source file";
      }
      else
      {
        source.ToolTipText = $"Modify the source: {SourceFile}";
      }

      // The 10 s guard keeps the cast to int in range; TimeSpan.MaxValue fails it, so item stays
      // -1 and only Never can be checked.
      var item = -1;
      if (DelayOnSourceChange.TotalSeconds < 10.0)
      {
        item = (int)DelayOnSourceChange.TotalMilliseconds;
      }

      var delay = Menu_AppendItem(menu, "Delay");
      var s = Menu_AppendItem(delay.DropDown, "Short", ClickShort, null, true, item == ShortDelay);
      var m = Menu_AppendItem(delay.DropDown, "Medium", ClickMedium, null, true, item == MediumDelay);
      var l = Menu_AppendItem(delay.DropDown, "Long", ClickLong, null, true, item == LongDelay);
      var i = Menu_AppendItem(delay.DropDown, "Never", ClickNever, null, true, DelayOnSourceChange == TimeSpan.MaxValue);

      s.ToolTipText = "This component will trigger an update a few milliseconds after a source file changes.";
      m.ToolTipText = "This component will trigger an update about half a second after a source file changes.";
      l.ToolTipText = "This component will trigger an update about two seconds after a source file changes.";
      i.ToolTipText = "This component will never automatically trigger an update.";
    }

    private void ClickShort(object sender, System.EventArgs e) => SetDelay(TimeSpan.FromMilliseconds(ShortDelay));
    private void ClickMedium(object sender, System.EventArgs e) => SetDelay(TimeSpan.FromMilliseconds(MediumDelay));
    private void ClickLong(object sender, System.EventArgs e) => SetDelay(TimeSpan.FromMilliseconds(LongDelay));
    private void ClickNever(object sender, System.EventArgs e) => SetDelay(TimeSpan.MaxValue);

    private void SetDelay(TimeSpan delay)
    {
      // Picking the delay already in use records no undo step.
      if (DelayOnSourceChange == delay) return;

      // The undo event is recorded before the change so undoing restores the previous delay.
      RecordUndoEvent("Update Delay");
      DelayOnSourceChange = delay;
    }

    private void DestinationClicked(object sender, EventArgs eventArgs)
    {
      // Produce a file browser open file to access data read path
      var browser = new Rhino.UI.OpenFileDialog
      {
        DefaultExt = "ghdata",
        FileName = SourceFile,
        Title = "Pick a location for data reading",
        Filter = "Grasshopper data (*.ghdata)|*.ghdata"
      };

      // User cancel the option; we don't want to change anything
      if (!browser.ShowOpenDialog()) return;

      // No change detected to the current source; no need to proceed
      var target = browser.FileName;
      // This ordinal comparison can see a case-only difference as a change, while the setter
      // compares with PathComparer and may keep the old path; the message update and expiry still
      // run either way.
      if (string.Equals(SourceFile, target)) return;

      RecordUndoEvent("Source file change");
      SourceFile = target;

      UpdateMessage();
      ExpireSolution(true);
    }

    public string SourceFile
    {
      get => _sourceFile;

      set
      {
        // An equal path leaves the existing watcher running and skips recreating it.
        if (GH_FilePathUtils.PathComparer.Equals(_sourceFile, value))
          return;

        _sourceFile = value;
        // The old watcher is disposed first so only one watcher per component raises FileChanged.
        _watcher?.Dispose();
        _watcher = null;

        if (!string.IsNullOrWhiteSpace(value))
        {
          try
          {
            _watcher = GH_FileWatcher.CreateFileWatcher(value, GH_FileWatcherEvents.All, FileChanged);
            _watcher.Active = true;
            // Asks the watcher to raise FileChanged on the default thread, where scheduling a
            // solution is done.
            _watcher.InvokeOnDefaultThread = true;
          }
          catch (Exception ex)
          {
            RhinoApp.WriteLine("Creation of file watcher for Data Input component failed for uri: " + _sourceFile);
            RhinoApp.WriteLine("Error message: " + ex.Message);
            // The path stays set without a watcher: solving still reads the file, but edits no
            // longer trigger updates.
            _watcher = null;
          }
        }
      }
    }

    /// <summary>
    /// With no owning document there is nothing to schedule on, so the component only expires
    /// itself.
    /// </summary>
    private void FileChanged(GH_FileWatcher sender, string filename, WatcherChangeTypes _)
    {
      var document = OnPingDocument();
      if (document == null) ExpireSolution(false);
      else
      {
        // Infinitely delay sources can be used to control solutions manually
        if (DelayOnSourceChange == TimeSpan.MaxValue)
        {
          // int.MaxValue milliseconds is about 24.8 days, so in practice the solution only runs
          // when triggered by hand.
          document.ScheduleSolution(int.MaxValue, ScheduleCallback);
        }
        else
        {
          // Otherwise, wait for {DelayOnSourceChange}, but never less than the short delay
          document.ScheduleSolution(Math.Max((int)DelayOnSourceChange.TotalMilliseconds, ShortDelay), ScheduleCallback);
        }
      }
    }

    /// <summary>
    /// The callback only marks the component expired; the scheduled solution that invoked it then
    /// recomputes it.
    /// </summary>
    private void ScheduleCallback(GH_Document document) => ExpireSolution(false);

    public TimeSpan DelayOnSourceChange { get; set; }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      // Each output receives a whole tree from the file, so the default gap logic on output paths
      // is turned off.
      access.DisableGapLogic();

      if (string.IsNullOrWhiteSpace(SourceFile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No source file has been specified.");
        return;
      }

      if (!File.Exists(SourceFile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Source file location doesn't exist: {SourceFile}");
        return;
      }

      byte[] stream;
      try
      {
        stream = File.ReadAllBytes(SourceFile);
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
        return;
      }

      // Interop is dynamic, so ReadData is bound at runtime; a call that cannot be bound throws
      // and is reported by the catch below.
      dynamic interop = Instances.Interop();
      var clientMsg = string.Empty;

      try
      {
        // Ask the interop to read data from stream; we have loaded it on client
        interop.ReadData(stream, out string[] names, out GH_Structure<IGH_Goo>[] trees, out clientMsg);
        // The interop message is shown as an error, yet any data it returned is still assigned.
        if (!string.IsNullOrWhiteSpace(clientMsg)) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, clientMsg);

        // Ask to register new parameters triggering topology change if the output structure different from before
        _outputCount = names.Length;
        // Outputs cannot change during a solve, so the resize is scheduled. Example: the file
        // holds 3 names and the component has 1 output; _outputCount becomes 3, this solve sets no
        // data, TopologyAdjustment adds 2 outputs, and the next solve assigns all 3 trees.
        if (_outputCount != Params.Output.Count)
        {
          OnPingDocument()?.ScheduleSolution(ShortDelay, TopologyAdjustment);
          return;
        }

        // Otherwise, assign data to existing output parameters
        for (var i = 0; i < names.Length; i++)
        {
          var tree = trees[i];
          // Output nicknames follow the names stored in the file on every solve.
          Params.Output[i].NickName = names[i];
          access.SetDataTree(i, tree);
        }
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
      }
    }

    private void TopologyAdjustment(GH_Document ghDocument)
    {
      if (_outputCount < 0) return;

      // Outputs are removed from the end so the remaining ones keep their indices and wires.
      while (Params.Output.Count > _outputCount)
        Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);

      while (Params.Output.Count < _outputCount)
        Params.RegisterOutputParam(new Param_GenericObject());

      // New outputs get their name, description and tree access here before the change is
      // announced.
      VariableParameterMaintenance();
      Params.OnParametersChanged();

      ExpireSolution(false);
    }

    /// <summary>
    /// Users can neither add nor remove outputs; their count comes only from the file.
    /// </summary>
    public bool CanInsertParameter(GH_ParameterSide _, int __) => false;
    public bool CanRemoveParameter(GH_ParameterSide _, int __) => false;

    public IGH_Param CreateParameter(GH_ParameterSide _, int __) => new Param_GenericObject { NickName = string.Empty };

    public bool DestroyParameter(GH_ParameterSide _, int __) => true;

    public void VariableParameterMaintenance()
    {
      for (var i = 0; i < Params.Output.Count; i++)
      {
        var param = Params.Output[i];
        param.Name = "Data Output";
        param.Description = "Data read from the file.";

        param.Access = GH_ParamAccess.tree;
        param.MutableNickName = false;
      }
    }

    private void UpdateMessage()
    {
      if (string.IsNullOrEmpty(SourceFile)) Message = "No file";
      else Message = Path.GetFileNameWithoutExtension(SourceFile);
    }

    /// <summary>
    /// The absolute path and the delay in ticks are always written; the relative path is added only
    /// for a non-blank path, and a failure there is logged without stopping the save.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      writer.SetString(IoDestinationKey, SourceFile);
      writer.SetInt64(IoDelayKey, DelayOnSourceChange.Ticks);

      if (!string.IsNullOrWhiteSpace(SourceFile))
      {
        try
        {
          writer.SetPath(IoRelativePathKey, SourceFile, writer.ArchiveLocation);
        }
        catch
        {
          RhinoApp.WriteLine($"Data Input component with invalid source file: {SourceFile}");
        }
      }

      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // Retrieve the source file path, preferring the one resolved from the relative path
      if (reader.ItemExists(IoRelativePathKey))
      {
        var paths = reader.GetPath(IoRelativePathKey, reader.ArchiveLocation);
        // A single candidate is used as is; otherwise the second entry is taken. Assigning through
        // the setter also recreates the file watcher.
        SourceFile = paths.Length == 1 ? paths[0] : paths[1];
      }
      else
      {
        SourceFile = reader.GetString(IoDestinationKey);
      }

      // Retrieve delay length in ticks
      // Enforce a minimum delay of 5 ms for solution execution
      var delayInTicks = 0L;
      if (reader.ItemExists(IoDelayKey)) delayInTicks = reader.GetInt64(IoDelayKey);
      // Example: an archive without a delay entry gives 0 ticks, raised to 5 × 10,000 = 50,000
      // ticks, which is 5 ms; TimeSpan.MaxValue keeps its value, so Never survives a save and
      // load.
      delayInTicks = Math.Max(delayInTicks, ShortDelay * TimeSpan.TicksPerMillisecond);
      DelayOnSourceChange = TimeSpan.FromTicks(delayInTicks);

      UpdateMessage();
      return base.Read(reader);
    }
  }
}
