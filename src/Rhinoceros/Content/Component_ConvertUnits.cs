/*
 * A Grasshopper component that rescales data from one unit system to another by the ratio of their
 * meters per unit. Data defaults to 1 and both systems default to model units. SolveInstance
 * resolves each system against the active Rhino document, computes the factor and rebuilds the
 * value according to its goo type. The init code handler reads a typed "source:target" or single
 * "target" string through TryParseUnit to preset the unit inputs. Unsupported types produce a
 * warning and a null Data output.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.Geometry;
using System;
using System.Linq;

namespace IOComponents.Rhinoceros.Content
{
  public class Component_ConvertUnits : ZuiComponent, IGH_InitCodeAware
  {
    #region definitions

    /// <summary>
    /// SolveInstance reads these by position as Data, Source, Target, so their order matters.
    /// </summary>
    static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition(new Param_GenericObject{Name = "Data", NickName = "D", Description = "Data in source units"}.SetDefaultValue(new GH_Number(1d))),
      new ParamDefinition(new Param_ModelUnitSystem{Name = "Source", NickName = "S", Description = "Source unit system"}.SetDefaultValue(ModelUnitSystem.Value.ModelUnits), ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelUnitSystem{Name = "Target", NickName = "T", Description = "Target unit system"}.SetDefaultValue(ModelUnitSystem.Value.ModelUnits), ParamRelevance.Primary),
    };

    /// <summary>
    /// After Data, the outputs return the resolved source and target systems, written by position
    /// in SolveInstance.
    /// </summary>
    static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition(new Param_GenericObject{Name = "Data", NickName = "D", Description = "Data in target units"}),
      new ParamDefinition(new Param_ModelUnitSystem{ Name = "Source", NickName = "S", Description = "Source unit system"}, ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelUnitSystem{ Name = "Target", NickName = "T", Description = "Target unit system"}, ParamRelevance.Secondary),
    };

    #endregion

    public override GH_Exposure Exposure => GH_Exposure.primary;
    public override Guid ComponentGuid => new Guid("{A3A15B59-10F5-4625-8086-7D36F90E7C3C}");
    protected override System.Drawing.Bitmap Icon => (BitmapExtension.LoadSVG("ConvertUnitSystem"));
    public Component_ConvertUnits() : base("Convert Units", "C-Units", "Performs a unit conversion on input Data", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Does nothing unless both the Source and Target inputs exist and are unit system parameters.
    /// </summary>
    void IGH_InitCodeAware.SetInitCode(string code)
    {
      var source = Params.IndexOfInputParam("Source");
      if (source < 0) return;

      var target = Params.IndexOfInputParam("Target");
      if (target < 0) return;

      if (!(Params.Input[source] is Param_ModelUnitSystem sModel)) return;
      if (!(Params.Input[target] is Param_ModelUnitSystem tModel)) return;

      code = code.Trim();
      // One token sets the target and resets the source to model units. Two colon-separated tokens
      // set source then target, and any other count changes nothing. For example, ":Feet" gives
      // Model to Feet, because the empty part parses as model units.
      var i = code.Split(':');
      switch (i.Length)
      {
        case 1:
          // A token that fails to parse leaves both inputs untouched, because the break comes
          // before any clearing.
          if (!TryParseUnit(code.Trim(), out var s)) break;

          // Persistent data is cleared first so the parsed unit replaces any earlier value.
          tModel.PersistentData.Clear();
          tModel.SetPersistentData(s is ModelUnitSystem.Value a ? a : null);

          sModel.PersistentData.Clear();
          sModel.SetPersistentData(ModelUnitSystem.Value.ModelUnits);
          break;

        case 2:
          if (!TryParseUnit(i[0].Trim(), out var sourceUnit)) break;
          if (!TryParseUnit(i[1].Trim(), out var targetUnit)) break;

          tModel.PersistentData.Clear();
          tModel.SetPersistentData(targetUnit is ModelUnitSystem.Value a0 ? a0 : null);

          sModel.PersistentData.Clear();
          sModel.SetPersistentData(sourceUnit is ModelUnitSystem.Value a1 ? a1 : null);
          break;
      }
    }

    /// <summary>
    /// Maps a token to a unit system. An empty token or "Model" gives model units and "Page" gives
    /// page units. Any other non-numeric token that names a UnitSystem member gives that fixed
    /// system. Model and Page match ignoring case; the enum name match is case sensitive.
    /// </summary>
    static bool TryParseUnit(string value, out ModelUnitSystem.Value? mus)
    {
      if (value == string.Empty)
      {
        mus = ModelUnitSystem.Value.ModelUnits;
        return true;
      }

      if (StringComparer.OrdinalIgnoreCase.Equals(value, "Model"))
      {
        mus = ModelUnitSystem.Value.ModelUnits;
        return true;
      }

      if (StringComparer.OrdinalIgnoreCase.Equals(value, "Page"))
      {
        mus = ModelUnitSystem.Value.PageUnits;
        return true;
      }


      // The number test comes first because Enum.TryParse also accepts numeric strings such as
      // "4", which would otherwise be taken as a unit.
      if (!double.TryParse(value,
        System.Globalization.NumberStyles.AllowLeadingWhite |
        System.Globalization.NumberStyles.AllowTrailingWhite |
        System.Globalization.NumberStyles.AllowLeadingSign |
        System.Globalization.NumberStyles.AllowDecimalPoint |
        System.Globalization.NumberStyles.AllowThousands |
        System.Globalization.NumberStyles.AllowExponent,
        System.Globalization.CultureInfo.InvariantCulture,
        out _) &&
        Enum.TryParse<UnitSystem>(value, out var unitSystem))
      {
        mus = new ModelUnitSystem.Value(unitSystem, null);
        return true;
      }

      mus = null;
      return false;
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;
      // i steps through the input definitions so each read uses the next parameter's name, and any
      // failed read ends the solve.
      if (!TryGetData<IGH_Goo>(DA, inputs[i++].Param.Name, out var value)) return;
      if (!TryGetData<ModelUnitSystem>(DA, inputs[i++].Param.Name, out var source)) return;
      if (!TryGetData<ModelUnitSystem>(DA, inputs[i++].Param.Name, out var target)) return;

      // A missing source, or one tied to a space other than None, becomes the live units of that
      // space in the active document, defaulting to model space. A system with space None is used
      // as given.
      if (source is null || source.ActiveSpace != Rhino.DocObjects.ActiveSpace.None)
        source = new ModelUnitSystem(source?.ActiveSpace ?? Rhino.DocObjects.ActiveSpace.ModelSpace, Instances.ActiveRhinoDoc);

      if (target is null || target.ActiveSpace != Rhino.DocObjects.ActiveSpace.None)
        target = new ModelUnitSystem(target?.ActiveSpace ?? Rhino.DocObjects.ActiveSpace.ModelSpace, Instances.ActiveRhinoDoc);

      bool notsupported = false;
      // For example, millimeters (0.001 m per unit) to meters (1 m per unit) gives a factor of
      // 0.001, so 2500 becomes 2.5.
      var factor = source.MetersPerUnit / target.MetersPerUnit;

      switch (value)
      {
        case null: break;
        // Integers become numbers, since the scaled result can be fractional.
        case GH_Integer gh_int: value = new GH_Number(gh_int.Value * factor); break;
        // A string is scaled only if it converts to a number and is written back as formatted
        // text; otherwise it is reported as unsupported.
        case GH_String gh_str: { GH_Number gh_num = null; if (GH_Convert.ToGHNumber(gh_str, GH_Conversion.Primary, ref gh_num)) value = new GH_String(GH_Format.FormatDouble(gh_num.Value * factor)); else notsupported = true; break; }
        case GH_Number num: value = new GH_Number(num.Value * factor); break;
        case GH_ComplexNumber cn: value = new GH_ComplexNumber(cn.Value * factor); break;
        case GH_Interval interval: value = new GH_Interval(new Interval(interval.Value.T0 * factor, interval.Value.T1 * factor)); break;
        case GH_Interval2D interval2d: value = new GH_Interval2D(new Grasshopper.Kernel.Types.UVInterval(new Interval(interval2d.Value.U.T0 * factor, interval2d.Value.U.T1 * factor), new Interval(interval2d.Value.V.T0 * factor, interval2d.Value.V.T1 * factor))); break;
        case GH_Field _: notsupported = true; break;
        case GH_Point pt: value = new GH_Point(pt.Value * factor); break;
        case GH_Vector v: value = new GH_Vector(v.Value * factor); break;
        // The scale multiplies on the left, so it applies after the incoming transform.
        case GH_Transform xf: value = new GH_Transform(Transform.Scale(Point3d.Origin, factor) * xf.Value); break;
        // The scale is about the world origin, so positions move as well as sizes change. The
        // geometry is duplicated first.
        case IGH_GeometricGoo gg: value = gg.DuplicateGeometry().Transform(Transform.Scale(Point3d.Origin, factor)); break;
        case ModelObject mo: {
            var attributes = mo.ToAttributes();
            // RuntimeId is cleared before the scaled attributes are rebuilt into new model data.
            attributes.RuntimeId = null;
            attributes.Geometry = attributes.Geometry.DuplicateGeometry().Transform(Transform.Scale(Point3d.Origin, factor));
            value = attributes.ToModelData();
            break;
          }

        case ModelInstanceDefinition mi: {
            var attributes = mi.ToAttributes();
            attributes.RuntimeId = null;
            // Each object in the definition is scaled like a single model object, with its own
            // RuntimeId cleared.
            attributes.Objects = attributes.Objects.Select(x =>
            {
              var attribute = x.ToAttributes();
              attribute.RuntimeId = null;
              attribute.Geometry = attribute.Geometry.DuplicateGeometry().Transform(Transform.Scale(Point3d.Origin, factor));
              return attribute.ToModelData() as ModelObject;
            }).ToArray();
            value = attributes.ToModelData();
            break;
          }

        case ModelHatchLine hl: {
            var attribute = hl.ToAttributes();
            // Hatch lines are scaled through their attributes rather than by a transform.
            attribute.Scale(factor);
            value = new ModelHatchLine(attribute);
            break;
          }

        default: notsupported = true; break;
      }

      // Value is non-null here, because the null case never sets the flag. Data goes out as null
      // while both unit outputs are still set.
      if (notsupported)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Unit conversion for {value.TypeName} is not supported");
        value = null;
      }

      i = 0;
      // i restarts at zero so the outputs are written by name in definition order.
      TrySetData(DA, outputs[i++].Param.Name, () => value);
      TrySetData(DA, outputs[i++].Param.Name, () => source);
      TrySetData(DA, outputs[i++].Param.Name, () => target);
    }
  }
}
