/*
 * Builds or edits an annotation units-settings value in Grasshopper by reading an optional source
 * settings object and thirteen optional overrides for length, fraction and angle display.
 * SolveInstance reads each input by position from the static inputs array. When any override is
 * present, it clamps negative counts and checks enum codes. It then copies the supplied values
 * onto an attributes object taken from the source, or onto a fresh one, and turns the result back
 * into settings. The final settings and each of its properties are written to outputs in the same
 * order as the outputs array, so both arrays and the read/write sequences must stay aligned.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using static Rhino.DocObjects.DimensionStyle;

namespace IOComponents.Rhinoceros.Annotations
{
    public class Component_AnnotationStyleUnits : ZuiComponent
    {
        #region Fields

        /// <summary>
        /// Input definitions in the exact order SolveInstance reads them through the d counter;
        /// inserting, removing or reordering an entry shifts every later read onto the wrong
        /// parameter. Only the first entry, the settings object, has Binding relevance, and all
        /// others are Primary. Every input is Optional, so any of them may arrive empty. The enum
        /// descriptions use the :D format, which prints each member's numeric value, so users see
        /// the integer codes they must type; these strings are built once when the static array is
        /// created.
        /// </summary>
        private static readonly ParamDefinition[] inputs = 
        {
            new ParamDefinition(new Param_AnnotationUnitsSettings{ Name = "Units Settings", NickName = "U", Description = "Units Settings", Optional = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Integer{ Name = "Length Units Format", NickName = "Lu", Description = $"Length units format: \r\n" +
                                                                                                                $"{LengthDisplay.ModelUnits:D}) Decimal model units\r\n" +
                                                                                                                $"{LengthDisplay.InchesFractional:D}) Fractional inches\r\n" +
                                                                                                                $"{LengthDisplay.FeetAndInches:D}) Fractional feet and inches\r\n" +
                                                                                                                $"{LengthDisplay.Millmeters:D}) Decimal millimeters\r\n" +
                                                                                                                $"{LengthDisplay.Centimeters:D}) Decimal centimeters\r\n" +
                                                                                                                $"{LengthDisplay.Meters:D}) Decimal meters\r\n" +
                                                                                                                $"{LengthDisplay.Kilometers:D}) Decimal kilometers\r\n" +
                                                                                                                $"{LengthDisplay.InchesDecimal:D}) Decimal inches\r\n" +
                                                                                                                $"{LengthDisplay.FeetDecimal:D}) Decimal feet\r\n" +
                                                                                                                $"{LengthDisplay.Miles:D}) Decimal miles", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Length Factor", NickName = "Lf", Description = "Length factor", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Linear Resolution", NickName = "Lr", Description = "Linear resolution", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Roundoff", NickName = "R", Description = "Roundoff", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_String { Name = "Prefix", NickName = "P", Description = "Prefix", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_String { Name = "Suffix", NickName = "S", Description = "Suffix", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Zero Suppression", NickName = "Zs", Description = $"Angle zero suppression: \r\n" +
                                                                                                              $"{ZeroSuppression.None:D}) No zero suppression\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressLeading:D}) Suppress leading zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressTrailing:D}) Suppress trailing zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressLeadingAndTrailing:D}) Suppress leading and trailing zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroFeet:D}) Suppress zero feet\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroInches:D}) Suppress zero inches.\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroFeetAndZeroInches:D}) Suppress zero feet and zero inches", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Fraction Format", NickName = "Ff", Description = $"Fraction format: \r\n" +
                                                                                                              $"{StackDisplayFormat.None:D}) No stacking\r\n" +
                                                                                                              $"{StackDisplayFormat.StackHorizontal:D}) Stack with horizontal line\r\n" +
                                                                                                              $"{StackDisplayFormat.StackDiagonal:D}) Stack with angled line", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Fraction Height Scale", NickName = "Fs", Description = "Fraction height scale", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angular Units Format", NickName = "Au", Description = $"Angular units format: \r\n" +
                                                                                                                  $"{AngleDisplayFormat.DecimalDegrees:D}) Decimal degrees\r\n" +
                                                                                                                  $"{AngleDisplayFormat.DegMinSec:D}) Degrees minutes seconds\r\n" +
                                                                                                                  $"{AngleDisplayFormat.Radians:D}) Decimal radians\r\n" +
                                                                                                                  $"{AngleDisplayFormat.Grads:D}) Decimal gradians", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angle Resolution", NickName = "Ar", Description = "Angle resolution", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Angle Roundoff", NickName = "Ao", Description = "Roundoff", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angle Zero Suppression", NickName = "Az", Description = $"Angle zero suppression: \r\n" +
                                                                                                                    $"{ZeroSuppression.None:D}) No zero suppression\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressLeading:D}) Suppress leading zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressTrailing:D}) Suppress trailing zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressLeadingAndTrailing:D}) Suppress leading and trailing zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroFeet:D}) Suppress zero feet\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroInches:D}) Suppress zero inches.\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroFeetAndZeroInches:D}) Suppress zero feet and zero inches", Optional = true }, ParamRelevance.Primary),
        };

        /// <summary>
        /// Output definitions mirror the inputs one for one, with the same names and order, and
        /// SolveInstance writes them through the p counter in that order. Keep this array, the
        /// inputs array and both sequences in SolveInstance in step when adding a property. Unlike
        /// the inputs, these outputs are not marked Optional.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_AnnotationUnitsSettings { Name = "Units Settings", NickName = "U", Description = "Units Settings" }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Integer { Name = "Length Units Format", NickName = "Lu", Description = $"Length units format: \r\n" +
                                                                                                                 $"{LengthDisplay.ModelUnits:D}) Decimal model units\r\n" +
                                                                                                                 $"{LengthDisplay.InchesFractional:D}) Fractional inches\r\n" +
                                                                                                                 $"{LengthDisplay.FeetAndInches:D}) Fractional feet and inches\r\n" +
                                                                                                                 $"{LengthDisplay.Millmeters:D}) Decimal millimeters\r\n" +
                                                                                                                 $"{LengthDisplay.Centimeters:D}) Decimal centimeters\r\n" +
                                                                                                                 $"{LengthDisplay.Meters:D}) Decimal meters\r\n" +
                                                                                                                 $"{LengthDisplay.Kilometers:D}) Decimal kilometers\r\n" +
                                                                                                                 $"{LengthDisplay.InchesDecimal:D}) Decimal inches\r\n" +
                                                                                                                 $"{LengthDisplay.FeetDecimal:D}) Decimal feet\r\n" +
                                                                                                                 $"{LengthDisplay.Miles:D}) Decimal miles" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Length Factor", NickName = "Lf", Description = "Length factor" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Linear Resolution", NickName = "Lr", Description = "Linear resolution" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Roundoff", NickName = "R", Description = "Roundoff" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_String { Name = "Prefix", NickName = "P", Description = "Prefix" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_String { Name = "Suffix", NickName = "S", Description = "Suffix" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Zero Suppression", NickName = "Zs", Description = $"Angle zero suppression: \r\n" +
                                                                                                              $"{ZeroSuppression.None:D}) No zero suppression\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressLeading:D}) Suppress leading zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressTrailing:D}) Suppress trailing zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressLeadingAndTrailing:D}) Suppress leading and trailing zeros\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroFeet:D}) Suppress zero feet\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroInches:D}) Suppress zero inches.\r\n" +
                                                                                                              $"{ZeroSuppression.SuppressZeroFeetAndZeroInches:D}) Suppress zero feet and zero inches" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Fraction Format", NickName = "Ff", Description = $"Fraction format: \r\n" +
                                                                                                              $"{StackDisplayFormat.None:D}) No stacking\r\n" +
                                                                                                              $"{StackDisplayFormat.StackHorizontal:D}) Stack with horizontal line\r\n" +
                                                                                                              $"{StackDisplayFormat.StackDiagonal:D}) Stack with angled line" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Fraction Height Scale", NickName = "Fs", Description = "Fraction height scale" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angular Units Format", NickName = "Au", Description = $"Angular units format: \r\n" +
                                                                                                                  $"{AngleDisplayFormat.DecimalDegrees:D}) Decimal degrees\r\n" +
                                                                                                                  $"{AngleDisplayFormat.DegMinSec:D}) Degrees minutes seconds\r\n" +
                                                                                                                  $"{AngleDisplayFormat.Radians:D}) Decimal radians\r\n" +
                                                                                                                  $"{AngleDisplayFormat.Grads:D}) Decimal gradians" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angle Resolution", NickName = "Ar", Description = "Angle resolution" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Angle Roundoff", NickName = "Ao", Description = "Roundoff" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Angle Zero Suppression", NickName = "Az", Description = $"Angle zero suppression: \r\n" +
                                                                                                                    $"{ZeroSuppression.None:D}) No zero suppression\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressLeading:D}) Suppress leading zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressTrailing:D}) Suppress trailing zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressLeadingAndTrailing:D}) Suppress leading and trailing zeros\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroFeet:D}) Suppress zero feet\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroInches:D}) Suppress zero inches.\r\n" +
                                                                                                                    $"{ZeroSuppression.SuppressZeroFeetAndZeroInches:D}) Suppress zero feet and zero inches" }, ParamRelevance.Primary),
        };

        #endregion Fields

        #region Properties

        /// <summary>
        /// Combines two exposure flags with bitwise OR, which sets the component's tab section and
        /// how prominently it is listed in the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
        /// <summary>
        /// Fixed identity of the component; Grasshopper uses this GUID to match saved definitions
        /// to the component, so changing it stops existing files from loading this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{2eccca8b-b190-4eef-9ead-0659ac1ef900}");
        /// <summary>
        /// Icon is loaded by resource name through BitmapExtension.LoadSVG each time the property
        /// is read.
        /// </summary>
        protected override Bitmap Icon => BitmapExtension.LoadSVG("UnitsAttribute");

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Passes the display name, short nickname, description, the category from
        /// ModuleOptions.ComponentsCategory and the "Annotations" subcategory to the base
        /// component; no other state is set up here.
        /// </summary>
        public Component_AnnotationStyleUnits()
          : base("Annotation Units Settings", "AS-Units", "Annotation Style Units Settings", ModuleOptions.ComponentsCategory, "Annotations")
        { }

        #endregion Constructors

        #region Protected methods

        /// <summary>
        /// Both properties return the shared static arrays, so the parameters registered with the
        /// base class are the same objects SolveInstance indexes by position.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Runs once per solution iteration. If the settings input cannot be read, it exits at
        /// once. If no override has a value, the incoming settings pass through unchanged.
        /// Otherwise invalid enum codes end the call with a warning and no outputs, and valid
        /// overrides produce new settings. Outputs are written only when a settings object exists
        /// at the end.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Running index into inputs; each read below uses d++ so it advances exactly once per
            // input, matching the array order.
            int d = 0;
            // Only this first read is checked: a false result ends the solve with nothing written.
            // The settings may still be null after a successful read, which the ?. fallback
            // further down handles.
            if (!TryGetData(DA, inputs[d++].Param.Name, out AnnotationUnitsSettings unitSettings))
                return;

            // The integer inputs for length format, zero suppression, fraction format and angle
            // format are read straight into nullable enum types. Their return values are ignored,
            // so a missing value is left for the HasValue checks that follow.
            TryGetData(DA, inputs[d++].Param.Name, out LengthDisplay? l);
            TryGetData(DA, inputs[d++].Param.Name, out double? lf);
            TryGetData(DA, inputs[d++].Param.Name, out int? lr);
            TryGetData(DA, inputs[d++].Param.Name, out double? len_rounding);
            // le takes the Prefix input and lu the Suffix input; they are strings, so absence
            // shows up as null rather than through HasValue.
            TryGetData(DA, inputs[d++].Param.Name, out string le);
            TryGetData(DA, inputs[d++].Param.Name, out string lu);
            TryGetData(DA, inputs[d++].Param.Name, out ZeroSuppression? lz);
            TryGetData(DA, inputs[d++].Param.Name, out StackDisplayFormat? ff);
            TryGetData(DA, inputs[d++].Param.Name, out double? fs);
            TryGetData(DA, inputs[d++].Param.Name, out AngleDisplayFormat? au);
            TryGetData(DA, inputs[d++].Param.Name, out int? ar);
            TryGetData(DA, inputs[d++].Param.Name, out double? ang_rounding);
            TryGetData(DA, inputs[d++].Param.Name, out ZeroSuppression? az);

            // The whole rebuild is skipped when none of the thirteen overrides holds a value, so
            // the incoming settings reach the outputs untouched and no validation warnings can
            // occur.
            if (AnyHasValue(l, lf, lr, len_rounding, le, lu, lz, ff, fs, au, ar, ang_rounding, az))
            {
                // Lifted comparisons on nullables are false when the value is null, so these
                // clamps only touch supplied negatives. For example, Lr = -3 becomes 0 and Fs =
                // -0.5 becomes 0, while a missing value stays null. Length factor and both
                // roundoff values are not clamped.
                if (lr < 0)
                    lr = 0;
                if (fs < 0)
                    fs = 0;
                if (ar < 0)
                    ar = 0;

                // Enum.IsDefined is given the boxed nullable, which boxes the underlying enum
                // value when one is present. An integer with no matching named member therefore
                // fails here. The checks run in the order length format, fraction format, angle
                // format, length zero suppression and angle zero suppression, and the first
                // failure stops the method.
                if (l.HasValue)
                    if (!Enum.IsDefined(typeof(LengthDisplay), l))
                    {
                        // Returning here comes before any attribute is changed and any output is
                        // set, so a bad code leaves the component with a warning and empty
                        // outputs, not a partly applied settings object.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{l}' is not a valid length units format value");
                        return;
                    }

                // Same check for the fraction stacking format. For example, an Ff value outside
                // the three listed codes triggers the warning below.
                if (ff.HasValue)
                    if (!Enum.IsDefined(typeof(StackDisplayFormat), ff))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{ff}' is not a valid fraction format value");
                        return;
                    }

                // Same check for the angular display format against the four listed codes.
                if (au.HasValue)
                    if (!Enum.IsDefined(typeof(AngleDisplayFormat), au))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{au}' is not a valid angular units format value");
                        return;
                    }

                // The length zero suppression code is checked against every ZeroSuppression
                // member, including the feet and inches options.
                if (lz.HasValue)
                    if (!Enum.IsDefined(typeof(ZeroSuppression), lz))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{lz}' is not a valid zero suppression value");
                        return;
                    }

                // The angle zero suppression code is checked against the same ZeroSuppression
                // enum, so it accepts the same set of codes as the length setting.
                if (az.HasValue)
                    if (!Enum.IsDefined(typeof(ZeroSuppression), az))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{az}' is not a valid angle zero suppression value");
                        return;
                    }

                // Starts from the attributes of the incoming settings when there are any, or from
                // a default Attributes instance when the settings are null, so overrides are
                // layered on top of existing values rather than replacing the whole object.
                var attrs = unitSettings?.ToAttributes() ?? new AnnotationUnitsSettings.Attributes();
                // Each block copies a value only when it was supplied. Attributes not mentioned in
                // the inputs keep the value taken from the source settings or the default.
                if (lf.HasValue)
                    attrs.LengthFactor = lf;
                if (lr.HasValue)
                    attrs.LengthResolution = lr;
                if (len_rounding.HasValue)
                    attrs.LengthRoundoff = len_rounding;
                if (ar.HasValue)
                    attrs.AngleResolution = ar;
                if (ang_rounding.HasValue)
                    attrs.AngleRoundoff = ang_rounding;
                if (l.HasValue)
                    attrs.LengthDisplay = l;
                if (ff.HasValue)
                    attrs.StackFractionFormat = ff;
                if (au.HasValue)
                    attrs.AngleFormat = au;
                if (lz.HasValue)
                    attrs.LengthZeroSuppression = lz;
                if (az.HasValue)
                    attrs.AngleZeroSuppression = az;
                // Strings are checked against null only, so an empty Prefix or Suffix counts as
                // supplied and overwrites an existing one with the empty string.
                if (le != null)
                    attrs.LengthPrefix = le;
                if (lu != null)
                    attrs.LengthSuffix = lu;
                // Fraction height scale is applied last; by this point a negative entry has
                // already been clamped to 0.
                if (fs.HasValue)
                    attrs.StackHeightScale = fs;

                // Converts the edited attributes back into settings. The as cast gives null if
                // ToModelData returns any other type, which the guard below turns into no outputs.
                unitSettings = attrs.ToModelData() as AnnotationUnitsSettings;
            }

            // Null here means either the settings read succeeded with no value and no overrides
            // were given, or the conversion above did not produce AnnotationUnitsSettings; in both
            // cases every output is left unset.
            if (unitSettings != null)
            {
                // Output index that advances once per write, so the sequence below must follow the
                // outputs array exactly.
                int p = 0;

                // Each value is passed as a lambda, so it is read from unitSettings inside
                // TrySetData rather than here. The first output is the settings object itself,
                // followed by its properties in the same order as the inputs.
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthDisplay);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthFactor);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthResolution);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthRoundoff);
                // Prefix and suffix come from the settings object, so they reflect any le and lu
                // overrides applied above.
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthPrefix);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthSuffix);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.LengthZeroSuppression);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.StackFractionFormat);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.StackHeightScale);
                // From here on the outputs are the angle properties, ending with angle zero
                // suppression, which matches the last entry in outputs.
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.AngleFormat);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.AngleResolution);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.AngleRoundoff);
                TrySetData(DA, outputs[p++].Param.Name, () => unitSettings.AngleZeroSuppression);
            }
        }

        #endregion Protected methods
    }
}
