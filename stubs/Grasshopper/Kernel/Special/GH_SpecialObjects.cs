// Stand-in for the node editor's input widgets: value list, button, toggle and panel, each putting out what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public enum GH_ValueListMode { CheckList, DropDown, Sequence }

    /// <summary>A list of named expressions; puts out the expressions of the selected items (the first where none is).</summary>
    public partial class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base("Value List", "List", "Provides a list of preset values to choose from", "Params", "Input", GH_ParamAccess.list) { }
        public override Guid ComponentGuid => new Guid("{00027467-0d24-4fa7-b178-8dc0ac5f42ec}");

        public GH_ValueListMode ListMode { get; set; } = GH_ValueListMode.DropDown;
        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();
        public GH_ValueListItem FirstSelectedItem => ListItems.FirstOrDefault(x => x.Selected) ?? ListItems.FirstOrDefault();

        protected override void CollectVolatileData_Custom()
        {
            var selected = ListItems.Where(x => x.Selected).DefaultIfEmpty(FirstSelectedItem).Where(x => x != null);
            m_data.AppendRange(selected.Select(x => (IGH_Goo)new GH_String(x.Expression.Trim('"'))), new GH_Path(0));
        }
    }

    /// <summary>A button: puts out its pressed expression while pressed, its normal one otherwise.</summary>
    public partial class GH_ButtonObject : GH_Param<IGH_Goo>
    {
        public GH_ButtonObject() : base("Button", "Button", "Button object with two values", "Params", "Input", GH_ParamAccess.item) { }
        public override Guid ComponentGuid => new Guid("{a8b97322-2d53-47cd-905e-b932c3ccd74e}");

        public string ExpressionNormal { get; set; } = "False";
        public string ExpressionPressed { get; set; } = "True";
        public bool ButtonDown { get; set; }

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_String(ButtonDown ? ExpressionPressed : ExpressionNormal), new GH_Path(0));
    }

    public partial class GH_BooleanToggle : GH_Param<GH_Boolean>
    {
        public GH_BooleanToggle() : base("Boolean Toggle", "Toggle", "Boolean (true/false) toggle", "Params", "Input", GH_ParamAccess.item) { }
        public override Guid ComponentGuid => new Guid("{2e78987b-9dfb-42a2-8b76-3923ac8bd91a}");

        public bool Value { get; set; }

        protected override void CollectVolatileData_Custom() => m_data.Append(new GH_Boolean(Value), new GH_Path(0));
    }

    /// <summary>A text panel: puts out its text, one item per line.</summary>
    public partial class GH_Panel : GH_Param<GH_String>
    {
        public GH_Panel() : base("Panel", "Panel", "A panel for custom notes and text values", "Params", "Input", GH_ParamAccess.list) { }
        public override Guid ComponentGuid => new Guid("{59e0b89a-e487-49f8-bab8-b5bab16be14c}");

        public string UserText { get; set; } = string.Empty;

        protected override void CollectVolatileData_Custom()
            => m_data.AppendRange(UserText.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None).Select(x => new GH_String(x)), new GH_Path(0));
    }
}
