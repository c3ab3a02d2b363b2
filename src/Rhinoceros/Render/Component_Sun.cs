/*
 * Defines a Grasshopper component that builds a Rhino render sun from optional inputs, or edits
 * one, and then breaks the result back out into its properties. SolveInstance reads the ten inputs
 * in array order. It starts from the attributes of the incoming sun, or from fresh defaults, and
 * overwrites only the values that were given. It then rebuilds the sun and writes it and each of
 * its fields to the outputs. Angles are stored in degrees. Each angle parameter converts to or
 * from radians when the user has switched its UseDegrees flag off.
 */
using System;
using System.Drawing;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace IOComponents.Rhinoceros.Render
{
  public class Component_Sun:ZuiComponent
  {
    /// <summary>
    /// Shared by all instances; the order of entries matters because SolveInstance walks this array
    /// by position, so reordering it shifts which value each TryGetData call reads into which
    /// variable.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelContent()
      {
        Name = "Sun",
        NickName = "S",
        Description = "The Rhino sun",
        Optional = true
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Boolean()
      {
        Name = "Enabled",
        NickName = "E",
        Description = "Defines if the sun is turned on (True) or off (False)",
        Optional = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Intensity",
        NickName = "I",
        Description = "Light intensity",
        Optional = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Time()
      {
        Name = "Date Time",
        NickName = "Dt",
        Description = "The observer's date and time. Note: This date and time are stored as the local sun time, i.e., the time you see in the Rhino UI under 'Local'.",
        Optional = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean()
      {
        Name = "Daylight Saving",
        NickName = "Ds",
        Description = "Is daylight savings turned on",
        Optional = true
      }, ParamRelevance.Tertiary),
      new ParamDefinition(new Param_Integer()
      {
        Name = "Daylight Saving Minutes",
        NickName = "Dsm",
        Description = "Daylight saving time in minutes",
        Optional = true
      }, ParamRelevance.Tertiary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Time Zone",
        NickName = "Tz",
        Description = "Offset from UTC+00:00",
        Optional = true
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Latitude",
        NickName = "La",
        Description = "Latitude on Earth. \r\n+90 = North pole, 0 = Equator, -90 = South pole",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Longitude",
        NickName = "Lo",
        Description = "Longitude on Earth.\r\n[-180..+180]",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "North",
        NickName = "N",
        Description = "The angle of North. North is the angle between positive World X axis and model North, as measured on World XY plane.\r\n[0..+360]",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Secondary)
    };

    /// <summary>
    /// Mirrors the input list in the same order, and SolveInstance writes to these by position, so
    /// both arrays and the TrySetData sequence must be kept in step.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelContent()
      {
        Name = "Sun",
        NickName = "S",
        Description = "The Rhino sun"
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Boolean()
      {
        Name = "Enabled",
        NickName = "E",
        Description = "Defines if the sun is turned on (True) or off (False)"
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Intensity",
        NickName = "I",
        Description = "Light intensity"
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Time()
      {
        Name = "Date Time",
        NickName = "Dt",
        Description = "The observer's date and time. Note: This date and time are stored as the local sun time, i.e., the time you see in the Rhino UI under 'Local'."
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean()
      {
        Name = "Daylight Saving",
        NickName = "Ds",
        Description = "Is daylight savings turned on"
      }, ParamRelevance.Tertiary),
      new ParamDefinition(new Param_Integer()
      {
        Name = "Daylight Saving Minutes",
        NickName = "Dsm",
        Description = "Daylight saving time in minutes"
      }, ParamRelevance.Tertiary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Time Zone",
        NickName = "Tz",
        Description = "Offset from UTC+00:00"
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Latitude",
        NickName = "La",
        Description = "Latitude on Earth. \r\n+90 = North pole, 0 = Equator, -90 = South pole",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "Longitude",
        NickName = "Lo",
        Description = "Longitude on Earth.\r\n[-180..+180]",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number()
      {
        Name = "North",
        NickName = "N",
        Description = "The angle of North. North is the angle between positive World X axis and model North, as measured on World XY plane.\r\n[0..+360]",
        AngleParameter = true,
        UseDegrees = true
      }, ParamRelevance.Secondary)
    };

    public override GH_Exposure Exposure => GH_Exposure.octonary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{2a0a5db2-f3e4-4680-9f7a-87cabcc0b165}");

    override protected Bitmap Icon => Properties.Resources.SunLight_24x24;

    /// <summary>
    /// Passes the display name, nickname, description and the category and subcategory taken from
    /// ModuleOptions to the base component.
    /// </summary>
    public Component_Sun() : base("Sun", "Sun", "Sun from Earth anchor point and date/time.", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory) { }

    override protected ParamDefinition[] Inputs => inputs;

    override protected ParamDefinition[] Outputs => outputs;

    override protected void SolveInstance(IGH_DataAccess DA)
    {
      // The counter advances once per read, so the nth TryGetData call below reads inputs[n]; its
      // out type must match that parameter's data.
      int inputIndex = 0;
      // A failed read ends the solve immediately, leaving every output unset for this iteration.
      if (!TryGetData<ModelRenderSun>(DA, inputs[inputIndex++].Param.Name, out var renderSun))
      { return; }

      if (!TryGetData<bool>(DA, inputs[inputIndex++].Param.Name, out var enabled)) return;
      if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var intensity)) return;
      if (!TryGetData<DateTime>(DA, inputs[inputIndex++].Param.Name, out var dateTime)) return;
      if (!TryGetData<bool>(DA, inputs[inputIndex++].Param.Name, out var daylightSavingEnabled)) return;
      if (!TryGetData<int>(DA, inputs[inputIndex++].Param.Name, out var daylightSavingMinutes)) return;
      if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var timeZone)) return;
      if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var latitude)) return;
      if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var longitude)) return;
      if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var north)) return;

      // When every input is null there is nothing to build, renderSun stays null, and the output
      // block below is skipped, so the component emits nothing.
      if (renderSun == null
        && enabled == null
        && intensity == null
        && dateTime == null
        && daylightSavingEnabled == null
        && daylightSavingMinutes == null
        && latitude == null
        && longitude == null
        && timeZone == null
        && north == null)
      { }
      else
      {
        // The North, Latitude and Longitude inputs are declared with UseDegrees on; if the user
        // turns it off, the value arrives in radians and is converted so the attributes always
        // hold degrees, e.g. 1.5708 becomes about 90.
        if (north != null && !(Params.Input[Params.IndexOfInputParam("North")] as Param_Number).UseDegrees)
        { north = Rhino.RhinoMath.ToDegrees((double)north); }

        if (latitude != null && !(Params.Input[Params.IndexOfInputParam("Latitude")] as Param_Number).UseDegrees)
        { latitude = Rhino.RhinoMath.ToDegrees((double)latitude); }

        if (longitude != null && !(Params.Input[Params.IndexOfInputParam("Longitude")] as Param_Number).UseDegrees)
        { longitude = Rhino.RhinoMath.ToDegrees((double)longitude); }

        // Create new sun from input parameters

        var attributes = renderSun?.ToAttributes() ?? new ModelRenderSun.Attributes();
        // Cleared on every rebuild, so the produced sun has Manual false even when the incoming
        // sun had it set.
        attributes.Manual = false;
        // Only non-null inputs overwrite the attributes, so any unset input keeps the value from
        // the incoming sun, or the default when there was none.
        if (enabled != null)
        { attributes.Enabled = enabled; }
        if (intensity != null)
        { attributes.Intensity = intensity; }
        if (dateTime != null)
        {
          // A date-only value keeps the existing time of day: it takes the time from the incoming
          // attributes, or the time of the document's active sun when there is none, and joins the
          // new date to it.
          if (GH_Convert.IsPureDate((DateTime)dateTime))
          {
            // The fallback needs ModelRenderSun.Active to have a DateTime; .Value is read without
            // a check.
            var time = GH_Convert.CreatePureTime(attributes.DateTime ?? new DateTime(ModelRenderSun.Active.DateTime.Value.TimeOfDay.Ticks));
            attributes.DateTime = GH_Convert.CombineDateAndTime((DateTime)dateTime, time);
          }
          else if (GH_Convert.IsPureTime((DateTime)dateTime))
          {
            var date = GH_Convert.CreatePureDate(attributes.DateTime?.Date ?? ModelRenderSun.Active.DateTime.Value.Date);
            attributes.DateTime = GH_Convert.CombineDateAndTime(date, (DateTime)dateTime);
          }
          else
          { attributes.DateTime = new DateTime(dateTime.Value.Ticks, DateTimeKind.Unspecified); }
        }
        if (daylightSavingEnabled != null)
        { attributes.DaylightSavingEnabled = daylightSavingEnabled; }
        if (daylightSavingMinutes != null)
        { attributes.DaylightSavingMinutes = daylightSavingMinutes; }
        if (timeZone != null)
        { attributes.TimeZone = timeZone; }
        if (latitude != null)
        { attributes.Latitude = latitude; }
        if (longitude != null)
        { attributes.Longitude = longitude; }
        if (north != null)
        { attributes.North = north; }
        // If the conversion does not yield a ModelRenderSun, renderSun becomes null and no outputs
        // are written.
        renderSun = attributes.ToModelData() as ModelRenderSun;
      }

      // Set the outputs
      if (renderSun != null)
      {
        // As with the inputs, each TrySetData call takes the next output by position, and the
        // order of these lines must follow the outputs array.
        int outputIndex = 0;
        // Values are passed as lambdas, so each property is only read when TrySetData invokes the
        // delegate.
        TrySetData<ModelRenderSun>(DA, outputs[outputIndex++].Param.Name, () => renderSun);
        TrySetData<bool?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.Enabled);
        TrySetData<double?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.Intensity);
        TrySetData<DateTime?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.DateTime);
        TrySetData<bool?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.DaylightSavingEnabled);
        TrySetData<int?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.DaylightSavingMinutes);
        TrySetData<double?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.TimeZone);
        // Stored angles are in degrees; if the user has switched this output's UseDegrees off, the
        // value is converted to radians, e.g. 90 becomes about 1.5708. A null latitude passes
        // through as null.
        TrySetData<double?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.Latitude != null && !(Params.Output[Params.IndexOfOutputParam("Latitude")] as Param_Number).UseDegrees ? Rhino.RhinoMath.ToRadians((double)renderSun.Latitude) : renderSun.Latitude);
        // Same degree-to-radian rule as Latitude, checked against the Longitude output's own flag.
        TrySetData<double?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.Longitude != null && !(Params.Output[Params.IndexOfOutputParam("Longitude")] as Param_Number).UseDegrees ? Rhino.RhinoMath.ToRadians((double)renderSun.Longitude) : renderSun.Longitude);
        // Same rule for North, checked against the North output's flag, so each output can be
        // switched to radians on its own.
        TrySetData<double?>(DA, outputs[outputIndex++].Param.Name, () => renderSun.North != null && !(Params.Output[Params.IndexOfOutputParam("North")] as Param_Number).UseDegrees ? Rhino.RhinoMath.ToRadians((double)renderSun.North) : renderSun.North);
      }
    }
  }
}
