/*
 * Builds or edits a basic render environment from an optional existing environment plus a name,
 * background colour and projection, then reports the result's fields. SolveInstance reads the
 * inputs and copies the incoming environment into editable attributes, or starts fresh ones. It
 * writes the name and the two render-content fields, then converts the attributes back to model
 * data. The projection travels as an enum on the parameters but is stored in the content field as
 * text. ProjectionToText and TextToProjection translate between the two and must keep the same
 * spellings.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.DocObjects.Custom;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;

using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Render.Params;
using Grasshopper.Rhinoceros;

using Net = System.Windows.Forms;
using BackgroundProjections = Rhino.DocObjects.Environment.BackgroundProjections;

namespace IOComponents.Rhinoceros.Render
{
  public class Component_BasicEnvironment : ZuiComponent
  {
    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{b1996f1b-0737-422e-9a0d-c04dfe2bd444}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.BasicEnvironment_24x24;

    public Component_BasicEnvironment() : base("Model Basic Environment", "Basic Environment", "" + "Model Basic Environment", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory) { }

    /// <summary>
    /// SolveInstance reads these entries by index with a running counter, so reordering them
    /// changes which value lands in which variable. The projection description lists each enum
    /// member with its numeric form, which is what the integer input accepts.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelRenderEnvironment() { Name = "Environment", NickName = "Ev", Description = "Basic Environment", Optional = true }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String() { Name = "Name", NickName = "N", Description = "Name", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour() { Name = "Background Colour", NickName = "Bc", Description = "Background Colour", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Projection", NickName = "P", Description = "Projection:\r\n"
        + $"{BackgroundProjections.Planar:D}) Planar\r\n"
        + $"{BackgroundProjections.Spherical:D}) Spherical\r\n"
        + $"{BackgroundProjections.Emap:D}) Environment Map (Emap)\r\n"
        + $"{BackgroundProjections.Box:D}) Box\r\n"
        + $"{BackgroundProjections.Automatic:D}) Automatic\r\n"
        + $"{BackgroundProjections.LightProbe:D}) Light Probe\r\n"
        + $"{BackgroundProjections.CubeMap:D}) Cube Map\r\n"
        + $"{BackgroundProjections.VerticalCrossCubeMap:D}) Vertical Cross Cube Map\r\n"
        + $"{BackgroundProjections.HorizontalCrossCubeMap:D}) Horizontal Cross Cube Map\r\n"
        + $"{BackgroundProjections.Hemispherical:D}) Hemispherical\r\n", Optional = true }, ParamRelevance.Primary)
    };

    /// <summary>
    /// Mirrors the inputs in the same order and is also read by a running index. The projection
    /// output reports the enum value decoded from the stored text.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelRenderEnvironment() { Name = "Environment", NickName = "Ev", Description = "Basic Environment" }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String() { Name = "Name", NickName = "N", Description = "Name" }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour() { Name = "Background Colour", NickName = "Bc", Description = "Background Colour" }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Projection", NickName = "P", Description = "Projection:\r\n"
        + $"{BackgroundProjections.Planar:D}) Planar\r\n"
        + $"{BackgroundProjections.Spherical:D}) Spherical\r\n"
        + $"{BackgroundProjections.Emap:D}) Environment Map (Emap)\r\n"
        + $"{BackgroundProjections.Box:D}) Box\r\n"
        + $"{BackgroundProjections.Automatic:D}) Automatic\r\n"
        + $"{BackgroundProjections.LightProbe:D}) Light Probe\r\n"
        + $"{BackgroundProjections.CubeMap:D}) Cube Map\r\n"
        + $"{BackgroundProjections.VerticalCrossCubeMap:D}) Vertical Cross Cube Map\r\n"
        + $"{BackgroundProjections.HorizontalCrossCubeMap:D}) Horizontal Cross Cube Map\r\n"
        + $"{BackgroundProjections.Hemispherical:D}) Hemispherical\r\n" }, ParamRelevance.Primary ),
    };

    protected override ParamDefinition[] Inputs => inputs;

    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;

      // A failed read of the environment input ends the solve with no outputs set. The remaining
      // reads may fail and leave their variables at default.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ModelRenderEnvironment environment)) return;
      TryGetData(DA, inputs[i++].Param.Name, out string nametext);
      TryGetData(DA, inputs[i++].Param.Name, out Color? color);
      TryGetData(DA, inputs[i++].Param.Name, out BackgroundProjections? projection);

      // Records whether an environment or a name came in; only then is the built environment output.
      bool valid = environment != default || nametext != default;

      // Something is built only when AnyHasValue reports one of name, colour or projection;
      // otherwise an incoming environment passes straight through to the outputs.
      if (AnyHasValue(nametext,color,projection))
      {
        // This is only a warning: the edit still runs, but with neither an environment nor a name
        // the Environment output comes out null.
        if (!valid) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Assign a 'Name' to create a new environment,\r\nor use the 'Environment' input to modify an existing one.");
        if (nametext != default && !ModelComponent.IsValidComponentName(nametext)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{nametext}' is not a valid environment name."); return; }
        // An integer with no matching enum member, for example 99, fails here, and the solve ends
        // before any output is set.
        if (projection.HasValue && !Enum.IsDefined(typeof(BackgroundProjections), projection.Value)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Background projection type is not valid"); return; }

        // Starting from the incoming environment's attributes keeps its existing fields; with no
        // environment, a blank attribute set is filled below.
        var att = environment?.ToAttributes() ?? new ModelRenderEnvironment.Attributes();

        if (nametext != null) att.Name = nametext;
        if (color != null || projection != null)
        {
          // A fresh render content is needed only when no environment carried one, such as a new
          // environment created from a name alone.
          if (att.RenderEnvironment == null)
          {
            att.RenderEnvironment = RenderContentType.NewContentFromTypeId(ContentUuids.BasicEnvironmentType) as RenderEnvironment;
            // Seeds both fields so the content has a colour and a projection even when only one
            // was supplied. For example, name "Sky" with only the colour red yields a red
            // background and a Spherical projection.
            att.RenderEnvironment.Fields.Set("background-color", Color4f.White);
            att.RenderEnvironment.Fields.Set("background-projection", ProjectionToText(BackgroundProjections.Spherical));
          }

          if (color != null)
            att.RenderEnvironment.Fields.Set("background-color", new Color4f(color.Value));
          if (projection != null)
            att.RenderEnvironment.Fields.Set("background-projection", ProjectionToText(projection));
        }

        // The edited attributes become model data again, and every output below reads from this
        // value.
        environment = att.ToModelData() as ModelRenderEnvironment;
      }

      /* Outputs */

      i = 0;

      // Without an input environment or a name this is null even though a new one was built; the
      // other outputs still read from the built one.
      TrySetData(DA, outputs[i++].Param.Name, () => valid ? environment : default);
      // Each output lambda guards with ?. so a null environment gives null outputs instead of
      // throwing.
      TrySetData(DA, outputs[i++].Param.Name, () => (ModelContentName?)environment?.Name);
      TrySetData(DA, outputs[i++].Param.Name, () => (Color?)environment?.GetFieldValue<Color4f>("background-color")?.AsSystemColor());
      // Stored text outside the TextToProjection table comes back as null rather than as a
      // projection.
      TrySetData(DA, outputs[i++].Param.Name, () => TextToProjection(environment?.GetFieldValue<string>("background-projection")));
    }

    /// <summary>
    /// Reverse of ProjectionToText; null or unknown text matches no case and returns null, the
    /// default of the nullable enum.
    /// </summary>
    private static BackgroundProjections? TextToProjection(string text)
    {
      switch (text)
      {
        case "automatic": return BackgroundProjections.Automatic;
        case "lightprobe": return BackgroundProjections.LightProbe;
        case "planar": return BackgroundProjections.Planar;
        case "spherical": return BackgroundProjections.Spherical;
        case "hemispherical": return BackgroundProjections.Hemispherical;
        case "box": return BackgroundProjections.Box;
        case "cubemap": return BackgroundProjections.CubeMap;
        case "horizontal-cross-cubemap": return BackgroundProjections.HorizontalCrossCubeMap;
        case "vertical-cross-cubemap": return BackgroundProjections.VerticalCrossCubeMap;
        case "emap": return BackgroundProjections.Emap;
      }

      return default;
    }
    /// <summary>
    /// Gives the lowercase field text for a projection; a null projection, or a value the switch
    /// does not list, yields a null string.
    /// </summary>
    private static string ProjectionToText(BackgroundProjections? projection)
    {
      if (projection.HasValue)
      {
        switch (projection.Value)
        {
          case BackgroundProjections.Automatic: return "automatic";
          case BackgroundProjections.LightProbe: return "lightprobe";
          case BackgroundProjections.Spherical: return "spherical";
          case BackgroundProjections.Hemispherical: return "hemispherical";
          case BackgroundProjections.Box: return "box";
          case BackgroundProjections.CubeMap: return "cubemap";
          case BackgroundProjections.Planar: return "planar";
          case BackgroundProjections.HorizontalCrossCubeMap: return "horizontal-cross-cubemap";
          case BackgroundProjections.VerticalCrossCubeMap: return "vertical-cross-cubemap";
          case BackgroundProjections.Emap: return "emap";
        }
      }

      return default;
    }
  }
}
