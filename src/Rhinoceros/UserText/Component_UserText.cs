/*
 * Reads model content plus optional key and value lists, edits the content's key/value user text
 * according to a mode picked from the context menu, and outputs the edited content along with keys
 * and values. The mode is saved and loaded by Write and Read and shown as the component message
 * before each solve. Each mode click records an undo step and expires the solution. SolveInstance
 * converts values to invariant strings with ToRoundtripString, pairs them with the keys and
 * applies the mode's range operation to the existing user text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;

namespace IOComponents.Rhinoceros.UserText;

public class Component_UserText : ZuiComponent
{
    #region constants

    private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("UserText");

    #endregion

    #region parameters

    /// <summary>
    /// SolveInstance reads these by position with an incrementing index, so reordering the array
    /// changes which input each read gets.
    /// </summary>
    private static readonly ParamDefinition[] inputs =
    {
        new ParamDefinition(new Param_ModelContent
        {
            Name = "Content",
            NickName = "C",
            Description = "Model Content"
        }),
        new ParamDefinition(new Param_String
        {
            Name = "Keys",
            NickName = "K",
            Description = "Keys",
            Optional = true,
            Access = GH_ParamAccess.list
        }, ParamRelevance.Primary),
        new ParamDefinition(new Param_GenericObject
        {
            Name = "Values",
            NickName = "V",
            Description = "Values",
            Optional = true,
            Access = GH_ParamAccess.list
        }, ParamRelevance.Primary)
    };

    /// <summary>
    /// Outputs are also filled by position; Values is output as strings even though the Values
    /// input accepts any object.
    /// </summary>
    private static readonly ParamDefinition[] outputs =
    {
        new ParamDefinition(new Param_ModelContent
        {
            Name = "Content",
            NickName = "C",
            Description = "Model Content"
        }),
        new ParamDefinition(new Param_String
        {
            Name = "Keys",
            NickName = "K",
            Description = "Keys",
            Access = GH_ParamAccess.list
        }, ParamRelevance.Primary),
        new ParamDefinition(new Param_String
        {
            Name = "Values",
            NickName = "V",
            Description = "Values",
            Access = GH_ParamAccess.list
        }, ParamRelevance.Primary)
    };

    #endregion

    #region properties

    /// <summary>
    /// The integer values are what Write stores and Read casts back, so renumbering a member
    /// changes the meaning of saved documents.
    /// </summary>
    private enum UserTextMode
    {
        Remove = -1,
        Replace = 0,
        Merge = 1,
        Update = 2,
        Ensure = 3,
    }

    private UserTextMode Mode { get; set; } = UserTextMode.Merge;

    #endregion

    public Component_UserText() : base("User Text", "U-Text",
      "Modify the key/value pair text collection of a model element.",
      ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
    {
    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;
    public override GH_Exposure Exposure => GH_Exposure.primary;
    public override Guid ComponentGuid => new Guid("{3da3fd40-b2fb-483c-8d1a-1b557eba66cd}");
    protected override Bitmap Icon => _icon24x24;

    public override bool Read(GH_IReader reader)
    {
        // If the document has no "UserTextMode" entry, value stays 0 and the mode loads as
        // Replace, not the Merge default.
        var value = 0;

        _ = reader.TryGetInt32("UserTextMode", ref value);

        Mode = (UserTextMode)value;

        return base.Read(reader);
    }

    public override bool Write(GH_IWriter writer)
    {
        writer.SetInt32("UserTextMode", (int)Mode);

        return base.Write(writer);
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);

        GH_DocumentObject.Menu_AppendSeparator(menu);

        // Items are added in the order Ensure, Update, Merge, Replace, Remove, and the checkmark
        // marks whichever one equals the current Mode.
        Menu_AppendItem(menu, UserTextMode.Ensure.ToString(), EnsureModeClick, null, true, Mode == UserTextMode.Ensure)
            .ToolTipText = "When selected, the key/value pair(s) will be merged with the existing user text collection." + Environment.NewLine +
            "If a key already exists in the collection, the value will not be updated.";

        Menu_AppendItem(menu, UserTextMode.Update.ToString(), UpdateModeClick, null, true, Mode == UserTextMode.Update)
            .ToolTipText = "When selected, the key/value pair(s) will be merged with the existing user text collection." + Environment.NewLine +
            "Only if a key already exists in the collection, the value will be updated.";

        Menu_AppendItem(menu, UserTextMode.Merge.ToString(), MergeModeClick, null, true, Mode == UserTextMode.Merge)
            .ToolTipText = "When selected, the key/value pair(s) will be merged with the existing user text collection." + Environment.NewLine +
            "If a key already exists in the collection, the value will be updated.";

        Menu_AppendItem(menu, UserTextMode.Replace.ToString(), ReplaceModeClick, null, true, Mode == UserTextMode.Replace)
            .ToolTipText = @"When selected, all existing user text items in the collection will be removed before setting the new key/value pair(s).";

        Menu_AppendItem(menu, UserTextMode.Remove.ToString(), RemoveModeClick, null, true, Mode == UserTextMode.Remove)
            .ToolTipText = @"When selected, any key/value pair(s) matching the input key and value will be removed from the user text collection";
    }

    private void EnsureModeClick(object sender, EventArgs e)
    {
        // Returning early when the mode is already selected avoids an empty undo record and a
        // needless recompute; the other mode handlers follow the same pattern.
        if (Mode == UserTextMode.Ensure) return;

        RecordUndoEvent("User Text Mode Ensure");
        Mode = UserTextMode.Ensure;
        // Expiring the solution makes outputs and the message reflect the new mode at once.
        ExpireSolution(true);
    }

    private void UpdateModeClick(object sender, EventArgs e)
    {
        if (Mode == UserTextMode.Update) return;

        RecordUndoEvent("User Text Mode Update");
        Mode = UserTextMode.Update;
        ExpireSolution(true);
    }

    private void MergeModeClick(object sender, EventArgs e)
    {
        if (Mode == UserTextMode.Merge) return;

        RecordUndoEvent("User Text Mode Merge");
        Mode = UserTextMode.Merge;
        ExpireSolution(true);
    }

    private void ReplaceModeClick(object sender, EventArgs e)
    {
        if (Mode == UserTextMode.Replace) return;

        RecordUndoEvent("User Text Mode Replace");
        Mode = UserTextMode.Replace;
        ExpireSolution(true);
    }

    private void RemoveModeClick(object sender, EventArgs e)
    {
        if (Mode == UserTextMode.Remove) return;

        RecordUndoEvent("User Text Mode Remove");
        Mode = UserTextMode.Remove;
        ExpireSolution(true);
    }

    protected override void BeforeSolveInstance()
    {
        base.BeforeSolveInstance();
        // Set before solving so the message shown under the component always names the mode used
        // for this solve.
        Message = Mode.ToString();
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        var i = 0;

        // Content is required; without it the solve ends and no outputs are set.
        if (!TryGetData(DA, inputs[i++].Param.Name, out IGH_Goo content)) return;
        GetDataList(DA, inputs[i++].Param.Name, out string[] keys);
        GetDataList(DA, inputs[i++].Param.Name, out IGH_Goo[] values);

        if (content is IGH_UserTextHolder model)
        {
            // set user text

            var userText = model.UserText;

            var j = 0;

            // With no keys the content passes through unchanged, and its whole existing key and
            // value collections are output.
            if (keys == null)
            {
                j = 0;
                _ = TrySetData(DA, outputs[j++].Param.Name, () => model);
                _ = TrySetDataList(DA, outputs[j++].Param.Name, () => userText.Keys);
                _ = TrySetDataList(DA, outputs[j++].Param.Name, () => userText.Values);

                return;
            }

            // Each value becomes a culture-invariant string, so for example the number 3 is stored
            // as "3.0".
            var vs = values?.Select(x => ToRoundtripString(x));

            // When no values are given, Remove gets an empty value sequence and Ensure a single
            // empty string. Merge, Update and Replace leave vs null, so kvs stays null and the
            // existing user text is kept unchanged.
            if (vs == null)
                switch (Mode)
                {
                    case UserTextMode.Remove:
                        vs = Array.Empty<string>();
                        break;
                    case UserTextMode.Merge:
                    case UserTextMode.Update:
                    case UserTextMode.Replace:
                        vs = null;
                        break;
                    case UserTextMode.Ensure:
                        vs = new string[1] { string.Empty };
                        break;
                }

            // kvs is null only when vs is null.
            var kvs = vs == null ? null : keys.ZipOrLast(vs, (x, y) => new KeyValuePair<string, string>(x, y));

            if (kvs != null)
                switch (Mode)
                {
                    case UserTextMode.Remove:
                        userText = userText.RemoveRange(kvs);
                        break;
                    case UserTextMode.Merge:
                        userText = userText.MergeRange(kvs);
                        break;
                    case UserTextMode.Replace:
                        // Replace builds a fresh collection from the pairs alone, discarding every
                        // existing entry.
                        userText = new ModelUserText(kvs);
                        break;
                    case UserTextMode.Update:
                        userText = userText.UpdateRange(kvs);
                        break;
                    case UserTextMode.Ensure:
                        userText = userText.EnsureRange(kvs);
                        break;
                }

            // SetUserText returns a model that replaces the local one, and that returned model is
            // what goes to the Content output.
            model = model.SetUserText(userText);

            // only valid keys should be outputted

            var k = 0;
            _ = TrySetData(DA, outputs[k++].Param.Name, () => model);
            // The keys output lines up with the input keys. A key that is absent after the edit
            // gives null in its slot, for example "a" after Remove deletes it.
            _ = TrySetDataList(DA, outputs[k++].Param.Name, () => keys.Select(x => userText.ContainsKey(x) ? x : null));
            // Values are looked up in the edited collection, one per input key, in the same order
            // as the keys output.
            _ = TrySetDataList(DA, outputs[k++].Param.Name, () => keys.Select(x => userText[x]));
        }
        else
        {
            // unsupported model
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{content.TypeName} does not support User Text");
        }
    }

    /// <summary>
    /// Converts a value to the text stored in user text, with special handling for numbers,
    /// colours, times, cultures and model content; anything else falls back to ToString.
    /// </summary>
    private static string ToRoundtripString(IGH_Goo goo)
    {
        switch (goo)
        {
            case GH_Number x:
                // The "R" format preserves the double's full value; the code below then makes sure
                // whole numbers still show a decimal point.
                var str = x.Value.ToString("R", CultureInfo.InvariantCulture);

                if (str.Contains('.')) return str;

                var index = str.IndexOf('E');

                // A dot is inserted before the exponent, and only in this case the result is
                // lowercased. For example, 1E+20 becomes "1.0e+20" and 42 becomes "42.0"; a number
                // such as "1.5E+20" is returned unchanged by the check above.
                return index < 0 ? str + ".0" : str.Insert(index, ".0").ToLowerInvariant();

            case GH_Colour c:
                // Opaque colours are written as #RRGGBB, and any other alpha is appended as a
                // fourth hex pair. For example, red with alpha 128 becomes "#FF000080".
                if (c.Value.A == 255) return $"#{c.Value.R:X2}{c.Value.G:X2}{c.Value.B:X2}".ToString(CultureInfo.InvariantCulture);
                return $"#{c.Value.R:X2}{c.Value.G:X2}{c.Value.B:X2}{c.Value.A:X2}".ToString(CultureInfo.InvariantCulture);

            case GH_Time t:
                switch (GH_Convert.GetTimeKind(t.Value))
                {
                    case GH_TimeKind.Time:
                        // Time-only values drop zero seconds, so 9:05:00 becomes "09:05" while
                        // 9:05:30 becomes "09:05:30".
                        if (t.Value.Second == 0) return $"{t.Value.Hour:D2}:{t.Value.Minute:D2}".ToString(CultureInfo.InvariantCulture);
                        return $"{t.Value.Hour:D2}:{t.Value.Minute:D2}:{t.Value.Second:D2}".ToString(CultureInfo.InvariantCulture);

                    case GH_TimeKind.Date:
                        return $"{t.Value.Year:D4}-{t.Value.Month:D2}-{t.Value.Day:D2}".ToString(CultureInfo.InvariantCulture);

                    case GH_TimeKind.DateTime:
                        // The "s" sortable format gives the pattern yyyy-MM-ddTHH:mm:ss.
                        return t.Value.ToString("s", CultureInfo.InvariantCulture);
                }
                // A time kind other than these three leaves the switch and uses the ToString
                // fallback.
                break;

            case GH_Culture i:
                // Uses the culture's name, which is null when the culture value is null.
                return i.Value?.Name;

            case ModelContent m:
                return m.DisplayName;
        }

        // A null input returns null here instead of throwing.
        return goo?.ToString();
    }
}
