/*
 * Provides a hidden contextual input for generic data that, when run interactively, reads literal
 * strings from the Rhino command line and turns each one into Grasshopper data by parsing it as an
 * expression. ToT converts arbitrary objects with GH_Convert.ToGoo, and FromT passes the goo
 * through unchanged. The parameter also acts as a preview object by forwarding to the base preview
 * routines. Its Write and Read add nothing to the base state.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Expressions;

using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using IOComponents.Properties;

namespace IOComponents.Contextual
{
    [Guid("0878BF9A-F241-4CB4-9D17-8FD55CE24DA5")]
    public sealed class GetDataParameter : ContextualParameter<IGH_Goo>, IGH_PreviewObject
    {
        public GetDataParameter() : base("Get Data", "Get Data", "Contextual generic data input.")
        {
        }
        public override string TypeName => "Generic Data";
        protected override Bitmap Internal_Icon_24x24 => ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(new Guid("8EC86459-BF01-4409-BAEE-174D0D2B13D0")));

        protected internal override string HtmlHelp_Source()
        {
            var html = new Grasshopper.GUI.HTML.GH_HtmlFormatter(this) { Title = "Get Data Contextual Parameter", WebPageURI = "https://discourse.teltera.com/" };
            html.Description = "Contextual get parameters (ie. Get Number, Get Data, etc.) are labeled this way because they behave differently depending on the context in " +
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
                     "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input.";

            return html.HtmlFormat();
        }

        /// <summary>
        /// Null stays null; anything else is handed to GH_Convert.ToGoo.
        /// </summary>
        protected override IGH_Goo ToT(object value) => value is null ? null : GH_Convert.ToGoo(value);

        protected override object FromT(IGH_Goo value) => value;

        /// <summary>
        /// Adds the hidden flag to whatever exposure the base reports, which keeps this parameter
        /// off the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => base.Exposure | GH_Exposure.hidden;

        /// <summary>
        /// Preview visibility flag required by IGH_PreviewObject.
        /// </summary>
        public bool Hidden { get; set; }
        public bool IsPreviewCapable => true;
        /// <summary>
        /// The clipping box and both drawing passes are delegated to the base preview helpers.
        /// </summary>
        public BoundingBox ClippingBox => Preview_ComputeClippingBox();
        public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);
        public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) => base.Write(writer);
        public override bool Read(GH_IO.Serialization.GH_IReader reader) => base.Read(reader);

        /// <summary>
        /// Collects values one prompt at a time until AtMost is reached or Enter is pressed with
        /// nothing typed. It assigns the values and returns true only if at least one was
        /// collected; cancel returns false. AtLeast is not consulted here.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            var doc = OnPingDocument();
            if (doc is null) return false;

            string defaultInput = null;
            // A default is offered only when the parameter takes a single value. Only the first
            // item is examined, and it is used only if it casts to string.
            if (AtMost == 1) foreach (var value in VolatileData.AllData(true))
                {
                    if (value.CastTo(out string input)) defaultInput = input;
                    break;
                }

            var data = new List<IGH_Goo>();
            do
            {
                // Each prompt gets its own GetString, which accepts an empty answer and shows how
                // many values have been collected so far.
                var gs = new GetString();
                gs.AcceptNothing(true);
                gs.SetCommandPrompt(string.Format(ImpliedPrompt, data.Count));
                if (!string.IsNullOrWhiteSpace(defaultInput)) gs.SetDefaultString(defaultInput);
                var rc = gs.GetLiteralString();
                // Enter with nothing typed stops collecting. Cancel abandons the whole input
                // without assigning anything.
                if (rc == GetResult.Nothing) break;
                else if (rc == GetResult.Cancel) return false;
                else if (rc == GetResult.String || rc == GetResult.Option)
                {
                    var option = gs.Option();
                    // Empty text adds nothing, but it still reaches the AtMost check and the
                    // preview.
                    if (gs.StringResult().Length > 0)
                    {
                        // Text is parsed as an expression. A result of null type is kept as text
                        // with surrounding double quotes trimmed, any other result becomes the
                        // matching goo, and a null result is skipped.
                        var variant = GH_Convert.ParseExpression(gs.StringResult(), true);
                        if (!(variant is null))
                        {
                            if (variant.Type == GH_VariantType.@null)
                                data.Add(new GH_String(gs.StringResult().Trim('"')));
                            else
                                data.Add(variant.ToGoo());
                        }
                    }

                    // Reaching AtMost ends input without another prompt; with AtMost 1, the first
                    // answer ends it.
                    if (data.Count >= AtMost) break;

                    // Immediate mode assigns the partial list and re-solves, so the document
                    // reflects it before the next prompt.
                    if (Immediate)
                    {
                        AssignContextualData(data);
                        doc.NewSolution(false);
                    }
                }
            }
            while (true);

            // If nothing was collected the method reports failure and leaves the data unassigned.
            if (data.Count == 0) return false;
            AssignContextualData(data);
            return true;
        }
    }
}
