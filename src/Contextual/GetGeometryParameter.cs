/*
 * Lets a Rhino user pick document objects as the input for a Grasshopper parameter, storing them
 * as geometric goo. Per-type filters, made of object types plus annotation subtypes, are kept as
 * flags. They are edited from the right-click menu and saved through Write and Read, and
 * GeometryFilter and CustomGeometryFilter combine them for the GetObject that
 * AutoAssignContextualData runs in a loop. Picks build up in the geometries list, which is exposed
 * by GetContextualGeometry and emptied by ClearContextualData. The list is handed to
 * AssignContextualData after each pick when Immediate is set, and again when picking ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.HTML;

using Rhino;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace IOComponents.Contextual
{

  /// <summary>
  /// Parameter class whose fixed Guid identifies it to Grasshopper, and which also draws its
  /// current data in the Rhino viewports as a preview object.
  /// </summary>
  [Guid("41DD7BA9-1F53-49D9-AF42-A9270B0E9454")]
  public sealed class GetGeometryParameter : ContextualParameter<IGH_GeometricGoo>,
    IGH_PreviewObject
  {
    /// <summary>
    /// Annotation is not part of this set, because GeometryFilter adds or removes it depending on
    /// whether any annotation subtype is enabled.
    /// </summary>
    const ObjectType DefaultObjectTypeFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Curve | ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.TextDot | ObjectType.Hatch | ObjectType.SubD | ObjectType.Extrusion;
    /// <summary>
    /// Lists the same ten subtypes the menu offers, and the menu's Annotation item shows as checked
    /// only when the filter equals exactly this set.
    /// </summary>
    const AnnotationTypeFlags DefaultAnnotationTypeFilter = AnnotationTypeFlags.Aligned | AnnotationTypeFlags.Rotated | AnnotationTypeFlags.Angular | AnnotationTypeFlags.Angular3pt | AnnotationTypeFlags.Diameter | AnnotationTypeFlags.Radius | AnnotationTypeFlags.Ordinate | AnnotationTypeFlags.CenterMark | AnnotationTypeFlags.Text | AnnotationTypeFlags.Leader;

    /// <summary>
    /// Changed by the menu handlers and saved under the "Filter" key, combined with the annotation
    /// filter only when a pick starts.
    /// </summary>
    ObjectType ObjectTypeFilter { get; set; } = DefaultObjectTypeFilter;
    AnnotationTypeFlags AnnotationTypeFilter { get; set; } = DefaultAnnotationTypeFilter;

    /// <summary>
    /// Collects the picks of one AutoAssignContextualData call across all prompt passes, and
    /// GetContextualGeometry hands out this same list rather than a copy.
    /// </summary>
    readonly List<IGH_GeometricGoo> geometries = new List<IGH_GeometricGoo>();

    public GetGeometryParameter() : base("Get Geometry", "Get Geometry", "Contextual geometry input.")
    {
    }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get
      {
        var emit_geometry_icon_id = new Guid("AC2BC2CB-70FB-4dd5-9C78-7E1EA97FE278");
        // Borrows the icon of another registered component, looked up by its id, as the base
        // image.
        return ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(emit_geometry_icon_id));
      }
    }
    protected internal override string HtmlHelp_Source()
    {
      var format = new GH_HtmlFormatter(this);
      format.Title = "Get Geometry Contextual Parameter";
      format.WebPageURI = "https://discourse.teltera.com/";

      format.Description =
      "Contextual get parameters (ie. Get Number, Get String, Get Geometry etc.) are labeled this way because they behave differently depending on the context in which they are applied. " +
      "Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +
      "<BR><BR>" + Environment.NewLine +
      "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings may only ever be used in one or the other context." +
      "<BR><BR>" + Environment.NewLine +
      "The following settings can be controlled by right-clicking on this parameter:" +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." + Environment.NewLine +
      "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " + Environment.NewLine +
      "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " + Environment.NewLine +
      "minimum number of values to accept for this input." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." + Environment.NewLine +
      "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " + Environment.NewLine +
      "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " + Environment.NewLine +
      "values to accept for this input." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " + Environment.NewLine +
      "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>Object Filters</b>- A series of toggles define what types of objects are expected to be passed into this parameter on the Hops component." +
      "<BR><BR>" + Environment.NewLine +
      "&#9679; <b>Delete Input After Solve</b>- This setting is only used in the context of the Grasshopper Player. Toggling this value will tell the Grasshopper Player " + Environment.NewLine +
      "to delete the geometry that was selected by this parameter from the Rhino Document after the solution has been computed.";
      return format.HtmlFormat();
    }

    public override GH_Exposure Exposure => base.Exposure;
    public override string TypeName => "Geometry";
    public bool Hidden { get; set; }
    public bool IsPreviewCapable => true;
    /// <summary>
    /// Preview members pass straight through to the base class helpers, so this parameter previews
    /// whatever data it currently holds.
    /// </summary>
    public BoundingBox ClippingBox => Preview_ComputeClippingBox();
    public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);
    public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetBoolean("DeleteInput", DeleteInput);
      // Flags are cast to int and stored as Int64, and Read casts the stored Int64 back to the
      // enum.
      writer.SetInt64("Filter", (int)ObjectTypeFilter);
      writer.SetInt64("AnnotationTypeFilter", (int)AnnotationTypeFilter);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Keys that are missing leave these values at false or at the default filters.
      bool value = false;
      reader.TryGetBoolean("DeleteInput", ref value);
      DeleteInput = value;

      long int64_v = (long)DefaultObjectTypeFilter;
      reader.TryGetInt64("Filter", ref int64_v);
      ObjectTypeFilter = (ObjectType)int64_v;

      int64_v = (long)DefaultAnnotationTypeFilter;
      reader.TryGetInt64("AnnotationTypeFilter", ref int64_v);
      AnnotationTypeFilter = (AnnotationTypeFlags)int64_v;

      return base.Read(reader);
    }

    /// <summary>
    /// Any incoming object is converted with GH_Convert, which is also what ToT uses.
    /// </summary>
    protected override IGH_GeometricGoo PreferredCast(object data) => GH_Convert.ToGeometricGoo(data);
    protected override IGH_GeometricGoo InstantiateT() => new GH_GeometricGooWrapper();

    /// <summary>
    /// Builds the filter actually handed to GetObject. Extrusions follow the Breps toggle: with
    /// Breps on and Extrusion off, extrusions are still accepted, and with Breps off they are
    /// excluded even when Extrusion is checked. The Annotation bit is on only when at least one
    /// annotation subtype is enabled.
    /// </summary>
    ObjectType GeometryFilter
    {
      get
      {
        var filter = ObjectTypeFilter;
        if ((filter & ObjectType.Brep) == ObjectType.Brep)
          filter |= ObjectType.Extrusion;
        else
          filter &= ~ObjectType.Extrusion;

        if (AnnotationTypeFilter == AnnotationTypeFlags.None)
          filter &= ~ObjectType.Annotation;
        else
          filter |= ObjectType.Annotation;

        return filter;
      }
    }

    /// <summary>
    /// Second-stage check that GetObject runs on each candidate. It first requires the geometry's
    /// object type to be in GeometryFilter, then checks annotations by subtype.
    /// </summary>
    bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      if (!GeometryFilter.HasFlag(geometry.ObjectType)) return false;
      if (GeometryFilter.HasFlag(ObjectType.Annotation))
      {
        if (geometry is AnnotationBase annotation)
        {
          // An AnnotationType with integer value n is tested against flag bit 1 << n, so for
          // example a value of 3 is checked against bit 8.
          if (!AnnotationTypeFilter.HasFlag((AnnotationTypeFlags)(1 << (int)annotation.AnnotationType))) return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Tags each item with its flag and wires it to the shared MouseDown handler, which uses the
    /// tag's type to decide which filter to change.
    /// </summary>
    void Menu_AppendTypeItem(ToolStripDropDown menu, ObjectType objectType, string name)
    {
      var item = Menu_AppendItem(menu, name, null, true, ObjectTypeFilter.HasFlag(objectType));
      item.Tag = objectType;
      item.MouseDown += MenuItem_MouseDown;
    }

    void Menu_AppendTypeItem(ToolStripDropDown menu, AnnotationTypeFlags annotationType, string name)
    {
      var item = Menu_AppendItem(menu, name, null, true, AnnotationTypeFilter.HasFlag(annotationType));
      item.Tag = annotationType;
      item.MouseDown += MenuItem_MouseDown;
    }

    /// <summary>
    /// Adds the object-type toggles, an Annotation submenu of subtype toggles, and the delete-input
    /// toggle after whatever items the base class places in the menu.
    /// </summary>
    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      Menu_AppendSeparator(menu);
      Menu_AppendTypeItem(menu, ObjectType.Point, "Points");
      Menu_AppendTypeItem(menu, ObjectType.PointSet, "Point Clouds");
      Menu_AppendTypeItem(menu, ObjectType.Curve, "Curves");
      Menu_AppendTypeItem(menu, ObjectType.Surface, "Surfaces");
      Menu_AppendTypeItem(menu, ObjectType.Extrusion, "Extrusion");
      Menu_AppendTypeItem(menu, ObjectType.Brep, "Breps");
      Menu_AppendTypeItem(menu, ObjectType.SubD, "SubDs");
      Menu_AppendTypeItem(menu, ObjectType.Mesh, "Meshes");
      Menu_AppendTypeItem(menu, ObjectType.InstanceReference, "Blocks");
      Menu_AppendTypeItem(menu, ObjectType.Hatch, "Hatch");
      Menu_AppendTypeItem(menu, ObjectType.TextDot, "Text Dot");
      // The parent Annotation item has no tag or handler, so clicking it changes nothing. Its
      // check state only summarises the subtypes: unchecked when none are on, checked for exactly
      // the default set, and indeterminate otherwise.
      var annotation_item = Menu_AppendItem(menu, "Annotation", null, true, false);
      if (AnnotationTypeFilter == AnnotationTypeFlags.None)
        annotation_item.CheckState = CheckState.Unchecked;
      else if (AnnotationTypeFilter == DefaultAnnotationTypeFilter)
        annotation_item.CheckState = CheckState.Checked;
      else
        annotation_item.CheckState = CheckState.Indeterminate;
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Text, "Text");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Leader, "Leader");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Aligned, "Aligned dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Rotated, "Rotated dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Angular, "Angular dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Angular3pt, "Angular dimension (3 points)");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Diameter, "Diameter dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Radius, "Radius dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.Ordinate, "Ordinate dimension");
      Menu_AppendTypeItem(annotation_item.DropDown, AnnotationTypeFlags.CenterMark, "CenterMark dimension");
      Menu_AppendSeparator(menu);
      Menu_AppendItem(menu, "Delete input after solve", DeleteInputClickHandler, true, DeleteInput);
    }

    /// <summary>
    /// Handles MouseDown so the button can be told apart. A left click toggles the clicked flag,
    /// while a right click makes it the only enabled type and clears the other filter. For example,
    /// right-clicking Curves sets the object filter to Curve and the annotation filter to None.
    /// </summary>
    void MenuItem_MouseDown(object sender, MouseEventArgs e)
    {
      // The undo record is made before the switch, so it is made for every button, including ones
      // that change nothing.
      RecordUndoEvent("Geometry Filter");
      var item = sender as ToolStripMenuItem;
      switch (item.Tag)
      {
        case ObjectType objectType:
        {
          if (e.Button == MouseButtons.Left)
          {
            if (ObjectTypeFilter.HasFlag(objectType))
              ObjectTypeFilter &= ~objectType;
            else
              ObjectTypeFilter |= objectType;
          }
          else if (e.Button == MouseButtons.Right)
          {
            ObjectTypeFilter = objectType;
            AnnotationTypeFilter = AnnotationTypeFlags.None;
          }
        }
        break;
        case AnnotationTypeFlags annotationType:
        {
          if (e.Button == MouseButtons.Left)
          {
            if (AnnotationTypeFilter.HasFlag(annotationType))
              AnnotationTypeFilter &= ~annotationType;
            else
              AnnotationTypeFilter |= annotationType;
          }
          else if (e.Button == MouseButtons.Right)
          {
            ObjectTypeFilter = ObjectType.None;
            AnnotationTypeFilter = annotationType;
          }
        }
        break;
      }
    }

    /// <summary>
    /// Flips the flag and re-solves, so anything reading GetDeleteInputValue sees the new value.
    /// </summary>
    void DeleteInputClickHandler(object sender, EventArgs e)
    {
      RecordUndoEvent("Delete Input Changed");
      DeleteInput = !DeleteInput;
      ExpireSolution(true);
    }

    bool DeleteInput { get; set; }
    public bool GetDeleteInputValue() => DeleteInput;

    public IEnumerable<IGH_GeometricGoo> GetContextualGeometry() => geometries;

    /// <summary>
    /// Prompts repeatedly until at least AtLeast objects are collected or the user presses Enter.
    /// It returns false when there is no document, when the user cancels, or when nothing was
    /// picked, and in those cases no data is assigned.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null) return false;

      // Earlier picks are discarded, so each call starts from an empty selection.
      geometries.Clear();

      while (true)
      {
        using (var go = new GetObject())
        {
          // int.MaxValue serves as a no-option sentinel, so OptionIndex can never match it when
          // Undo was not added.
          var undoOption = int.MaxValue;
          // Undo is offered only when there is something to step back: a pick from this call, or
          // an earlier solve step.
          if (context.SolveIndex > 0 || geometries.Count > 0)
          {
            undoOption = go.AddOption("Undo");
          }
          // Preselected objects are taken only on the first pass, so objects still selected from
          // an earlier pass are not read again.
          if (geometries.Count == 0)
          {
            go.EnablePreSelect(true, true);
          }
          else
          {
            go.EnablePreSelect(false, true);
          }
          // Lets Enter return Nothing, which ends the loop with whatever has been collected.
          go.AcceptNothing(true);
          go.GeometryFilter = GeometryFilter;
          go.SetCustomGeometryFilter(CustomGeometryFilter);
          // ImpliedPrompt is formatted with the number of picks so far.
          go.SetCommandPrompt(string.Format(ImpliedPrompt, geometries.Count));
          // A limit of one uses a single-object get. GetMultiple takes 0 to mean no upper limit,
          // so an unbounded AtMost of int.MaxValue is passed as 0.
          var get = AtMost == 1 ? go.Get() : go.GetMultiple(AtLeast, AtMost == int.MaxValue ? 0 : AtMost);
          if (get == Rhino.Input.GetResult.Cancel)
          {
            // On cancel the selection is cleared and false is returned, without assigning the
            // partial list.
            context.RhinoDoc.Objects.UnselectAll();
            context.RhinoDoc.Views.Redraw();
            return false;
          }
          if (get == Rhino.Input.GetResult.Nothing)
          {
            break;
          }
          if (get == Rhino.Input.GetResult.Object)
          {
            foreach (var objRef in go.Objects())
            {
              // A picked brep edge is kept as a curve and a picked face as a surface. Any other
              // pick is converted as the whole object it refers to.
              if (objRef.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.BrepEdge)
              {
                geometries.Add(new GH_Curve(objRef.Curve()));
              }
              else if (objRef.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.BrepFace)
              {
                geometries.Add(new GH_Surface(objRef.Surface()));
              }
              else
              {
                geometries.Add(GH_Convert.ObjRefToGeometry(objRef));
              }
            }
            // In Immediate mode the document re-solves after every pick, so results update while
            // the user keeps picking.
            if (Immediate)
            {
              AssignContextualData(geometries);
              doc.NewSolution(false);
            }
          }
          // Undo removes the last pick and re-solves silently. If this call has no picks yet, it
          // instead clears the data, decrements SolveIndex and returns true, which steps back to
          // the previous solve step.
          if(get == Rhino.Input.GetResult.Option && undoOption == go.OptionIndex())
          {
            if (geometries.Count > 0)
            {
              geometries.RemoveAt(geometries.Count - 1);
              AssignContextualData(geometries);
              doc.NewSolution(false, GH_SolutionMode.Silent);
            }
            else if (context.SolveIndex > 0)
            {
              geometries.Clear();
              AssignContextualData(geometries);
              doc.NewSolution(false, GH_SolutionMode.Silent);
              context.SolveIndex--;
              context.RhinoDoc.Objects.UnselectAll();
              context.RhinoDoc.Views.Redraw();
              return true;
            }
          }
          // Ends the loop once enough objects are held. For example, with AtLeast 3 and AtMost 1,
          // each Get adds one object, so three passes are needed. With AtLeast 0, a single pass
          // ends it, even after an Undo.
          if (geometries.Count >= AtLeast)
          {
            break;
          }
        }
      }

      context.RhinoDoc.Objects.UnselectAll();
      context.RhinoDoc.Views.Redraw();

      // An empty result counts as failure and assigns nothing.
      if (geometries.Count == 0) return false;
      AssignContextualData(geometries);
      return true;
    }

    protected override IGH_GeometricGoo ToT(object value) => GH_Convert.ToGeometricGoo(value);
    /// <summary>
    /// Points are returned as their Point3d location, and every other type as its GeometryBase.
    /// </summary>
    protected override object FromT(IGH_GeometricGoo value)
    {
      var geometry = GH_Convert.ToGeometryBase(value);
      if (geometry is Point point) return point.Location;
      return geometry;
    }
    /// <summary>
    /// Also empties the local pick list, so GetContextualGeometry returns nothing afterwards.
    /// </summary>
    public override void ClearContextualData()
    {
      base.ClearContextualData();
      geometries.Clear();
    }
  }
}
