/*
 * Builds or edits a block instance from an optional existing instance, an optional transform and
 * an optional block definition, then splits the result back into those three parts. When
 * AnyHasValue reports a value among the transform and definition, the instance is replaced by its
 * duplicate, or by a new identity-transform instance when none was given, and each supplied value
 * is set on it. Otherwise the incoming instance passes through unchanged.
 */
namespace IOComponents.Rhinoceros.Model;

using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;

/// <summary>
/// Instance Reference for Model Instance Definition.
/// Takes an instance definition and a transform and converts them to an instance reference.
/// </summary>
public class Component_InstanceReference : ZuiComponent
{
  #region properties
  public override GH_Exposure Exposure => GH_Exposure.secondary;
  public override Guid ComponentGuid => new Guid("{6354d626-df14-488d-885d-ed51b2efe97f}");
  protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("InstanceReference");
  #endregion


  public Component_InstanceReference() : base(name: "Model Block Instance", nickname: "Block Instance", description: "Block Instance", category: ModuleOptions.ComponentsCategory, subcategory: ModuleOptions.ModelSubcategory)
  { }


  #region io
  /// <summary>
  /// Read by position in SolveInstance, so inputs 0, 1 and 2 must stay instance, transform and
  /// definition.
  /// </summary>
  private static readonly ParamDefinition[] inputs = new ParamDefinition[]
  {
    new ParamDefinition(new Param_InstanceReference()
    {
      Name = "Block Instance",
      NickName = "Bi",
      Description = "Block Instance",
      Optional = true
    }, ParamRelevance.Binding),
    new ParamDefinition(new Param_Transform()
    {
      Name = "Transform",
      NickName = "T",
      Description = "Transform applied to Block Definition geometry\r\nPoint and Plane are also accepted.",
      Optional = true
    }, ParamRelevance.Primary),
    new ParamDefinition(new Param_ModelInstanceDefinition()
    {
      Name = "Block Definition",
      NickName = "Bd",
      Description = "Block Definition",
      Optional = true,
      Hidden = true
    }, ParamRelevance.Primary),
  };

  protected override ParamDefinition[] Inputs => inputs;

  private static readonly ParamDefinition[] outputs = new ParamDefinition[]
  {
    new ParamDefinition(new Param_InstanceReference()
    {
      Name = "Block Instance",
      NickName = "Bi",
      Description = "Block Instance"
    }, ParamRelevance.Binding),
    new ParamDefinition(new Param_Transform()
    {
      Name = "Transform",
      NickName = "T",
      Description = "Transform applied to Block Definition geometry\r\nTransform converts also to Point and Plane."
    }, ParamRelevance.Primary),
    new ParamDefinition(new Param_ModelInstanceDefinition()
    {
      Name = "Block Definition",
      NickName = "Bd",
      Description = "Block Definition",
      Hidden = true,
    }, ParamRelevance.Primary),
  };

  protected override ParamDefinition[] Outputs => outputs;
  #endregion


  protected override void SolveInstance(IGH_DataAccess DA)
  {
    // Only this read can stop the solve. The results of the other two reads are ignored, and the
    // null checks below handle missing values.
    if (!TryGetData(DA, inputs[0].Param.Name, out GH_InstanceReference iref)) return;
    TryGetData(DA, inputs[1].Param.Name, out Transform? transform);
    TryGetData(DA, inputs[2].Param.Name, out ModelInstanceDefinition block);

    if (AnyHasValue(transform, block))
    {
      // The properties below are set on this replacement, not on the incoming iref object.
      iref = iref?.DuplicateInstanceReference() ?? new GH_InstanceReference(Transform.Identity);

      // Apply transform
      if (transform != null)
        iref.ModelTransform = transform.Value;

      // Apply block definition
      if (block != null)
        iref.InstanceDefinition = block;
    }

    int index;
    TrySetData(DA, outputs[index = 0].Param.Name, () => iref);
    // The null-conditional access leaves the transform and definition outputs null when there is
    // no instance.
    TrySetData(DA, outputs[++index].Param.Name, () => iref?.ModelTransform);
    TrySetData(DA, outputs[++index].Param.Name, () => iref?.InstanceDefinition);
  }
}
