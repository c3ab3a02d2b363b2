/*
 * Builds a text field expression string by handing each solve to a TextFieldSolver looked up by a
 * string ID in TextFieldSolver.Solvers. The ID is kept through GetValue/SetValue with
 * "Object-UserText" as the default, and the Solver field caches whatever the lookup returns. The
 * inputs are copies of the chosen solver's parameters and the single output is text. The context
 * menu lists every solver grouped by category, and picking one swaps the whole input set and
 * recomputes. If no solver matches the ID, there are no inputs, Message is blank and solving does
 * nothing.
 */
using Grasshopper.Kernel;
using Rhino;
using System;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Rhinoceros.UserText
{
    public class Component_TextFieldExpression : GH_Component, IGH_VariableParameterComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{c7daf500-3ffd-43e9-9562-1f2b4e2596cf}");

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("AnnotationTextFunction");

        /// <summary>
        /// Cached solver for the current ID; it is null whenever the ID is missing from the
        /// dictionary, because TryGetValue then writes the default to the out variable.
        /// </summary>
        TextFieldSolver Solver;

        public Component_TextFieldExpression()
          : base(
              "Text Field Expression",
              "Field Expression",
              "Build a field expression which can be used as a text field on annotations or as a user text value.",
              ModuleOptions.ComponentsCategory,
              ModuleOptions.ContentSubcategory
              )
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // CreateTwin gives this component its own parameter instances instead of registering
            // the solver's shared ones.
            if (TextFieldSolver.Solvers.TryGetValue(TextFieldSolverID, out Solver))
                foreach (var param in Solver.Params)
                    pManager.AddParameter(param.CreateTwin());
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Field Expression", "Fe", "The formatted text field expression", GH_ParamAccess.item);
        }

        public override void AddedToDocument(GH_Document document)
        {
            // Looks up the cached solver again from the stored ID, which may have been read back
            // after the inputs were registered.
            TextFieldSolver.Solvers.TryGetValue(TextFieldSolverID, out Solver);
            base.AddedToDocument(document);
        }

        string TextFieldSolverID
        {
            get => GetValue(nameof(TextFieldSolverID), "Object-UserText");
            set
            {
                // An unchanged ID returns early, so the stored value is not rewritten and the
                // lookup is not repeated.
                if (value == TextFieldSolverID) return;
                SetValue(nameof(TextFieldSolverID), value);
                TextFieldSolver.Solvers.TryGetValue(value, out Solver);
            }
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();

            // Shows the solver's category and name on the component, or clears the text when no
            // solver was found.
            Message = Solver is object ? $"{Solver.Category} {Solver.Name}" : string.Empty;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // With no solver, the output is left unset for every iteration.
            Solver?.Solve(this, DA);
        }

        /// <summary>
        /// The parameter set is fixed, so users cannot add or remove inputs; only Menu_SetSolver
        /// changes them.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index) => false;
        public bool CanRemoveParameter(GH_ParameterSide side, int index) => false;
        public IGH_Param CreateParameter(GH_ParameterSide side, int index) => null;
        public bool DestroyParameter(GH_ParameterSide side, int index) => false;
        /// <summary>
        /// Runs on every input, so units are re-applied whenever the inputs are rebuilt.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            foreach (var param in Params.Input)
            {
                // The exact type match skips subclasses; a matching parameter has its selectable
                // units replaced by this fixed list.
                if (param.GetType() == typeof(Grasshopper.Rhinoceros.Params.Param_ModelUnitSystem))
                {
                    (param as Grasshopper.Rhinoceros.Params.Param_ModelUnitSystem).Values = new Grasshopper.Rhinoceros.ModelUnitSystem[]
                    {
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Inches),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Feet),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Millimeters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Centimeters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Meters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Nanometers),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Microns),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Decimeters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Kilometers),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Megameters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Gigameters),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Microinches),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Mils),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Yards),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Miles),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.PrinterPoints),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.PrinterPicas),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.NauticalMiles),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.AstronomicalUnits),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.LightYears),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Parsecs),
                        new Grasshopper.Rhinoceros.ModelUnitSystem.Value(UnitSystem.Angstroms),
                    };
                }
            }
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            var current = TextFieldSolverID;
            // Gives one submenu per category, with one item per solver in it; the item whose Id
            // equals the stored ID is checked.
            foreach (var group in TextFieldSolver.Solvers.Values.GroupBy(x => x.Category))
            {
                var toolStripItem = Menu_AppendItem(menu, group.Key);
                foreach (var option in group)
                {
                    var item = Menu_AppendItem(toolStripItem.DropDown, option.Name, Menu_SetSolver, true, option.Id == current);
                    // The solver travels in Tag so the click handler knows which one was chosen.
                    item.Tag = option;
                }
            }
        }

        void Menu_SetSolver(object sender, EventArgs e)
        {
            // The undo event is recorded before any parameter changes, so undo brings back the
            // previous inputs and ID.
            RecordUndoEvent("Set text field formula");
            var clickedItem = sender as ToolStripMenuItem;
            // Enumerable.Reverse buffers the sequence before yielding, so unregistering does not
            // alter the list being enumerated, and inputs go from last to first.
            foreach (var param in Params.Input.Cast<IGH_Param>().Reverse())
                Params.UnregisterInputParameter(param);

            var formula = clickedItem.Tag as TextFieldSolver;
            // If Tag holds no solver, the inputs stay empty and the stored ID is left as it was.
            if (formula != null)
            {
                TextFieldSolverID = formula.Id;
                foreach (var param in formula.Params)
                    Params.RegisterInputParam(param.CreateTwin());
            }
            // Announces the new layout, applies the unit list to the new inputs, redraws the
            // component and then recomputes it.
            Params.OnParametersChanged();
            VariableParameterMaintenance();
            OnDisplayExpired(false);
            ExpireSolution(recompute: true);
        }
    }
}
