/*
 * Provides a contextual text input that, when run interactively, reads strings on the Rhino
 * command line and can offer a user-defined list of preset names as clickable command options. The
 * presets are edited in a value-list dialog opened from the context menu, and each edit is
 * recorded for undo. Write saves them as a count plus one chunk per item, and Read restores them
 * before the base state. ToT turns any value into text, and FromT unwraps it to a plain string.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;

using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using IOComponents.Properties;

namespace IOComponents.Contextual
{
    [Guid("FED87BDD-8327-49CD-949C-09D70F3C345C")]
    public sealed class GetStringParameter : ContextualParameter<GH_String>
    {
        /// <summary>
        /// Preset items edited in the dialog. Only their Name is used at the prompt, while both
        /// Name and Expression are persisted.
        /// </summary>
        private List<GH_ValueListItem> Presets { get; set; } = new List<GH_ValueListItem>();

        public GetStringParameter() : base("Get String", "Get String", "Contextual text input.")
        {
        }
        protected override Bitmap Internal_Icon_24x24 => ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(new Guid("3EDE854E-C753-40eb-84CB-B48008F14FD4")));

        protected internal override string HtmlHelp_Source()
        {
            var html = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this) { Title = "Get String Contextual Parameter", WebPageURI = "https://discourse.teltera.com/" };
            html.Description = "Contextual get parameters (ie. Get String, Get Point, etc.) are labeled this way because they behave differently depending on the context in " +
                "which they are applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +
                "<BR><BR>" + Environment.NewLine +
                "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings may only ever be used in one or the other " +
                "context.<BR><BR>" + Environment.NewLine +
                "The following settings can be controlled by right-clicking on this parameter:" + "<BR><BR>" + Environment.NewLine +

                "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component." + "<BR><BR>" + Environment.NewLine +

                "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." + Environment.NewLine +
                     "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values." +
                "<BR><BR>" + Environment.NewLine +

                "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " + Environment.NewLine +
                     "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " + Environment.NewLine +
                     "minimum number of values to accept for this input." + "<BR><BR>" + Environment.NewLine +

                "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." + Environment.NewLine +
                    "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " + Environment.NewLine +
                    "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " + Environment.NewLine +
                    "values to accept for this input." + "<BR><BR>" + Environment.NewLine +

                "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " + Environment.NewLine +
                     "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input." + "<BR><BR>" + Environment.NewLine +
                "&#9679; <b>Presets</b>- This optional setting is only used in the Grasshopper Player context. This dialog allows you to set a list of " + Environment.NewLine +
                     "predefined options which will be displayed to the user via the command line prompt.";

            return html.HtmlFormat();
        }

        protected override GH_String ToT(object value)
        {
            switch (value)
            {
                case string str:
                    return new GH_String(str);

                default:
                    // Non-string values are stored as their ToString text.
                    return new GH_String(value.ToString());
            }
        }

        protected override object FromT(GH_String value) => value.Value;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The count is written first so Read knows how many indexed ListItem chunks to look
            // for.
            writer.SetInt32("ListCount", Presets.Count);
            for (var i = 0; i < Presets.Count; i++)
            {
                var chunk = writer.CreateChunk("ListItem", i);
                chunk.SetString("Name", Presets[i].Name);
                chunk.SetString("Expression", Presets[i].Expression);
            }

            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Cleared first so that reading into an existing instance does not append to old
            // presets.
            Presets.Clear();

            var count = 0;
            // Without a ListCount entry no presets are read. A missing chunk logs an error and is
            // skipped, so later presets move up one position.
            if (reader.TryGetInt32("ListCount", ref count)) for (var i = 0; i < count; i++)
                {
                    var chunk = reader.FindChunk("ListItem", i);
                    if (chunk is null) reader.AddMessage("Missing chunk for List Value: " + i, GH_IO.Serialization.GH_Message_Type.error);
                    else
                    {
                        var name = chunk.GetString("Name");
                        var expression = chunk.GetString("Expression");

                        var item = new GH_ValueListItem(name, expression);
                        Presets.Add(item);
                    }
                }

            return base.Read(reader);
        }

        protected override void Menu_AppendContextualItems(System.Windows.Forms.ToolStripDropDown menu) => Menu_AppendItem(menu, "Presets…", PresetsClickedHandler);
        private void PresetsClickedHandler(object sender, EventArgs e)
        {
            var editor = new GH_ValueListEditor();
            // The editor starts from the current presets; on OK with changes, it replaces the
            // whole list.
            editor.AssignValues(Presets);
            GH_WindowsFormUtil.CenterFormOnCursor(editor, true);

            if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK && editor.Changed)
            {
                var doc = OnPingDocument();
                // The undo event is recorded before the list is replaced so it can capture the
                // previous presets. With no document, the change happens without an undo record.
                doc?.UndoUtil.RecordGenericObjectEvent("Value List Change", this);

                Presets.Clear();
                Presets.AddRange(editor.RetrieveValues());
            }
        }

        /// <summary>
        /// Uses the same collection loop as the generic data input, but answers stay plain text and
        /// presets appear as options. Returns true only if at least one string was collected, and
        /// false on cancel.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            var doc = OnPingDocument();
            if (doc is null) return false;

            string defaultInput = null;
            // A default is offered only for a single-value parameter, taken from the first item
            // alone and only if it casts to string.
            if (AtMost == 1) foreach (var value in VolatileData.AllData(true))
                {
                    if (value.CastTo(out string input)) defaultInput = input;
                    break;
                }

            var text = new List<string>();
            do
            {
                var gs = new GetString();
                gs.AcceptNothing(true);
                gs.SetCommandPrompt(string.Format(ImpliedPrompt, text.Count));
                if (!string.IsNullOrWhiteSpace(defaultInput)) gs.SetDefaultString(defaultInput);

                // Each preset name passes through RhinoGet.StringToCommandOptionName before being
                // added, in list order, as a command option.
                if (Presets.Count > 0) for (var i = 0; i < Presets.Count; i++)
                        gs.AddOption(RhinoGet.StringToCommandOptionName(Presets[i].Name));
                var rc = gs.GetLiteralString();
                if (rc == GetResult.Nothing) break;
                else if (rc == GetResult.Cancel) return false;
                else if (rc == GetResult.String || rc == GetResult.Option)
                {
                    var option = gs.Option();
                    // Typed text is kept as is. A chosen option maps back to its preset by index
                    // minus one, so the first option selects Presets[0], and the preset's Name,
                    // not its Expression, is stored.
                    if (option is null) text.Add(gs.StringResult());
                    else text.Add(Presets[option.Index - 1].Name);
                    // Reaching AtMost ends input at once; AtLeast is never checked.
                    if (text.Count >= AtMost) break;

                    // Immediate mode assigns the strings so far and re-solves before the next
                    // prompt.
                    if (Immediate)
                    {
                        AssignContextualData(text);
                        doc.NewSolution(false);
                    }
                }
            }
            while (true);

            // If nothing was collected the method reports failure without assigning any data.
            if (text.Count == 0) return false;
            AssignContextualData(text);
            return true;
        }
    }
}
