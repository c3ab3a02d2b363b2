/*
 * Provides a contextual boolean input that, when the definition runs interactively, asks for one
 * or more true/false values on the Rhino command line and hands the accepted values to the base
 * parameter through AssignContextualData. Values that arrive as a bool or a JSON token are wrapped
 * by ToT, and FromT unwraps them again. TrueLabel and FalseLabel name the two command options and
 * the default shown in the prompt. They are edited from the context menu with an undo record, and
 * Write and Read save them alongside the base state.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Newtonsoft.Json.Linq;

using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using IOComponents.Properties;
using System.Windows.Forms;

namespace IOComponents.Contextual
{
    [Guid("51EF601D-F86E-4EE4-BCF2-3D459D3E95E9")]
    public sealed class GetBooleanParameter : ContextualParameter<GH_Boolean>
    {
        /// <summary>
        /// Text of the option that adds true, and of the prompt default when the pending default is
        /// true; persisted under the key "TrueValue".
        /// </summary>
        private string TrueLabel { get; set; } = "True";
        /// <summary>
        /// Counterpart of TrueLabel for the false state; persisted under the key "FalseValue".
        /// </summary>
        private string FalseLabel { get; set; } = "False";

        public GetBooleanParameter() : base("Get Boolean", "Get Boolean", "Contextual boolean input.")
        {
        }
        /// <summary>
        /// The icon reuses the image of another registered object, looked up by id and passed
        /// through ContextualiseIcon.
        /// </summary>
        protected override Bitmap Internal_Icon_24x24 => ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(new Guid("CB95DB89-6165-43b6-9C41-5702BC5BF137")));

        protected internal override string HtmlHelp_Source()
        {
            var html = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this) { Title = "Get Boolean Contextual Parameter", WebPageURI = "https://discourse.teltera.com/" };
            html.Description = "Contextual get parameters (ie. Get Number, Get Boolean, etc.) are labeled this way because they behave differently depending on the context in " +
                "which they are working. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +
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
                "&#9679; <b>True Value</b>- In the context of the Grasshopper Player, this input lets you specify the value to use for the 'True' state (ie. On, Pressed, " +
                    "Triggered)." + "<BR><BR>" + Environment.NewLine +
                "&#9679; <b>False Value</b>- In the context of the Grasshopper Player, this input lets you specify the value to use for the 'False' state (ie. Off, Unpressed, " +
                    "Not Triggered).";

            return html.HtmlFormat();
        }

        /// <summary>
        /// Labels are written before the base state, under keys that differ from the property
        /// names, so Read must use the same keys.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetString("TrueValue", TrueLabel);
            writer.SetString("FalseValue", FalseLabel);
            return base.Write(writer);
        }
        /// <summary>
        /// Restores both labels using the keys Write used, then lets the base restore its own
        /// settings.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            TrueLabel = reader.GetString("TrueValue");
            FalseLabel = reader.GetString("FalseValue");
            return base.Read(reader);
        }

        /// <summary>
        /// Adds the two label editors to this parameter's context menu.
        /// </summary>
        protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "True Label…", TrueClickedHandler);
            Menu_AppendItem(menu, "False Label…", FalseClickedHandler);
        }
        private void TrueClickedHandler(object sender, EventArgs e)
        {
            // The label changes only when the edit box returns true. The undo event is recorded
            // before the assignment so that undo brings back the previous label.
            if (Dialogs.ShowEditBox("True Label", "Specify the label to use for the 'true' state.", TrueLabel, false, out var newLabel))
            {
                RecordUndoEvent("True Label Changed");
                TrueLabel = newLabel;
            }
        }
        private void FalseClickedHandler(object sender, EventArgs e)
        {
            // Same flow as the true-label handler, applied to FalseLabel.
            if (Dialogs.ShowEditBox("False Label", "Specify the label to use for the 'false' state.", FalseLabel, false, out var newLabel))
            {
                RecordUndoEvent("False Label Changed");
                FalseLabel = newLabel;
            }
        }

        /// <summary>
        /// Returns a GH_Boolean for a bool, or for a JToken that converts to bool. A token the cast
        /// rejects is swallowed by the empty catch, and every other input, including a plain string
        /// such as "true", yields null.
        /// </summary>
        protected override GH_Boolean ToT(object value)
        {
            switch (value)
            {
                case bool boolean:
                    return new GH_Boolean(boolean);

                default:
                    try
                    {
                        if (value is JToken j) return new GH_Boolean((bool)j);
                    }
                    catch
                    {
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Unwraps to the plain bool the base parameter works with.
        /// </summary>
        protected override object FromT(GH_Boolean value) => value.Value;

        /// <summary>
        /// Prompts for booleans until the larger of AtLeast and AtMost is reached, or until the
        /// user finishes early, undoes past the first value, or cancels. Returns true when values
        /// were assigned or control passes back to the previous parameter, and false on cancel or
        /// when there is no document.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            var doc = OnPingDocument();
            if (doc is null) return false;

            // Existing values keep their positions, with null where a value is not a bool, so
            // index i is the default for the i-th prompt. The capacity is only a preallocation
            // capped at 256.
            var inputs = new List<bool?>(Math.Min(256, AtMost));
            foreach (var data in VolatileData.AllData(true)) if (data.CastTo(out bool result)) inputs.Add(result); else inputs.Add(null);

            var trues = new List<bool>(Math.Min(256, AtMost));
            using (var option = new GetOption())
            {
                // Runs while fewer values are accepted than the larger of AtLeast and AtMost; with
                // AtLeast 2 and AtMost 1 it still asks twice.
                while (trues.Count < AtLeast || trues.Count < AtMost)
                {
                    // Example: with inputs [true, false], prompts 0 and 1 default to true and
                    // false, and every later prompt repeats false. With no inputs the default is
                    // null.
                    var defaultValue = trues.Count < inputs.Count ? inputs[trues.Count] : inputs.LastOrDefault();
                    // Immediate mode previews the accepted values plus the pending default, then
                    // re-solves the document before each prompt.
                    if (Immediate)
                    {
                        if (defaultValue.HasValue) AssignContextualData(trues.Append(defaultValue.Value));
                        else AssignContextualData(trues);
                        doc.NewSolution(false);
                    }

                    option.AcceptNothing(true);
                    // Undo is offered when a value here can be taken back, or when SolveIndex
                    // shows an earlier parameter to return to.
                    option.AcceptUndo(context.SolveIndex > 0 || trues.Count > 0);
                    option.SetCommandPrompt(string.Format(ImpliedPrompt, trues.Count));

                    // The default is shown by its label, so renamed labels appear in the prompt.
                    if (defaultValue.HasValue) option.SetCommandPromptDefault(defaultValue.Value ? TrueLabel : FalseLabel);
                    else option.ClearDefault();
                    option.ClearCommandOptions();
                    var falseIndex = option.AddOption(FalseLabel);
                    var trueIndex = option.AddOption(TrueLabel);
                    // Toggle is added only when a default exists, and Done only once AtLeast
                    // values are held; otherwise their index is -1.
                    var toggleIndex = defaultValue.HasValue ? option.AddOption("Toggle") : -1;
                    var doneIndex = trues.Count >= AtLeast ? option.AddOption("Done") : -1;

                    switch (option.Get())
                    {
                        // Enter accepts the default if one exists. The input then ends only if
                        // AtLeast is met; otherwise the prompt repeats.
                        case GetResult.Nothing:
                            if (defaultValue.HasValue) trues.Add(defaultValue.Value);
                            if (trues.Count >= AtLeast) { AssignContextualData(trues); return true; }
                            break;

                        case GetResult.Option:
                            var result = option.Option();
                            if (result != null)
                            {
                                if (result.Index == falseIndex) trues.Add(false);
                                else if (result.Index == trueIndex) trues.Add(true);
                                else if (result.Index == toggleIndex)
                                {
                                    // Toggle adds no value. It flips the default for the current
                                    // position, or appends the negated default when that default
                                    // came from the last input, so the next prompt offers the
                                    // opposite value.
                                    if (trues.Count < inputs.Count) inputs[trues.Count] = !inputs[trues.Count];
                                    else inputs.Add(!defaultValue);
                                }
                                else if (result.Index == doneIndex)
                                {
                                    // Done assigns only the accepted values; the pending default
                                    // is not added.
                                    AssignContextualData(trues);
                                    return true;
                                }
                            }

                            break;

                        case GetResult.Undo:
                            // Undo with nothing accepted hands control back to the previous
                            // parameter: it leaves the default previewed, decrements SolveIndex
                            // and returns true.
                            if (trues.Count <= 0)
                            {
                                if (defaultValue.HasValue) AssignContextualData(trues.Append(defaultValue.Value));
                                else AssignContextualData(trues);
                                context.SolveIndex--;
                                return true;
                            }
                            // Otherwise undo drops the last accepted value and the same position
                            // is asked for again.
                            trues.RemoveAt(trues.Count - 1);
                            break;

                        case GetResult.Cancel:
                        default:
                            // Cancel, or any other result, clears this parameter's data and
                            // reports failure.
                            AssignContextualData(Array.Empty<bool>());
                            return false;
                    }
                }
            }

            // Reached once the loop has accepted enough values.
            AssignContextualData(trues);
            return true;
        }
    }
}
