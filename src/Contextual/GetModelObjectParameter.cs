/*
 * Collects Rhino model objects for a Grasshopper contextual input, either by prompting the user to
 * pick them in Rhino or by casting data that arrives from elsewhere, and previews them in the
 * viewports. Picking is limited by two bitmasks, one for object types and one for annotation
 * types. The context menu edits these masks, Write/Read save them, and GeometryFilter with
 * CustomGeometryFilter applies them while the user picks. AutoAssignContextualData prompts in a
 * loop, gathering picks in the shared objects list, then hands that list to AssignContextualData.
 * ClearContextualData empties the list again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Model;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Runtime.InteropServices;
using GH_IO.Serialization;

namespace IOComponents.Contextual
{
    [Guid("522CEE36-B61E-4E5A-A581-371795CB5D21")]
    public sealed class GetModelObjectParameter : ContextualParameter<Grasshopper.Rhinoceros.Model.ModelObject>, IGH_PreviewObject
    {
        #region Properties
        /// <summary>
        /// Object types accepted by default. Annotation is not listed because GeometryFilter adds
        /// it whenever any annotation flag is set.
        /// </summary>
        const ObjectType DefaultObjectTypeFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Curve | ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.TextDot | ObjectType.Hatch | ObjectType.SubD | ObjectType.Extrusion;
        /// <summary>
        /// All annotation kinds offered in the Annotation submenu. The menu compares the current
        /// filter against this exact value to decide whether to show that submenu as fully checked.
        /// </summary>
        const AnnotationTypeFlags DefaultAnnotationTypeFilter = AnnotationTypeFlags.Aligned | AnnotationTypeFlags.Rotated | AnnotationTypeFlags.Angular | AnnotationTypeFlags.Angular3pt | AnnotationTypeFlags.Diameter | AnnotationTypeFlags.Radius | AnnotationTypeFlags.Ordinate | AnnotationTypeFlags.CenterMark | AnnotationTypeFlags.Text | AnnotationTypeFlags.Leader;

        /// <summary>
        /// The live object-type mask. Menu clicks change it, Write/Read save and restore it, and
        /// each pick prompt reads it through GeometryFilter.
        /// </summary>
        ObjectType ObjectTypeFilter { get; set; } = DefaultObjectTypeFilter;
        /// <summary>
        /// The live annotation mask. A value of None removes Annotation from GeometryFilter
        /// entirely.
        /// </summary>
        AnnotationTypeFlags AnnotationTypeFilter { get; set; } = DefaultAnnotationTypeFilter;

        #endregion

        /// <summary>
        /// Objects picked during the current AutoAssignContextualData run. GetContextualGeometry
        /// reads this list. It is cleared at the start of every pick run and by
        /// ClearContextualData.
        /// </summary>
        readonly List<ModelObject> objects = new List<ModelObject>();

        public GetModelObjectParameter() : base("Get Object", "Get Object", "Contextual object input.") { }

        /// <summary>
        /// Reuses the icon of another registered Grasshopper object, passed through the base
        /// class's contextual decoration.
        /// </summary>
        protected override Bitmap Internal_Icon_24x24 => ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(new Guid("1C30CBCA-3907-4E28-9003-B06352F5459C")));

        /// <summary>
        /// Keeps the base exposure and adds the hidden flag, so the parameter is left out of the
        /// toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => base.Exposure | GH_Exposure.hidden;

        protected internal override string HtmlHelp_Source()
        {
            var h = new GH_HtmlFormatter(this)
            {
                Title = "Get Model Object Contextual Parameter",
                WebPageURI = "https://forum.example/",
                Description = "Contextual get parameters (ie. Get Number, Get String, Get Model Object etc.) are labeled this way because they behave differently depending on the context in which they are applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used."
                              + "<BR><BR>" + Environment.NewLine +
                              "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings may only ever be used in one or the other context."
                              + "<BR><BR>" + Environment.NewLine +
                              "The following settings can be controlled by right-clicking on this parameter:"
                              + "<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component."
                              + "<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component."+Environment.NewLine +
                              "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values."
                              + "<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will "+Environment.NewLine +
                              "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the "+Environment.NewLine +
                              "minimum number of values to accept for this input."
                              + "<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)."+Environment.NewLine +
                              "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the "+Environment.NewLine +
                              "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of "+Environment.NewLine +
                              "values to accept for this input."
                              +"<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component "+Environment.NewLine +
                              "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input."
                              +"<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>Object Filters</b>- A series of toggles define what types of objects are expected to be passed into this parameter on the Hops component."
                              +"<BR><BR>" + Environment.NewLine +
                              "&#9679; <b>Delete Input After Solve</b>- This setting is only used in the context of the Grasshopper Player. Toggling this value will tell the Grasshopper Player "+Environment.NewLine +
                              "to delete the Model Object that was selected by this parameter from the Rhino Document after the solution has been computed."
            };


            return h.HtmlFormat();
        }
        public bool Hidden { get; set; }
        #region IGH_PreviewObject
        /// <summary>
        /// Preview is handled by the base class's standard preview helpers, which draw whatever
        /// data the parameter currently holds.
        /// </summary>
        public bool IsPreviewCapable => true;
        public BoundingBox ClippingBox => Preview_ComputeClippingBox();

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            Preview_DrawMeshes(args);
        }
        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }
        #endregion
        #region serialisation

        /// <summary>
        /// The masks are cast to uint before being widened to Int64, so the stored value is the
        /// non-negative bit pattern. Read reverses this cast.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("DeleteInput", DeleteInput);
            writer.SetInt64("ObjectTypeFilter", (uint)ObjectTypeFilter);
            writer.SetInt64("AnnotationTypeFilter", (uint)AnnotationTypeFilter);
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // A missing key leaves the default in place: DeleteInput false and both filters at
            // their default values.
            bool del = false;
            reader.TryGetBoolean("DeleteInput", ref del);
            DeleteInput = del;

            // The default is preloaded in the same uint form that Write stores, so the cast back
            // gives the default mask when the key is absent.
            long typeFilter = (uint)DefaultObjectTypeFilter;
            reader.TryGetInt64("ObjectTypeFilter", ref typeFilter);
            ObjectTypeFilter = (ObjectType)(uint)typeFilter;

            long annotationFilter = (uint)DefaultAnnotationTypeFilter;
            reader.TryGetInt64("AnnotationTypeFilter", ref annotationFilter);
            AnnotationTypeFilter = (AnnotationTypeFlags)annotationFilter;

            return base.Read(reader);
        }

        #endregion

        protected override ModelObject PreferredCast(object data) => ModelObject.Cast(data);

        /// <summary>
        /// Builds the mask handed to GetObject from the user's filters. Extrusion follows Brep, and
        /// Annotation is on exactly when some annotation flag is set. Example: ObjectTypeFilter
        /// Curve|Brep with AnnotationTypeFilter None gives Curve|Brep|Extrusion with no Annotation.
        /// Curve alone with Text gives Curve|Annotation, and Extrusion is cleared.
        /// </summary>
        ObjectType GeometryFilter
        {
            get
            {
                ObjectType geometryFilter = ObjectTypeFilter;
                if ((geometryFilter & ObjectType.Brep) == ObjectType.Brep)
                    // always allow extrusions if breps are allowed
                    geometryFilter |= ObjectType.Extrusion;
                else
                    geometryFilter &= ~ObjectType.Extrusion;

                if (AnnotationTypeFilter == AnnotationTypeFlags.None)
                    geometryFilter &= ~ObjectType.Annotation;
                else
                    geometryFilter |= ObjectType.Annotation;

                return geometryFilter;
            }
        }

        /// <summary>
        /// GetObject calls this for each candidate. It first checks the geometry's type against the
        /// derived mask. For annotations it then maps the AnnotationType value n to flag bit 1
        /// &lt;&lt; n and requires that bit in AnnotationTypeFilter. For example, a value of 2
        /// becomes flag 4.
        /// </summary>
        bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            // GeometryFilter is recomputed on each access, so menu changes take effect without
            // rebuilding any cached mask.
            if (!GeometryFilter.HasFlag(geometry.ObjectType)) return false;

            // Annotations are additionally filtered by their annotation type.
            if (GeometryFilter.HasFlag(ObjectType.Annotation) && geometry is AnnotationBase annotation)
               if (!AnnotationTypeFilter.HasFlag((AnnotationTypeFlags)(1 << (int) annotation.AnnotationType))) return false;

            return true;
        }

        #region menus
        /// <summary>
        /// The item is checked only when every bit of objectType is present in the filter. The Tag
        /// carries the enum value so the shared MouseDown handler knows which mask to edit.
        /// </summary>
        void Menu_AppendTypeItem(ToolStripDropDown menu, ObjectType objectType, string name)
        {
            var item = Menu_AppendItem(menu, name, null, true, ObjectTypeFilter.HasFlag(objectType));
            item.Tag = objectType;
            // attaching to MouseDown instead of the defaul Click event allows us to detect the mouse button used
            item.MouseDown += MenuItem_MouseDown; 
        }

        /// <summary>
        /// Same as the object-type overload, but the Tag holds an AnnotationTypeFlags value, which
        /// sends the MouseDown handler to its annotation branch.
        /// </summary>
        void Menu_AppendTypeItem(ToolStripDropDown menu, AnnotationTypeFlags annotationType, string name)
        {
            var item = Menu_AppendItem(menu, name, null, true, AnnotationTypeFilter.HasFlag(annotationType));
            item.Tag = annotationType;
            // attaching to MouseDown instead of the defaul Click event allows us to detect the mouse button used
            item.MouseDown += MenuItem_MouseDown;
        }

        /// <summary>
        /// Adds the type toggles, the Annotation submenu and the delete-after-solve toggle below
        /// whatever items the base class has already placed in the menu.
        /// </summary>
        protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendTypeItem(menu, ObjectType.Point, "Points");
            Menu_AppendTypeItem(menu, ObjectType.PointSet, "Point Clouds");
            Menu_AppendTypeItem(menu, ObjectType.Curve, "Curves");
            Menu_AppendTypeItem(menu, ObjectType.Surface, "Surfaces");
            Menu_AppendTypeItem(menu, ObjectType.Extrusion, "Extrusions");
            Menu_AppendTypeItem(menu, ObjectType.Brep, "Breps");
            Menu_AppendTypeItem(menu, ObjectType.SubD, "SubDs");
            Menu_AppendTypeItem(menu, ObjectType.Mesh, "Meshes");
            Menu_AppendTypeItem(menu, ObjectType.InstanceReference, "Blocks");
            Menu_AppendTypeItem(menu, ObjectType.Hatch, "Hatch");
            Menu_AppendTypeItem(menu, ObjectType.TextDot, "Text Dot");

            // The submenu header is a tri-state summary. None is unchecked, exactly the default
            // set is checked, and anything else is indeterminate. Example: only Text and Leader
            // enabled gives Indeterminate.
            var subMenu = Menu_AppendItem(menu, "Annotation", null, true, false);
            switch (AnnotationTypeFilter)
            {
                case AnnotationTypeFlags.None:
                    subMenu.CheckState = CheckState.Unchecked;
                    break;
                case DefaultAnnotationTypeFilter:
                    subMenu.CheckState = CheckState.Checked;
                    break;
                default:
                    subMenu.CheckState = CheckState.Indeterminate;
                    break;
            }
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Text, "Text");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Leader, "Leader");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Aligned, "Aligned dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Rotated, "Rotated dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Angular, "Angular dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Angular3pt, "Angular dimension (3 points)");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Diameter, "Diameter dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Radius, "Radius dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.Ordinate, "Ordinate dimension");
            Menu_AppendTypeItem(subMenu.DropDown, AnnotationTypeFlags.CenterMark, "CenterMark dimension");

            Menu_AppendSeparator(menu);

            // Unlike the type items, this one uses an ordinary click handler, which also forces a
            // re-solve.
            Menu_AppendItem(menu, "Delete input after solve", DeleteInputClickHandler, true, DeleteInput);
        }

        /// <summary>
        /// The undo record is taken before the mask changes, so undo restores the previous filter.
        /// The Tag's runtime type chooses which mask to edit. A left click toggles that flag. A
        /// right click isolates it: right-clicking an object type clears all annotation flags, and
        /// right-clicking an annotation type clears all object types, although GeometryFilter still
        /// admits Annotation. Other mouse buttons change nothing after the undo record.
        /// </summary>
        void MenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            RecordUndoEvent("Geometry Filter");
            ToolStripItem item = (ToolStripItem) sender;
            switch (item.Tag)
            {
                case ObjectType objectType:
                    switch (e.Button)
                    {
                        case MouseButtons.Left:
                            // HasFlag needs all bits of objectType to be set, and the clear
                            // removes every one of those bits.
                            if (ObjectTypeFilter.HasFlag(objectType))
                                // remove all set flags for the current type
                                ObjectTypeFilter &= ~objectType;
                            else
                                ObjectTypeFilter |= objectType;
                            return;
                        case MouseButtons.Right:
                            ObjectTypeFilter = objectType;                                                        // only show this objectType
                            AnnotationTypeFilter = AnnotationTypeFlags.None;                                      // no annotation types
                            return;
                    }
                    break;
                case AnnotationTypeFlags annotationType:
                    switch (e.Button)
                    {
                        case MouseButtons.Left:
                            if (AnnotationTypeFilter.HasFlag(annotationType))
                                // remove all set flags for the current annotation type
                                AnnotationTypeFilter &= ~annotationType; 
                            else
                                AnnotationTypeFilter |= annotationType;
                            return;
                        case MouseButtons.Right:
                            ObjectTypeFilter = ObjectType.None;         // no other object types should be shown
                            AnnotationTypeFilter = annotationType;      // only show this annotation type
                            break;
                    }
                    break;
            }
        }

        void DeleteInputClickHandler(object sender, EventArgs e)
        {
            RecordUndoEvent("Delete Input Changed");
            DeleteInput = !DeleteInput;
            // Recomputes the solution so the changed setting is used on the next run.
            ExpireSolution(true);
        }
        #endregion

        #region contextual
        bool DeleteInput { get; set; }
        /// <summary>
        /// Lets callers outside the class read the private DeleteInput flag.
        /// </summary>
        public bool GetDeleteInputValue() => DeleteInput;

        /// <summary>
        /// Lazily yields the currently picked objects that convert to non-null geometric goo and
        /// skips any that don't. Because it is an iterator, it reflects the list at the moment it
        /// is enumerated.
        /// </summary>
        public IEnumerable<IGH_GeometricGoo> GetContextualGeometry()
        {
            foreach (ModelObject obj in objects)
            {
                if (obj.CastTo(out IGH_GeometricGoo geom) && geom != null)
                    yield return geom;
            }
        }

        /// <summary>
        /// Runs the interactive pick loop. Each pass opens a fresh GetObject, applies the filters
        /// and the prompt, and handles its result. Cancel returns false. Nothing ends the loop.
        /// Picks are appended to objects. Undo removes the last pick, or steps back to the previous
        /// input. The loop ends once the count reaches At Least. The gathered objects are then
        /// assigned, and the method returns true only if at least one was collected.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            // A document is needed for the re-solves triggered during picking. Without one, the
            // method returns false and never prompts.
            var document = OnPingDocument();
            if (document is null) return false;

            objects.Clear();

            int undoOption;

            while (true)
            {
                using (GetObject gs = new GetObject())
                {
                    // int.MaxValue works as a sentinel. When Undo was not added, OptionIndex
                    // cannot equal it, so the Undo branch cannot run by accident.
                    undoOption = int.MaxValue;
                    // Undo is offered only when there is something to go back to: picks already
                    // made in this run, or an earlier input (SolveIndex above zero).
                    if (context.SolveIndex > 0 || objects.Count > 0)
                    {
                        undoOption = gs.AddOption("Undo");
                    }

                    // Objects that are already selected are accepted only on the first prompt.
                    // Once picks exist, later prompts ignore the prior selection.
                    if (objects.Count == 0)
                    {
                        gs.EnablePreSelect(true, true);
                    }
                    else
                    {
                        gs.EnablePreSelect(false, true);
                    }

                    // Only whole objects can be picked, and objects flagged as reference objects
                    // are excluded.
                    gs.SubObjectSelect = false;
                    gs.ReferenceObjectSelect = false;

                    // Lets the user press Enter with no selection. This returns Nothing and ends
                    // the loop.
                    gs.AcceptNothing(true);
                    gs.GeometryFilter = GeometryFilter;
                    gs.SetCustomGeometryFilter(CustomGeometryFilter);
                    // The prompt is formatted with the current pick count, so it can show how many
                    // objects were gathered so far.
                    gs.SetCommandPrompt(string.Format(ImpliedPrompt, objects.Count));

                    // A single Get is used when At Most is 1; otherwise GetMultiple takes At Least
                    // as the minimum, and an unbounded At Most (int.MaxValue) becomes 0, meaning
                    // no upper limit.
                    var res = AtMost == 1 ? gs.Get() : gs.GetMultiple(AtLeast, AtMost == int.MaxValue ? 0 : AtMost);

                    // Cancel clears the Rhino selection and returns false without assigning the
                    // partial list.
                    if (res == GetResult.Cancel)
                    {
                        context.RhinoDoc.Objects.UnselectAll();
                        context.RhinoDoc.Views.Redraw();
                        return false;
                    }

                    // Nothing leaves the loop even below At Least. The empty check after the loop
                    // then decides the result.
                    if (res == GetResult.Nothing) break;

                    if (res == GetResult.Object)
                    {
                        var objRefs = gs.Objects();

                        foreach (var objRef in objRefs)
                        {
                            // Picked references are appended in order, which is what lets Undo
                            // remove the most recent one.
                            objects.Add((ModelObject)objRef.Object());
                        }

                        // In immediate mode, the partial list is pushed and the definition
                        // re-solved after each pick, so results update while the user keeps
                        // picking.
                        if (Immediate)
                        {
                            AssignContextualData(objects);
                            document.NewSolution(false);
                        }
                    }

                    // Undo first pops the last pick and re-solves silently. If nothing was picked
                    // in this run, it clears the data and decrements SolveIndex, for example from
                    // 2 to 1, then returns true so the caller can revisit the previous input.
                    if (res == GetResult.Option && undoOption == gs.OptionIndex())
                    {
                        if (objects.Count > 0)
                        {
                            objects.RemoveAt(objects.Count - 1);
                            AssignContextualData(objects);
                            document.NewSolution(false, GH_SolutionMode.Silent);
                        }
                        else if (context.SolveIndex > 0)
                        {
                            objects.Clear();
                            AssignContextualData(objects);
                            document.NewSolution(false, GH_SolutionMode.Silent);
                            context.SolveIndex--;
                            context.RhinoDoc.Objects.UnselectAll();
                            context.RhinoDoc.Views.Redraw();
                            return true;
                        }
                    }
                }

                // This check runs after every pass, whatever the result. With At Least 0, the
                // first Object or Undo result ends the loop. With At Least 1, an Undo that empties
                // the list prompts again.
                if (objects.Count >= AtLeast)
                {
                    break;
                }
            }

            // The selection is cleared so picked objects don't stay highlighted in Rhino after the
            // input is gathered.
            context.RhinoDoc.Objects.UnselectAll();
            context.RhinoDoc.Views.Redraw();

            // An empty result assigns nothing and reports failure to the caller.
            if (objects.Count == 0)
            {
                return false;
            }

            AssignContextualData(objects);
            return true;
        }
        #endregion

        #region casting methods

        /// <summary>
        /// Any exception thrown by ModelObject.Cast is turned into null instead of being raised.
        /// </summary>
        protected override ModelObject ToT(object value)
        {
            try { return ModelObject.Cast(value); }
            catch { return null; }
        }

        /// <summary>
        /// Converts a ModelObject to the value used for output and preview. A Point geometry is
        /// unwrapped to its Point3d location, and other geometry is returned as the GeometryBase
        /// that CastTo produced.
        /// </summary>
        protected override object FromT(ModelObject value)
        {
            // Expand point casting into Rhino points.
            // This forces points to be drawn in the viewport.
            if (value.CastTo(out GeometryBase geo))
            {
                if (geo is Rhino.Geometry.Point p) return p.Location;
            }

            return geo;
        }

        #endregion

        /// <summary>
        /// Clears both the base-class data and the local pick list, so GetContextualGeometry yields
        /// nothing until the next pick run.
        /// </summary>
        public override void ClearContextualData()
        {
            base.ClearContextualData();
            objects.Clear();
        }
    }
}
