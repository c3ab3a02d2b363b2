/*
 * Creates or edits a standard Rhino viewport description. An incoming ModelStandardViewport, or
 * fresh attributes when none arrives, gets its name, view and display mode replaced by whichever
 * inputs are given, and the result is rebuilt through ToModelData. Edits happen only when the
 * component has inputs beyond the binding Viewport; otherwise the incoming viewport passes
 * straight through to the outputs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;


using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Model;

namespace IOComponents.Rhinoceros.Viewports
{
  public class Component_ModelViewport : ZuiComponent
  {
    // ZUI:

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    public override Guid ComponentGuid => new Guid("{d79e5455-9dc8-4ecb-9fa2-fe511258841e}");

    protected override Bitmap Icon => BitmapExtension.LoadSVG("ViewportAttributes");

    // ZUI:

    #region NODE
    public Component_ModelViewport()
    : base
      (
        "Model Viewport",
        "Model Viewport",
        "Model Viewport",
        ModuleOptions.ComponentsCategory,
        ModuleOptions.ViewportsSubcategory
      )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelStandardViewport
        {
          Name = "Viewport",
          NickName = "Vp",
          Description = "The Rhino viewport",
          Optional = true
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Name",
          NickName = "N",
          Description = "The name of the viewport",
          Optional = true,
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_ModelView
        {
          Name = "View",
          NickName = "V",
          Description = "The view orientation",
          Optional = true,
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_ModelDisplayMode
        {
          Name = "Display Mode",
          NickName = "Dm",
          Description = "The viewport's display mode",
          Optional = true
        },
        ParamRelevance.Primary
      ),

    };

    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelStandardViewport
        {
          Name = "Viewport",
          NickName = "Vp",
          Description = "The Rhino viewport"
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Name",
          NickName = "N",
          Description = "The name of the viewport"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_ModelView
        {
          Name = "View",
          NickName = "V",
          Description = "The view orientation",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_ModelDisplayMode
        {
          Name = "Display Mode",
          NickName = "Dm",
          Description = "The view's display mode",

        },
        ParamRelevance.Primary
      )
    };
    #endregion

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var i = 0;
      // 01. Get the input:
      if (!TryGetData(DA, inputs[i++].Param.Name, out ModelStandardViewport element)) return;
      // Unlike View and Display Mode, a failed Name read ends the solve, just as a failed Viewport
      // read does.
      if (!TryGetData(DA, inputs[i++].Param.Name, out string newName)) return;
      TryGetData(DA, inputs[i++].Param.Name, out ModelView newView);
      TryGetData(DA, inputs[i++].Param.Name, out ModelDisplayMode newDisplayMode);

      // A Viewport output is produced only from an existing viewport or a name. With neither, that
      // output is null, though the other outputs still read whatever element was built.
      bool valid = element != null || newName != null;

      // 02. Modify/create the viewport
      if (Params.Input.Count > 1)
      {
        // The blank-level hint appears only when some input carries data, so an untouched
        // component shows no message.
        if (!valid && Params.Input.Any(x => x.DataType != GH_ParamData.@void))
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, $"Assign a text to 'Name' input in order to create a new viewport.");

        // The name is checked before any attributes are built; an invalid one adds an error and
        // returns without setting any outputs.
        if (newName!=null && !ModelComponent.IsValidComponentName(newName))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{newName}' is not a valid viewport name.");
          return;
        }

        // Starting from the incoming viewport's attributes means inputs left unset keep its
        // current values.
        var atts = element?.ToAttributes() ?? new ModelStandardViewport.Attributes();

        if (newName != null)
          atts.Name = newName;
        // The new view keeps its viewport geometry, but its title is replaced by the attributes'
        // Path converted to a string.
        if (newView != null)
          atts.View = new ModelView(newView.ToViewportInfo(), (string)atts.Path);
        if (newDisplayMode != null)
          atts.DisplayMode = newDisplayMode;

        // The as cast yields null if ToModelData returns another kind of model data, which leaves
        // every output null.
        element = atts.ToModelData() as ModelStandardViewport;
      }

      i = 0;
      // Each output reads element after the edits; the null-conditional reads give null outputs
      // when element is null.
      TrySetData(DA, outputs[i++].Param.Name, () => valid ? element : null);
      TrySetData(DA, outputs[i++].Param.Name, () => element?.Name);
      TrySetData(DA, outputs[i++].Param.Name, () => element?.View);
      TrySetData(DA, outputs[i++].Param.Name, () => element?.DisplayMode);
    }
  }
}
