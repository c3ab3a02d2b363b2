// The start program's host: it does the host application's and the editor's part, and no more.
// It loads the plug-in as the editor loads one, places components and parameters on a document,
// wires typed values and earlier outputs into them, solves, clicks menu items and buttons, and
// prints every output's data tree and every runtime message.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Run
{
    public partial class Host
    {
        readonly TextWriter output;
        readonly List<IGH_DocumentObject> prototypes = new List<IGH_DocumentObject>();
        readonly List<IGH_DocumentObject> steps = new List<IGH_DocumentObject>();

        public Host(TextWriter output)
        {
            this.output = output;
            EtoPlatform.CommandLinePlatform.Initialize();
            RhinoDocument = Rhino.RhinoDoc.Create(null);
            Rhino.RhinoDoc.ActiveDoc = RhinoDocument;
            Document = new GH_Document { RhinoDocument = RhinoDocument };
        }

        public Rhino.RhinoDoc RhinoDocument { get; }
        public GH_Document Document { get; }
        public GH_AssemblyInfo Info { get; private set; }
        public IReadOnlyList<IGH_DocumentObject> Steps => steps;

        /// <summary>Loads a plug-in assembly: its library info, and every public component and parameter type.</summary>
        public void Load(Assembly assembly)
        {
            // As the editor does, every type with a public parameterless constructor counts, hidden and internal ones too.
            var types = assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && !t.IsNested && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            var infoType = types.FirstOrDefault(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t));
            if (infoType != null)
            {
                Info = (GH_AssemblyInfo)Activator.CreateInstance(infoType);
                output.WriteLine($"{Info.Name} {Info.Version}: {Info.Description} ({Info.AuthorName}, {Info.AuthorContact}, {Info.License})");
            }
            foreach (var type in types.Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t)))
            {
                try { prototypes.Add((IGH_DocumentObject)Activator.CreateInstance(type)); }
                catch (Exception e) { output.WriteLine($"Cannot create {type.FullName}: {(e.InnerException ?? e).Message}"); }
            }
            output.WriteLine($"Loaded {prototypes.OfType<IGH_Component>().Count()} components and {prototypes.OfType<IGH_Param>().Count()} parameters");
        }

        /// <summary>Runs the steps given on the command line, separated by "--".</summary>
        public void RunSteps(IEnumerable<string> args)
        {
            var step = new List<string>();
            foreach (var arg in args.Concat(new[] { "--" }))
            {
                if (arg != "--") { step.Add(arg); continue; }
                if (step.Count > 0) RunStep(step.ToArray());
                step.Clear();
            }
        }

        public IGH_DocumentObject RunStep(params string[] tokens) => RunStep(Create(tokens[0]), tokens.Skip(1).ToArray());

        /// <summary>Places the object on the document, wires its inputs, solves, then does the options in order.</summary>
        public IGH_DocumentObject RunStep(IGH_DocumentObject obj, params string[] tokens)
        {
            steps.Add(obj);
            output.WriteLine($"== Step {steps.Count}: {obj.Name} ({obj.NickName})");
            var options = tokens.ToList();
            var init = options.FirstOrDefault(o => o.StartsWith("!init="));
            if (init != null && obj is IGH_InitCodeAware aware) aware.SetInitCode(init.Substring(6));
            Document.AddObject(obj, false);

            // Tokens are done in order: the inputs given before an option are wired and solved
            // before it is done, and those given after it are wired and solved at the end.
            var pending = new List<KeyValuePair<string, string>>();
            var solved = false;
            foreach (var option in options.Where(o => !o.StartsWith("!init=")).Concat(new[] { "!end" }))
            {
                if (!option.StartsWith("!")) { pending.Add(Split(option)); continue; }
                if (pending.Count > 0 || !solved)
                {
                    foreach (var group in pending.GroupBy(p => p.Key))
                        Wire(obj, group.Key, group.Select(p => p.Value).ToList());
                    pending.Clear();
                    Solve(obj);
                    solved = true;
                }
                if (option == "!end") break;
                if (option.StartsWith("!menu=")) ClickMenu(obj, option.Substring(6));
                else if (option == "!button") ClickButton(obj);
                else if (option == "!preview") { Preview(obj); continue; }
                else if (option == "!contextual") { Contextual(obj); continue; }
                else if (option == "!bake") { Bake(obj); continue; }
                else throw new ArgumentException($"Unknown option {option}");
                Solve(obj);
            }
            return obj;
        }

        static KeyValuePair<string, string> Split(string token)
        {
            var i = token.IndexOf('=');
            if (i <= 0) throw new ArgumentException($"Expected INPUT=VALUE, got '{token}'");
            return new KeyValuePair<string, string>(token.Substring(0, i), token.Substring(i + 1));
        }

        IGH_DocumentObject Create(string name)
        {
            var match = prototypes.Where(p => p.Name == name).ToList();
            if (match.Count == 0) match = prototypes.Where(p => p.NickName == name).ToList();
            if (match.Count == 0) throw new ArgumentException($"No component or parameter named '{name}'");
            if (match.Count > 1) throw new ArgumentException($"'{name}' is ambiguous: {string.Join(", ", match.Select(m => $"{m.Name} ({m.GetType().Name})"))}");
            return (IGH_DocumentObject)Activator.CreateInstance(match[0].GetType());
        }

        static IEnumerable<IGH_Param> Inputs(IGH_DocumentObject obj) => obj is IGH_Component c ? c.Params.Input : Enumerable.Empty<IGH_Param>();
        static IEnumerable<IGH_Param> Outputs(IGH_DocumentObject obj) => obj is IGH_Component c ? c.Params.Output : obj is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();

        static IGH_Param Find(IEnumerable<IGH_Param> list, string name)
            => list.FirstOrDefault(p => p.Name == name) ?? list.FirstOrDefault(p => p.NickName == name);

        /// <summary>Wires a text panel holding the values, or the outputs of earlier steps, into an input.</summary>
        void Wire(IGH_DocumentObject obj, string name, List<string> values)
        {
            var input = Find(Inputs(obj), name) ?? InsertInput(obj, name) ?? ShowInput(obj, name);
            if (input == null)
                throw new ArgumentException($"{obj.NickName} has no input '{name}'; inputs: {string.Join(", ", Inputs(obj).Select(p => $"{p.Name} ({p.NickName})"))}");
            input.RemoveAllSources();
            Panel panel = null;
            foreach (var value in values)
            {
                if (value.StartsWith("@") && value.Contains("."))
                {
                    var dot = value.IndexOf('.');
                    var step = steps[int.Parse(value.Substring(1, dot - 1)) - 1];
                    var source = Find(Outputs(step), value.Substring(dot + 1)) ?? throw new ArgumentException($"Step {step.NickName} has no output '{value.Substring(dot + 1)}'");
                    input.AddSource(source);
                    continue;
                }
                if (panel == null) { panel = new Panel(); Document.AddObject(panel, false); input.AddSource(panel); }
                panel.Values.Add(value);
            }
            input.ExpireSolution(false);
        }

        /// <summary>Shows an input the component offers but does not show, as the zoomable '+' between its inputs does.</summary>
        static IGH_Param InsertInput(IGH_DocumentObject obj, string name)
        {
            if (!(obj is IGH_Component component) || !(obj is IGH_VariableParameterComponent variable)) return null;
            // The last position first, so a new input lands after those shown; its name may come
            // only from the maintenance, so it is compared once registered.
            for (int i = component.Params.Input.Count; i >= 0; i--)
            {
                if (!variable.CanInsertParameter(GH_ParameterSide.Input, i)) continue;
                var param = variable.CreateParameter(GH_ParameterSide.Input, i);
                if (param == null) continue;
                component.Params.RegisterInputParam(param, i);
                variable.VariableParameterMaintenance();
                if (param.Name != name && param.NickName != name) { component.Params.UnregisterInputParameter(param); variable.VariableParameterMaintenance(); continue; }
                component.Params.OnParametersChanged();
                return param;
            }
            return null;
        }

        /// <summary>
        /// Shows an input through the component's Inputs menu, as a user picks it there: by its name,
        /// or by trying each hidden one until the input with that nickname shows.
        /// </summary>
        static IGH_Param ShowInput(IGH_DocumentObject obj, string name)
        {
            var hidden = InputItems(obj).Where(i => !i.Checked).Select(i => i.Text).ToList();
            foreach (var text in hidden.Contains(name) ? new List<string> { name } : hidden)
            {
                InputItems(obj).First(i => i.Text == text).PerformClick();
                if (Find(Inputs(obj), name) is IGH_Param shown) return shown;
                InputItems(obj).First(i => i.Text == text).PerformClick();
            }
            return null;
        }

        static List<ToolStripMenuItem> InputItems(IGH_DocumentObject obj)
        {
            var menu = new ToolStripDropDown();
            obj.AppendMenuItems(menu);
            var inputs = Items(menu.Items).OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == "Inputs");
            return inputs == null ? new List<ToolStripMenuItem>() : inputs.DropDownItems.OfType<ToolStripMenuItem>().ToList();
        }

        void ClickMenu(IGH_DocumentObject obj, string text)
        {
            var menu = new ToolStripDropDown();
            obj.AppendMenuItems(menu);
            // "Parent>Item" picks an item of a submenu, where several submenus hold one name.
            var path = text.Split('>');
            IEnumerable<ToolStripItem> scope = Items(menu.Items);
            foreach (var parent in path.Take(path.Length - 1))
                scope = scope.OfType<ToolStripDropDownItem>().Where(i => Matches(i.Text, parent)).SelectMany(i => Items(i.DropDownItems)).ToList();
            var item = scope.FirstOrDefault(i => Matches(i.Text, path.Last()));
            if (item == null)
                throw new ArgumentException($"{obj.NickName} has no menu item '{text}'; items: {string.Join(", ", Items(menu.Items).Select(i => i.Text).Where(t => !string.IsNullOrEmpty(t)))}");
            output.WriteLine($"-- menu: {item.Text}");
            // A real click presses the left button on the item before it clicks.
            typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
            item.PerformClick();
        }

        static bool Matches(string itemText, string text)
            => itemText == text || itemText?.TrimEnd('…', '.') == text.TrimEnd('…', '.');

        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripDropDownItem dd)
                    foreach (var sub in Items(dd.DropDownItems)) yield return sub;
            }
        }

        /// <summary>Clicks the button the component's attributes draw on the canvas.</summary>
        void ClickButton(IGH_DocumentObject obj)
        {
            var attributes = obj.Attributes;
            attributes.PerformLayout();
            var rect = attributes is IOComponents.ZuiComponent.ExpireButtonAttributes button ? button.ButtonBounds : attributes.Bounds;
            var point = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            output.WriteLine("-- button");
            var e = new GH_CanvasMouseEvent(point, MouseButtons.Left);
            attributes.RespondToMouseDown(null, e);
            attributes.RespondToMouseUp(null, e);
        }

        /// <summary>Calls the object's preview drawing on a printing pipeline.</summary>
        void Preview(IGH_DocumentObject obj)
        {
            output.WriteLine("-- preview");
            if (!(obj is IGH_PreviewObject preview)) { output.WriteLine($"  {obj.NickName} has no preview"); return; }
            // The object is selected first, as a user clicks it to look at its preview.
            obj.Attributes.Selected = true;
            var viewport = RhinoDocument.Views?.ActiveView?.MainViewport ?? new Rhino.Display.RhinoViewport();
            var args = new GH_PreviewArgs(new Rhino.Display.DisplayPipeline(viewport, output));
            preview.DrawViewportMeshes(args);
            preview.DrawViewportWires(args);
        }

        /// <summary>Bakes the object's data into the document.</summary>
        void Bake(IGH_DocumentObject obj)
        {
            output.WriteLine("-- bake");
            if (!(obj is IGH_BakeAwareObject bake)) { output.WriteLine($"  {obj.NickName} cannot bake"); return; }
            var ids = new List<Guid>();
            bake.BakeGeometry(RhinoDocument, new Rhino.DocObjects.ObjectAttributes(), ids);
            foreach (var id in ids) output.WriteLine($"  baked {RhinoDocument.Objects.FindId(id)?.ToString() ?? id.ToString()}");
            if (ids.Count == 0) output.WriteLine("  nothing baked");
        }

        void Solve(IGH_DocumentObject obj)
        {
            Document.NewSolution(false);
            Print(obj);
        }

        public void Print(IGH_DocumentObject obj)
        {
            if (obj is IGH_Component component && !string.IsNullOrEmpty(component.Message)) output.WriteLine($"  [{component.Message}]");
            foreach (var param in Outputs(obj))
            {
                output.WriteLine($"  {param.Name} ({param.NickName}):");
                var data = param.VolatileData;
                foreach (var path in data.Paths)
                {
                    var branch = data.get_Branch(path);
                    if (branch.Count == 0) output.WriteLine($"    {path} (empty)");
                    for (int i = 0; i < branch.Count; i++)
                        output.WriteLine($"    {path}[{i}] {(branch[i] == null ? "<null>" : branch[i].ToString())}");
                }
            }
            foreach (var active in new[] { obj }.Concat(Inputs(obj)).Concat(Outputs(obj)).OfType<GH_ActiveObject>().Distinct())
                foreach (var message in active.AllRuntimeMessages)
                    output.WriteLine($"  {message.Key}: {message.Value}");
        }

        /// <summary>A text panel: each value a line of text, converted by whatever it is wired into.</summary>
        class Panel : GH_Param<IGH_Goo>
        {
            public Panel() : base("Panel", "Panel", "Typed text", "Params", "Input", GH_ParamAccess.list) { }
            public List<string> Values { get; } = new List<string>();
            public override Guid ComponentGuid => new Guid("{2D8E1B94-3B70-4B5E-9B6F-7A4B3F8E0C11}");
            protected override void CollectVolatileData_Custom() => m_data.AppendRange(Values.Select(v => (IGH_Goo)new GH_String(v)), new GH_Path(0));
        }
    }
}
