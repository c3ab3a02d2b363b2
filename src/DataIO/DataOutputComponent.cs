/*
 * Writes the trees of its variable inputs to a chosen file. Each named input contributes its
 * nickname and tree; SolveInstance passes them with InstanceGuid to the interop's WriteData and
 * writes the returned bytes to Destination. Renaming an input expires the solution, since
 * nicknames are written into the file. Destination is picked in a save dialog and stored in the
 * archive as both an absolute and a relative path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Grasshopper.Kernel.Data;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;
using Rhino;
using Rhino.UI;

namespace IOComponents.DataIO
{
  public sealed class DataOutputComponent : GH_Component, IGH_VariableParameterComponent
  {
    public readonly static Guid _outputId = new Guid("{DCD23728-8E0E-4241-94B3-7CC3985031DD}");

    const string IoDestinationKey = "Destination";
    const string IoRelativePathKey = "RelativePath";

    public DataOutputComponent() : base("Data Output", "Output", "Write a bunch of data to a file.", "Params", "Util")
    {
      UpdateMessage();
      // Nicknames become the names in the file, so a rename must re-solve to rewrite it.
      Params.ParameterChanged += NickNameChangedHandler;
    }

    private void NickNameChangedHandler(object sender, GH_ParamServerEventArgs e)
    {
      if (e.OriginalArguments.Type == GH_ObjectEventType.NickName)
        ExpireSolution(true);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // The component starts with one tree input whose empty nickname VariableParameterMaintenance
      // replaces when it runs.
      pManager.AddGenericParameter(string.Empty, string.Empty, string.Empty, GH_ParamAccess.tree);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
    }

    protected override System.Drawing.Bitmap Icon => Resources.OutputData_24x24;

    public override Guid ComponentGuid => _outputId;
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      var display = Menu_AppendItem(menu, IoDestinationKey, DestinationClicked, null, true, !string.IsNullOrEmpty(Destination));

      if (string.IsNullOrEmpty(Destination))
      {
        display.ToolTipText = "Specify a file destination";
      }
      else
      {
        display.ToolTipText = $"Modify the destination: {Destination}";
      }
    }

    private void DestinationClicked(object sender, EventArgs eventArgs)
    {
      // Produce a file browser save file to access data write path
      var browser = new Rhino.UI.SaveFileDialog
      {
        DefaultExt = "ghdata",
        FileName = Destination,
        Title = "Pick a location for data streaming",
        Filter = "Grasshopper data (*.ghdata)|*.ghdata"
      };

      // User cancel the option; we don't want to change anything
      if (!browser.ShowSaveDialog()) return;

      // No change detected to the current destination; no need to proceed
      var target = browser.FileName;
      if (string.Equals(Destination, target)) return;

      RecordUndoEvent("Destination change");
      Destination = target;

      UpdateMessage();
      ExpireSolution(true);
    }

    /// <summary>
    /// Plain property: setting it writes nothing and does not refresh Message, so callers run
    /// UpdateMessage themselves.
    /// </summary>
    public string Destination { get; set; }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      // Without a destination nothing is gathered or written.
      if (string.IsNullOrWhiteSpace(Destination))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No destination file has been specified.");
        return;
      }

      dynamic interop = Instances.Interop();
      var clientMsg = string.Empty;

      try
      {
        // Collect data input and topology information
        var inputNicknames = new string[Params.Input.Count];
        var inputTrees = new GH_Structure<IGH_Goo>[Params.Input.Count];
        for (var i = 0; i < Params.Input.Count; i++)
        {
          if (string.IsNullOrWhiteSpace(Params.Input[i].NickName))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameters without a name will not be included.");
            continue;
          }
          access.GetDataTree(i, out GH_Structure<IGH_Goo> input);
          inputNicknames[i] = Params.Input[i].NickName;
          inputTrees[i] = input;
        }

        // Ask the interop to write the data into stream; we will write the file on client
        if (interop.WriteData(InstanceGuid, inputNicknames, inputTrees, out byte[] stream, out clientMsg))
        {
          if (!string.IsNullOrWhiteSpace(clientMsg)) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, clientMsg);
          // Any existing file at Destination is overwritten.
          File.WriteAllBytes(Destination, stream);
        }
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
      }
    }
    
    /// <summary>
    /// Only inputs may be added or removed; the component has no outputs.
    /// </summary>
    public bool CanInsertParameter(GH_ParameterSide side, int index) => side == GH_ParameterSide.Input;
    public bool CanRemoveParameter(GH_ParameterSide side, int index) => side == GH_ParameterSide.Input;

    public IGH_Param CreateParameter(GH_ParameterSide side, int index) => new Param_GenericObject { NickName = string.Empty };

    public bool DestroyParameter(GH_ParameterSide side, int index) => true;

    public void VariableParameterMaintenance()
    {
      for (var i = 0; i < Params.Input.Count; i++)
      {
        var param = Params.Input[i];

        param.Name = "Data Input";
        param.Description = "Data to include in the file.";

        // Optional lets an unconnected input stay empty without blocking the solve.
        param.Optional = true;
        param.Access = GH_ParamAccess.tree;

        if (!string.IsNullOrEmpty(param.NickName)) continue;

        // Only blank nicknames are replaced, with one built from these letters that no other input
        // uses.
        param.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
      }
    }

    private void UpdateMessage()
    {
      if (string.IsNullOrEmpty(Destination)) Message = "No file";
      else Message = Path.GetFileNameWithoutExtension(Destination);
    }

    public override bool Write(GH_IWriter writer)
    {
      // The absolute path is written even when blank, so Read always finds this key.
      writer.SetString(IoDestinationKey, Destination);
      
      try
      {
        // Store the relative path too to be robust against file relocations
        if (!string.IsNullOrWhiteSpace(Destination)) writer.SetPath(IoRelativePathKey, Destination, writer.ArchiveLocation);
      }
      catch
      {
        RhinoApp.WriteLine($"Data Output destination is not a valid file path: {Destination}");
      }

      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // Retrieve the destination file path, preferring the one resolved from the relative path
      if (reader.ItemExists(IoRelativePathKey))
      {
        var paths = reader.GetPath(IoRelativePathKey, reader.ArchiveLocation);
        // A single candidate is used as is; otherwise the second entry is taken.
        Destination = paths.Length == 1 ? paths[0] : paths[1];
      }
      else
      {
        Destination = reader.GetString(IoDestinationKey);
      }

      UpdateMessage();

      return base.Read(reader);
    }
  }
}
