// The host as a player of contextual definitions (the "!contextual" option): a contextual input asks
// for its data on the command line (standard input), a Context Print step prints its strings, a
// Context Bake step bakes its content. The inputs are asked in the order of their steps; an input
// that steps back (Undo at its first value) asks the one before again, then those after it. A file
// dialog an input opens is answered like the other prompts, with a line of standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Run
{
    public partial class Host
    {
        readonly List<IGH_DocumentObject> contextualInputs = new List<IGH_DocumentObject>();

        void Contextual(IGH_DocumentObject obj)
        {
            output.WriteLine("-- contextual");
            Rhino.RhinoDoc.ActiveDoc = RhinoDocument;
            if (Method(obj, "AutoAssignContextualData", typeof(GH_ParameterContext)) != null)
                AskContextualInputs(obj);
            else if (Call(obj, "IsContextPrinter") is true)
                foreach (var text in (IEnumerable<string>)Call(obj, "GetContextualStrings"))
                    output.WriteLine($"  print: {text}");
            else if (Call(obj, "IsContextBaker") is true)
                Bake(obj);
            else
                output.WriteLine($"  {obj.NickName} is not contextual");
        }

        /// <summary>Asks the input, stepping back to earlier inputs as they ask; then solves and deletes the input objects where asked to.</summary>
        void AskContextualInputs(IGH_DocumentObject obj)
        {
            if (!contextualInputs.Contains(obj)) contextualInputs.Add(obj);
            var last = contextualInputs.IndexOf(obj);
            var asked = new List<IGH_DocumentObject>();
            for (var index = last; index <= last;)
            {
                var input = contextualInputs[index];
                if (!asked.Contains(input)) asked.Add(input);
                var context = new GH_ParameterContext(RhinoDocument, index);
                bool assigned;
                using (new FileDialogPlayer())
                    assigned = (bool)Call(input, "AutoAssignContextualData", context);
                if (context.SolveIndex < index)
                {
                    index = Math.Max(0, context.SolveIndex);
                    output.WriteLine($"  back to {contextualInputs[index].NickName} (step {steps.IndexOf(contextualInputs[index]) + 1})");
                    continue;
                }
                if (!assigned)
                {
                    output.WriteLine($"  {input.NickName}: nothing assigned");
                    break;
                }
                index++;
            }
            Document.NewSolution(false);
            foreach (var input in asked.OrderBy(contextualInputs.IndexOf)) Print(input);
            DeleteInputObjects(obj);
        }

        /// <summary>"Delete input after solve": the objects the input picked leave the document.</summary>
        void DeleteInputObjects(IGH_DocumentObject obj)
        {
            if (!(Call(obj, "GetDeleteInputValue") is true)) return;
            foreach (var goo in ((System.Collections.IEnumerable)Call(obj, "GetContextualGeometry")).OfType<IGH_GeometricGoo>().ToList())
            {
                var picked = RhinoDocument.Objects.FindId(goo.ReferenceID);
                if (picked != null && RhinoDocument.Objects.Delete(picked, true))
                    output.WriteLine($"  deleted {picked}");
            }
        }

        /// <summary>
        /// Answers the modal file dialogs (of the GUI toolkit, drawn on the virtual display) opened
        /// meanwhile: prints the title, reads the path from standard input, types it in and clicks
        /// Open; an empty line, "Cancel" or the end of input clicks Cancel.
        /// </summary>
        sealed class FileDialogPlayer : IDisposable
        {
            readonly Timer timer;
            readonly HashSet<Form> answered = new HashSet<Form>();

            public FileDialogPlayer()
            {
                try { timer = new Timer { Interval = 50 }; }
                catch (Exception) { return; } // no display: no dialog can open either
                timer.Tick += (s, e) => Answer();
                timer.Start();
            }

            void Answer()
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !answered.Contains(f)).ToList())
                {
                    var name = form.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    var buttons = form.Controls.OfType<Button>().ToList();
                    var ok = buttons.FirstOrDefault(b => b.Text == "Open" || b.Text == "Save");
                    var cancel = buttons.FirstOrDefault(b => b.Text == "Cancel");
                    if (name == null || ok == null || cancel == null) continue;
                    answered.Add(form);
                    Console.Out.Write(form.Text + ": ");
                    var line = Console.In.ReadLine();
                    if (Console.IsInputRedirected) Console.Out.WriteLine(line ?? "Cancel");
                    if (string.IsNullOrWhiteSpace(line) || line.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
                        cancel.PerformClick();
                    else
                    {
                        name.Text = line.Trim();
                        ok.PerformClick();
                    }
                }
            }

            public void Dispose() => timer?.Dispose();
        }

        static MethodInfo Method(object obj, string name, params Type[] parameters) => obj.GetType().GetMethod(name, parameters);

        static object Call(object obj, string name, params object[] arguments)
            => Method(obj, name, arguments.Select(a => a.GetType()).ToArray())?.Invoke(obj, arguments);
    }
}
