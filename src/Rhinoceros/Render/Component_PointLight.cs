/*
 * Builds a Grasshopper point light from optional inputs and reports the resulting light's
 * properties back out. SolveInstance reads the seven inputs in the order of the inputs array and
 * starts from a fresh Light set to WorldPoint style. Each property takes the matching input if
 * given, else the value of the incoming light, else a fixed default. Intensity and shadow
 * intensity are rescaled between the units shown on the canvas and the units stored on the light,
 * and the outputs apply the inverse scaling, so outputs report values in the same units as the
 * inputs.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Render
{
  public class Component_PointLight : ZuiComponent
  {
    /// <summary>
    /// Every input is optional. SolveInstance reads them by name in exactly this order with a fixed
    /// type per read, so reordering entries here hands each TryGetData the wrong parameter. The
    /// Falloff description formats the enum members with D, so the numbers it lists are the
    /// integers the Falloff input expects.
    /// </summary>
    static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Param_Light()
      {
        Name="Point Light",
        NickName="Pl",
        Description="The Rhino point light",
        Optional=true
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Point()
      {
        Name="Location",
        NickName="L",
        Description="Location of the point light",
        Optional=true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean()
      {
        Name="Enabled",
        NickName="E",
        Description="Defines if the light is turned on (True) or off (False)",
        Optional=true
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Colour()
      {
        Name="Colour",
        NickName="C",
        Description="Diffuse color",
        Optional=true
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number()
      {
        Name="Intensity",
        NickName="I",
        Description="Light intensity",
        Optional=true
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number()
      {
        Name="Shadow Intensity",
        NickName="Si",
        Description="Shadow intensity",
        Optional=true
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Integer()
      {
        Name="Falloff",
        NickName="F",
        Description="Falloff: \r\n"+
                    $"{Light.Attenuation.Constant:D}) Constant\r\n"+
                    $"{Light.Attenuation.Linear:D}) Linear\r\n"+
                    $"{Light.Attenuation.InverseSquared:D}) Inverse Squared\r\n",
        Optional=true
      }, ParamRelevance.Secondary)
    };
    
    /// <summary>
    /// Outputs follow the same order as the inputs and are written by position in SolveInstance;
    /// Shadow Intensity is reported as a percentage.
    /// </summary>
    static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Light
        {
          Name = "Point Light",
          NickName = "Pl",
          Description = "The Rhino point light",
        }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Point
        {
          Name = "Location",
          NickName = "L",
          Description = "Location of the point light",
        }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean
        {
          Name = "Enabled",
          NickName = "E",
          Description = "Defines if the light is turned on (True) or off (False)",
        }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Colour
        {
          Name = "Colour",
          NickName = "C",
          Description = "Diffuse color",
        }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number
        {
          Name = "Intensity",
          NickName = "I",
          Description = "Light intensity",
        }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number
        {
          Name = "Shadow Intensity",
          NickName = "Si",
          Description = "Shadow intensity percentage",
        }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Integer
        {
          Name = "Falloff",
          NickName = "F",
          Description = "Falloff: \r\n"+
                        $"{Light.Attenuation.Constant:D}) Constant\r\n"+
                        $"{Light.Attenuation.Linear:D}) Linear\r\n"+
                        $"{Light.Attenuation.InverseSquared:D}) Inverse Squared\r\n"
        }, ParamRelevance.Secondary),
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{7ed18011-746c-415e-88a7-dd1c9d7ffc8d}");

    protected override Bitmap Icon => Properties.Resources.PointLight_24x24;

    public Component_PointLight()
      : base("Point Light", "Point Light", "Point Light",
        ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var paramIndex = 0;
      // Each read advances paramIndex; a failed read ends the solve with no outputs set.
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out GH_Light inLight))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out Point3d? inLocation))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out bool? inEnabled))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out Color? inColor))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out double? inIntensity))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out double? inShadowIntensity))
        return;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out Light.Attenuation? inFalloff))
        return;

      // With no input at all nothing is produced, so an unconnected component stays empty rather
      // than emitting a default light.
      if (inLight is null &&
          inLocation == null &&
          inEnabled == null &&
          inColor == null &&
          inIntensity == null &&
          inShadowIntensity == null &&
          inFalloff == null)
      {
        // Nothing to do; bail
        return;
      }
      // A new Light is always built and only its properties are set, so the incoming light value
      // is left as it was.
      var m_light = new GH_Light(new Light());

      m_light.Value.LightStyle = LightStyle.WorldPoint; // default
      // Each property falls back from the input, to the incoming light, to a default: with only
      // Location wired, the light is enabled, white, with constant falloff.
      m_light.Value.Location = inLocation ?? inLight?.Value?.Location ?? Point3d.Origin;
      m_light.Value.IsEnabled = inEnabled ?? inLight?.Value?.IsEnabled ?? true;
      m_light.Value.Diffuse = inColor ?? inLight?.Value?.Diffuse ?? Color.White;
      // Falloff is set before intensity because the intensity scale factor below depends on the
      // final attenuation type, whether it came from the input or from the incoming light.
      m_light.Value.AttenuationType = inFalloff ?? inLight?.Value?.AttenuationType ?? Light.Attenuation.Constant;
      // Negative intensities are raised to zero; a null stays null so the fallback below still
      // applies.
      inIntensity = inIntensity != null ? RhinoMath.Clamp(inIntensity.Value, 0, double.MaxValue) : inIntensity;

      // A null intensity makes the product null, so the ?? chain takes the incoming light's stored
      // intensity without rescaling. Example: 2 with Linear falloff stores 2000; with Constant
      // falloff it stores 2.
      m_light.Value.Intensity = inIntensity * (m_light.Value.AttenuationType > Light.Attenuation.Constant ? 1000 : 1) ?? inLight?.Value?.Intensity ?? 1;
      // Shadow intensity is a percentage clamped to 0–100, so 150 becomes 100 and -5 becomes 0.
      inShadowIntensity = inShadowIntensity != null ? Math.Min(100, Math.Max(0, inShadowIntensity.Value)) : inShadowIntensity;

      // Dividing by 100 stores a fraction, so 50 becomes 0.5; the fallback values are already
      // fractions and are not divided.
      m_light.Value.ShadowIntensity = (inShadowIntensity / 100D) ?? inLight?.Value?.ShadowIntensity ?? 1;

      // A Falloff integer that matches no enum member raises an error, and no outputs are set.
      if (!Enum.IsDefined(typeof(Light.Attenuation), m_light.Value.AttenuationType))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{(int)m_light.Value.AttenuationType}' is not a valid falloff value");

        return;
      }

      ///////////////////////
      // Set Output Params //
      ///////////////////////
      var i = 0;

      TrySetData(DA, outputs[i++].Param.Name, () => m_light);
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.Location);
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.IsEnabled);
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.Diffuse);
      // Dividing by the same factor used when storing returns input units: a stored 2000 with
      // Linear falloff reports 2.
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.Intensity / (m_light.Value.AttenuationType > Light.Attenuation.Constant ? 1000 : 1));
      // Converts the stored fraction back to a percentage, matching the Shadow Intensity input.
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.ShadowIntensity * 100.0);
      TrySetData(DA, outputs[i++].Param.Name, () => m_light.Value.AttenuationType);
    }
  }
}
