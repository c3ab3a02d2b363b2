/*
 * Builds a Rhino world linear light from an optional incoming light and optional property
 * overrides, then outputs the finished light and each of its properties. Every solve creates a
 * fresh Light. Each property takes the explicit input first, then the incoming light's value, then
 * a built-in default. The input and output arrays are kept in the same order, and SolveInstance
 * walks both with a running index. Intensity and shadow intensity are scaled between user-facing
 * units and stored values on the way in, and the scaling is undone on the way out.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Render;

public class Component_LinearLight : ZuiComponent
{
    /// <summary>
    /// The order here is load-bearing. SolveInstance reads these entries by an incrementing index
    /// and expects the types it passes to TryGetData in exactly this sequence, so reordering must
    /// be mirrored there.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
        new ParamDefinition(new Param_Light
        {
            Name = "Linear Light",
            NickName = "Ll",
            Description = "The Rhino linear light",
            Optional = true,
        }, ParamRelevance.Binding),
        new ParamDefinition(new Param_Line
        {
            Name = "Line",
            NickName = "L",
            Description = "The axis of the linear light cylinder",
            Optional = true,
        }, ParamRelevance.Primary),
        new ParamDefinition(new Param_Boolean
        {
            Name = "Enabled",
            NickName = "E",
            Description = "Defines if the light is turned on (True) or off (False)",
            Optional = true,
        }, ParamRelevance.Secondary),
        new ParamDefinition(new Param_Colour
        {
            Name = "Colour",
            NickName = "C",
            Description = "Diffuse color",
            Optional = true,
        }, ParamRelevance.Secondary),
        new ParamDefinition(new Param_Number
        {
            Name = "Intensity",
            NickName = "I",
            Description = "Light intensity",
            Optional = true,
        }, ParamRelevance.Secondary),
        new ParamDefinition(new Param_Number
        {
            Name = "Shadow Intensity",
            NickName = "Si",
            Description = "Shadow intensity",
            Optional = true,
        }, ParamRelevance.Secondary),
        new ParamDefinition(new Param_Integer
        {
            Name = "Falloff",
            NickName = "F",
            Description = "Falloff: \r\n"
                          + $"{Light.Attenuation.Constant:D}) Constant\r\n"
                          + $"{Light.Attenuation.Linear:D}) Linear\r\n"
                          + $"{Light.Attenuation.InverseSquared:D}) Inverse Squared\r\n",
            Optional = true,
        }, ParamRelevance.Secondary)
    };

    /// <summary>
    /// Mirrors the inputs one for one, so a light fed back through the component reproduces the
    /// same values. SolveInstance fills these by index in this order.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
        new ParamDefinition(new Param_Light
        {
            Name = "Linear Light",
            NickName = "Ll",
            Description = "The Rhino linear light",
        }, ParamRelevance.Binding),
        new ParamDefinition(new Param_Line
        {
            Name = "Line",
            NickName = "L",
            Description = "The axis of the linear light cylinder",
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
            Description = "Falloff: \r\n"
                          + $"{Light.Attenuation.Constant:D}) Constant\r\n"
                          + $"{Light.Attenuation.Linear:D}) Linear\r\n"
                          + $"{Light.Attenuation.InverseSquared:D}) Inverse Squared\r\n",
        }, ParamRelevance.Secondary)
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new("6a0cd7cc-1cfc-4696-a5cf-c9fe6e520768");
    protected override Bitmap? Icon => IOComponents.Properties.Resources.LinearLight_24x24;

    public Component_LinearLight() : base("Linear Light", "Linear Light", "Linear Light", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
    { }

    /// <summary>
    /// Both overrides return the static arrays, so every instance of the component shares the same
    /// definitions.
    /// </summary>
    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        // Each TryGetData that returns false ends the solve before any output is set.
        var i = 0;
        if (!TryGetData(DA, inputs[i++].Param.Name, out GH_Light? m_input_light)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out Line? input_line)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out bool? input_enable)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out Color? input_color)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out double? input_intensity)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out double? input_shadow_intensity)) return;
        if (!TryGetData(DA, inputs[i++].Param.Name, out Light.Attenuation? input_falloff)) return;

        // With every input empty, the component outputs nothing instead of a default light.
        if (m_input_light == null && !input_line.HasValue && !input_enable.HasValue && !input_color.HasValue && !input_intensity.HasValue && !input_shadow_intensity.HasValue && !input_falloff.HasValue) 
            return;

        // An invalid line is an error only when a line was supplied. A missing line falls back to
        // the incoming light or the defaults.
        if (input_line.HasValue)
            if (!input_line.Value.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Line is invalid");
                return;
            }

        // A new Light is built here, so the incoming light's Value is only read, never assigned
        // to.
        var m_light = new GH_Light(new Light()) { Value = { LightStyle = LightStyle.WorldLinear } };
        // The precedence for this and the following properties is: explicit input, then the
        // incoming light, then the default.
        m_light.Value.Location = input_line?.From ?? m_input_light?.Value?.Location ?? Point3d.Origin;
        m_light.Value.Direction = input_line?.Direction ?? m_input_light?.Value?.Direction ?? Vector3d.XAxis * 10;
        // When a line is given, Length receives the same vector as Direction. Without any source,
        // both become 10 units along X.
        m_light.Value.Length = input_line?.Direction ?? m_input_light?.Value?.Length ?? Vector3d.XAxis * 10;
        m_light.Value.Width = m_light.Value.PerpendicularDirection * m_light.Value.Length.Length / 20;
        m_light.Value.IsEnabled = input_enable ?? m_input_light?.Value?.IsEnabled ?? true;
        m_light.Value.Diffuse = input_color ?? m_input_light?.Value?.Diffuse ?? Color.White;
        // Without any source, the falloff is the enum value 0.
        m_light.Value.AttenuationType = input_falloff ?? m_input_light?.Value?.AttenuationType ?? default;
        // A negative intensity becomes 0. There is no upper limit.
        if (input_intensity != null) input_intensity = RhinoMath.Clamp(input_intensity.Value, 0, double.MaxValue);
        // A falloff above 0 multiplies the input by 1000, so an input of 2 is stored as 2000; with
        // falloff 0 it stays 2. A null input makes the product null, so the incoming light's
        // stored intensity is used unscaled.
        m_light.Value.Intensity = (input_intensity * (m_light.Value.AttenuationType > 0 ? 1000 : 1)) ?? m_input_light?.Value?.Intensity ?? 1;
        // Shadow intensity is entered as a percentage and limited to 0 through 100. For example,
        // 150 becomes 100 and -5 becomes 0.
        if (input_shadow_intensity != null)
        {
            if (input_shadow_intensity <= 0)
                input_shadow_intensity = 0;
            else if (input_shadow_intensity >= 100)
                input_shadow_intensity = 100;
        }
        // The percentage is stored as a fraction, so 50 becomes 0.5. The default of 1 means full
        // shadow.
        m_light.Value.ShadowIntensity = (input_shadow_intensity / 100) ?? m_input_light?.Value?.ShadowIntensity ?? 1;

        // This check runs after every property has been assigned. An integer falloff that matches
        // no enum member, such as 7, produces a warning and leaves all outputs unset.
        if (!Enum.IsDefined(typeof(Light.Attenuation), m_light.Value.AttenuationType))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{(int)m_light.Value.AttenuationType}' is not a valid falloff value");
            return;
        }

        // o walks the outputs in the same order as i walked the inputs.
        var o = 0;
        TrySetData(DA, outputs[o++].Param.Name, () => m_light);
        // The axis line is rebuilt from Location and Direction, so it matches the input line
        // whenever one was supplied.
        TrySetData(DA, outputs[o++].Param.Name, () => new Line(m_light.Value.Location, m_light.Value.Location + m_light.Value.Direction));
        TrySetData(DA, outputs[o++].Param.Name, () => m_light.Value.IsEnabled);
        TrySetData(DA, outputs[o++].Param.Name, () => m_light.Value.Diffuse);
        // This undoes the factor of 1000 applied on input, so a stored 2000 with falloff above 0
        // is reported as 2 and round-trips unchanged.
        TrySetData(DA, outputs[o++].Param.Name, () => m_light.Value.Intensity / (m_light.Value.AttenuationType > 0 ? 1000 : 1));
        // This converts the stored fraction back to a percentage, so 0.5 is reported as 50.
        TrySetData(DA, outputs[o++].Param.Name, () => m_light.Value.ShadowIntensity * 100);
        TrySetData(DA, outputs[o++].Param.Name, () => m_light.Value.AttenuationType);
    }
}
