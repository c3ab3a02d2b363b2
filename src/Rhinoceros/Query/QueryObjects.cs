/*
 * Base for Grasshopper components that list Rhino document objects, filtered by name, layer,
 * group, locked and hidden state and an optional layout viewport, and sorted into one output list
 * per object-type mask. BeforeSolveInstance sums the type masks of the outputs the component has
 * and caches the Locked and Hidden choices. SolveInstance uses that mask to walk the document
 * manifest. The model event handlers reuse the same mask and cached flags between solutions to
 * decide whether an object, layer or group change could alter the results. Only such changes reach
 * DocumentModified. ObjectsInFlux links a replace to the add, delete or undelete notifications for
 * the same id that the handlers receive afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Display;

namespace IOComponents.Rhinoceros.Query
{
  /// <summary>
  /// Abstract. Derived components pass their display names and category through the constructor and
  /// inherit the parameters, solving and event filtering below.
  /// </summary>
  public abstract class QueryObjects : QueryContent
  {
    /// <summary>
    /// Parameter names used to find inputs by name, through IndexOfInputParam, TryGetData and
    /// Input&lt;T&gt;. They must match the Name values in the inputs table.
    /// </summary>
    protected const string _Layout_ = "Layout";
    protected const string _Name_ = "Name";
    protected const string _Layer_ = "Layer";
    protected const string _Group_ = "Group";
    protected const string _Locked_ = "Locked";
    protected const string _Hidden_ = "Hidden";

    #region Members
    /// <summary>
    /// Copies of the Locked and Hidden inputs as of the last BeforeSolveInstance. The event
    /// handlers read them between solutions. Before the first solve they stay true, so locked and
    /// hidden objects are not filtered out of events.
    /// </summary>
    private bool IncludeLocked = true;
    private bool IncludeHidden = true;

    /// <summary>
    /// Name, Layer and Group are optional match-text filters whose matching method is set on the
    /// parameter. Locked and Hidden default to true. Layout is optional; when it is empty, no
    /// viewport filter is applied.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_MatchText() { Name = _Name_, NickName = "N",
          Description = "An optional object name filter." + Environment.NewLine +
          "Right-click on this parameter to set the matching method.",
          Optional = true
        }),
      new ParamDefinition(new Param_MatchText() { Name = _Layer_, NickName = "L",
          Description = "An optional layer name filter." + Environment.NewLine +
          "Right-click on this parameter to set the matching method.",
          Optional = true
        }),
      new ParamDefinition(new Param_MatchText() { Name = _Group_, NickName = "G",
          Description = "An optional group name filter." + Environment.NewLine +
          "Right-click on this parameter to set the matching method.",
          Optional = true
        }),
      new ParamDefinition(new Param_Boolean() { Name = _Locked_, NickName = "Lo",
          Description = "Include locked objects.",
        }.SetDefaultValue(true), ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean() { Name = _Hidden_, NickName = "Ho",
          Description = "Include hidden objects.",
        }.SetDefaultValue(true), ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelPageViewport() { Name = _Layout_, NickName = _Layout_[0].ToString(),
          Description = "An optional layout filter." + Environment.NewLine +
          "Keep it empty to get all available model geometry.",
          Optional = true
        }, ParamRelevance.Occasional),
    };

    /// <summary>
    /// Each output's tag is an ObjectType mask. An object goes to every output whose mask shares a
    /// bit with its type, so a brep appears in both Objects and Breps. The Objects mask takes
    /// everything in ModelObject.ObjectTypeMask except lights and grips.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelObject() { Name = "Phantoms", NickName = "P", Description = "The resultant list of available phantom objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Occasional, ObjectType.Phantom),
      new ParamDefinition(new Param_ModelObject() { Name = "Objects", NickName = "O", Description = "The resultant list of available Rhino objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Primary, (ModelObject.ObjectTypeMask & ~(ObjectType.Light | ObjectType.Grip))),
      new ParamDefinition(new Param_ModelObject() { Name = "Block Instances", NickName = "Bi", Description = "The resultant list of available block instances.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.InstanceReference),
      new ParamDefinition(new Param_ModelObject() { Name = "Points", NickName = "P", Description = "The resultant list of available point objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Point),
      new ParamDefinition(new Param_ModelObject() { Name = "Point Clouds", NickName = "Pc", Description = "The resultant list of available point cloud objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.PointSet),
      new ParamDefinition(new Param_ModelObject() { Name = "Curves", NickName = "C", Description = "The resultant list of available curve objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Curve),
      new ParamDefinition(new Param_ModelObject() { Name = "Surfaces", NickName = "S", Description = "The resultant list of available surface objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Surface),
      new ParamDefinition(new Param_ModelObject() { Name = "Extrusions", NickName = "E", Description = "The resultant list of available extrusion objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Extrusion),
      new ParamDefinition(new Param_ModelObject() { Name = "Breps", NickName = "B", Description = "The resultant list of available brep objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Brep),
      new ParamDefinition(new Param_ModelObject() { Name = "SubDs", NickName = "Sd", Description = "The resultant list of available subd objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.SubD),
      new ParamDefinition(new Param_ModelObject() { Name = "Meshes", NickName = "M", Description = "The resultant list of available mesh objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Mesh),
      new ParamDefinition(new Param_ModelObject() { Name = "Hatches", NickName = "H", Description = "The resultant list of available hatch objects.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Hatch),
      new ParamDefinition(new Param_ModelObject() { Name = "Annotation Dots", NickName = "Ad", Description = "The resultant list of available annotation dots.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.TextDot),
      new ParamDefinition(new Param_ModelObject() { Name = "Annotations", NickName = "A", Description = "The resultant list of available annotations.", Access = GH_ParamAccess.list, Hidden = true }, ParamRelevance.Secondary, ObjectType.Annotation),
    };

    /// <summary>
    /// Group list used for objects whose GetGroupList returns null. The -1 lets an ungrouped object
    /// match the -1 entry that SolveInstance may add to the accepted group indices.
    /// </summary>
    private static readonly int[] NoGroups = { -1 };
    /// <summary>
    /// Ids recorded by OnObjectReplaced. A later add or undelete for such an id is skipped and
    /// removes the entry. A delete only checks it, so the entry survives for the add that follows.
    /// </summary>
    private readonly HashSet<Guid> ObjectsInFlux = new HashSet<Guid>();
    #endregion

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="QueryObjects"/> class.
    /// </summary>
    protected internal QueryObjects(string name, string nickname, string description, string category, string subCategory) :
      base(name, nickname, description, category, subCategory) { }
    #endregion

    #region ZuiComponent
    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;
    #endregion

    #region QueryContent
    /// <summary>
    /// Union of the type masks of the outputs present at the last BeforeSolveInstance. It drives
    /// both the object enumeration and the event relevance test.
    /// </summary>
    private ObjectType ObjectTypeFilter;

    /// <summary>
    /// With isEvent false, only null is rejected, because SolveInstance's ObjectEnumeratorSettings
    /// already excludes reference objects, block-definition geometry and unwanted types. Event
    /// objects bypass that enumerator, so the same exclusions are applied here.
    /// </summary>
    protected bool IsRelevantObject(RhinoObject rhinoObject, bool isEvent)
    {
      if (rhinoObject is null)
        return false;
      if (isEvent)
      {
        if (rhinoObject.IsReference)
          return false;
        if (rhinoObject.IsInstanceDefinitionGeometry)
          return false;
        if ((ModelObject.GetObjectType(rhinoObject) & ObjectTypeFilter) == ObjectType.None)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Recomputes the cached filters before each solution, so that events arriving afterwards are
    /// judged against the current outputs and inputs.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
      var objectTypeFilter = ObjectType.None;
      // Only outputs still on the component count. For example, if the user has removed every
      // output except Curves and Meshes, the filter becomes Curve | Mesh, and events for other
      // types are ignored.
      foreach (var param in Outputs)
        if (Params.IndexOfOutputParam(param.Param.Name) != -1)
          objectTypeFilter |= (ObjectType) param.Tag;
      ObjectTypeFilter = objectTypeFilter;

      // This is true only if every value in the Locked input is true. An input with no data also
      // counts as true, and so does a removed input. When false, events
      // touching only locked objects are ignored.
      var includeLocked = (Params.IndexOfInputParam(_Locked_) is int iLc && iLc >= 0 ? Params.Input[iLc] as Param_Boolean : null)?.
        VolatileData?.AllData(true).OfType<GH_Boolean>().All(x => x.Value) != false;
      var includeHidden = (Params.IndexOfInputParam(_Hidden_) is int iHd && iHd >= 0 ? Params.Input[iHd] as Param_Boolean : null)?.
        VolatileData?.AllData(true).OfType<GH_Boolean>().All(x => x.Value) != false;
      // Stored separately from SolveInstance's own reads, because the handlers run outside any
      // solution and have no IGH_DataAccess.
      IncludeLocked = includeLocked;
      IncludeHidden = includeHidden;

      base.BeforeSolveInstance();
    }

    #region Parameter Operations
    /// <summary>
    /// When the Objects output exists, only it is previewed and every other output is hidden.
    /// Without it, every output is previewed.
    /// </summary>
    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();
      var iOut = Params.IndexOfOutputParam("Objects");
      if (iOut < 0)
      {
        foreach (var param in Params.Output.Cast<IGH_PreviewObject>())
          param.Hidden = false;
      }
      else
      {
        foreach (var param in Params.Output.Cast<IGH_PreviewObject>())
          param.Hidden = true;
        (Params.Output[iOut] as IGH_PreviewObject).Hidden = false;
      }
    }
    #endregion

    /// <summary>
    /// Returns without setting outputs at each early exit, including any filter that cannot match
    /// anything.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (!(CurrentDocument is RhinoDoc doc))
        return;
      if (!Params.Output.Any())
        return;

      // A false result from TryGetData aborts the solve. A filter with no data arrives as null,
      // which means no filtering on that criterion.
      if (!this.TryGetData<string>(DA, _Name_, out var nameFilter))
        return;
      if (!this.TryGetData<string>(DA, _Layer_, out var layerFilter))
        return;
      if (!this.TryGetData<string>(DA, _Group_, out var groupFilter))
        return;
      if (!this.TryGetData<bool>(DA, _Locked_, out var includeLocked))
        return;
      if (!this.TryGetData<bool>(DA, _Hidden_, out var includeHidden))
        return;
      if (!this.TryGetData<ModelPageViewport>(DA, _Layout_, out var layout))
        return;

      var nameParam = Input<Param_MatchText>(Params, _Name_);
      var layerParam = Input<Param_MatchText>(Params, _Layer_);
      var groupParam = Input<Param_MatchText>(Params, _Group_);

      // Precomputes the indices of non-deleted layers whose names pass the filter. An empty set
      // means no object can pass, so the method stops here.
      var layerFilteredIndices = layerFilter is null ?
        null :
        new HashSet<int>(doc.Layers.Where(x => !x.IsDeleted && PassFilter(x, layerFilter, layerParam)).Select(x => x.Index));
      if (layerFilteredIndices?.Count == 0)
        return;

      var groupFilteredIndices = groupFilter is null ?
        null :
        new HashSet<int>(doc.Groups.Where(x => !x.IsDeleted && PassFilter(x, groupFilter, groupParam)).Select(x => x.Index));
      // Adds the ungrouped marker when the pattern is empty and not negated, or non-empty and
      // negated. For example, "" with Negate off accepts ungrouped objects, and "Doors" with
      // Negate on also accepts them, since they are in no group named Doors. The comparison groups
      // as (Length == 0) != Negate.
      if (groupFilter is not null && groupFilter.Length == 0 != groupParam.Negate)
        groupFilteredIndices.Add(-1);
      if (groupFilteredIndices?.Count == 0)
        return;

      // A layout without an Id is looked up as a page view whose PageName equals its Path.
      // Otherwise its view is found by Id. A layout that was given but cannot be found yields no
      // output.
      var viewport = layout is null ?
        null :
        (layout.Id is not Guid id ?
          doc.Views.FirstOrDefault(x => x is RhinoPageView v && v.PageName == layout.Path)?.MainViewport :
          doc.Views.Find(id)?.MainViewport);
      if (layout is not null && viewport is null)
        return;

      // The name wildcard "*" lets every name through here, because name matching is done
      // afterwards with the Name parameter's own matching method. Phantoms are enumerated only
      // when a Phantoms output contributed its tag to ObjectTypeFilter.
      var visibilityFilter = new ObjectEnumeratorSettings()
      {
        ObjectTypeFilter = ObjectTypeFilter,
        NameFilter = "*",
        HiddenObjects = includeHidden ?? true,
        LockedObjects = includeLocked ?? true,
        DeletedObjects = false,
        ReferenceObjects = false,
        IdefObjects = false,
        IncludeLights = false,
        IncludeGrips = false,
        IncludePhantoms = (ObjectTypeFilter & ObjectType.Phantom) != ObjectType.None,
        ViewportFilter = viewport
      };

      // The scope is disposed when SolveInstance returns, so it covers the manifest walk and the
      // output assignment.
      using var scope = ModelManifest.SynchronizedScope(ExpireOnModelEvent);

      var objects = new List<(ObjectType ObjectType, ModelObject Object)>();
      // Enumeration may end early through TakeWhileIsNotEscapeKeyDown. In that case the outputs
      // receive only the objects collected so far.
      foreach (var obj in doc.Manifest.OfType<RhinoObject>().
        Where(x => IsRelevantObject(x, false) && visibilityFilter.PassFilter(x) && PassFilter(x, nameFilter, nameParam)).
        TakeWhileIsNotEscapeKeyDown(this, 2))
      {
        // A null set means no layer filter. The null-conditional result is then null, which is not
        // false, so the object passes.
        if (layerFilteredIndices?.Contains(obj.Attributes.LayerIndex) != false)
        {
          if (groupFilteredIndices is not null)
            if (!groupFilteredIndices.Overlaps(obj.Attributes.GetGroupList() ?? NoGroups))
              continue;

          // The type is computed once per object so that each output can test it without calling
          // GetObjectType again.
          objects.Add((ModelObject.GetObjectType(obj), (ModelObject) obj));
        }
      }

      foreach (var p in Outputs)
      {
        // An output whose tag is not an ObjectType receives objects of every type in
        // ModelObject.ObjectTypeMask.
        var objectType = p.Tag is ObjectType t ? t : ModelObject.ObjectTypeMask;
        var inputFilter = new Func<(ObjectType ObjectType, ModelObject Object), bool>(x => (objectType & x.ObjectType) != ObjectType.None);

        TrySetDataList(DA, p.Param.Name, () => objects.Where(inputFilter).Select(x => x.Object));
      }
    }
    #endregion

    #region Events
    /// <summary>
    /// Every subscription here has a matching unsubscription in RemoveModelHandlers. The two lists
    /// must be kept in step.
    /// </summary>
    protected override void AddModelHandlers()
    {
      base.AddModelHandlers();
      RhinoDoc.AddRhinoObject += OnObjectAdded;
      RhinoDoc.DeleteRhinoObject += OnObjectDeleted;
      RhinoDoc.UndeleteRhinoObject += OnObjectUndeleted;
      RhinoDoc.ReplaceRhinoObject += OnObjectReplaced;
      RhinoDoc.ModifyObjectAttributes += OnObjectAttributesModified;
      RhinoDoc.LayerTableEvent += OnLayerTableEvent;
      RhinoDoc.GroupTableEvent += OnGroupTableEvent;
    }

    protected override void RemoveModelHandlers()
    {
      base.RemoveModelHandlers();
      RhinoDoc.AddRhinoObject -= OnObjectAdded;
      RhinoDoc.DeleteRhinoObject -= OnObjectDeleted;
      RhinoDoc.UndeleteRhinoObject -= OnObjectUndeleted;
      RhinoDoc.ReplaceRhinoObject -= OnObjectReplaced;
      RhinoDoc.ModifyObjectAttributes -= OnObjectAttributesModified;
      RhinoDoc.LayerTableEvent -= OnLayerTableEvent;
      RhinoDoc.GroupTableEvent -= OnGroupTableEvent;
    }

    /// <summary>
    /// Records the id before forwarding, so that later notifications for the same id are absorbed.
    /// Passing false makes ObjectTableEvent ignore a replace that keeps the object type, since the
    /// filters depend only on attributes and type.
    /// </summary>
    private void OnObjectReplaced(object sender, RhinoReplaceObjectEventArgs e)
    {
      ObjectsInFlux.Add(e.ObjectId);
      ObjectTableEvent(false, e.NewRhinoObject, e.NewRhinoObject.Attributes, e.OldRhinoObject, e.OldRhinoObject.Attributes);
    }

    /// <summary>
    /// Remove both tests for and clears the in-flux entry, so only the first add after a replace is
    /// skipped.
    /// </summary>
    private void OnObjectAdded(object sender, RhinoObjectEventArgs e)
    {
      if (ObjectsInFlux.Remove(e.ObjectId))
        return;
      ObjectTableEvent(null, e.TheObject, e.TheObject.Attributes, null, null);
    }

    /// <summary>
    /// Contains rather than Remove keeps the entry for the add or undelete that clears it.
    /// </summary>
    private void OnObjectDeleted(object sender, RhinoObjectEventArgs e)
    {
      if (ObjectsInFlux.Contains(e.ObjectId))
        return;
      ObjectTableEvent(null, null, null, e.TheObject, e.TheObject.Attributes);
    }

    private void OnObjectUndeleted(object sender, RhinoObjectEventArgs e)
    {
      if (ObjectsInFlux.Remove(e.ObjectId))
        return;
      ObjectTableEvent(null, e.TheObject, e.TheObject.Attributes, null, null);
    }

    /// <summary>
    /// The same object is passed as both old and new, and only the attributes differ.
    /// </summary>
    private void OnObjectAttributesModified(object sender, RhinoModifyObjectAttributesEventArgs e)
    {
      ObjectTableEvent(true, e.RhinoObject, e.RhinoObject.Attributes, e.RhinoObject, e.OldAttributes);
    }

    /// <summary>
    /// Each check below returns early when the change can affect the results on neither side. A
    /// side is null for an add or a delete. Only a change that survives every check calls
    /// DocumentModified.
    /// </summary>
    private void ObjectTableEvent(bool? attributesChanged, RhinoObject newObj, ObjectAttributes newAttr, RhinoObject oldObj, ObjectAttributes oldAttr)
    {
      if (Phase == GH_SolutionPhase.None)
        return;

      var document = newObj?.Document ?? oldObj?.Document;
      if (!IsRelevantDocument(document))
        return;

      // The change counts if either the old or the new object is of interest.
      if (!IsRelevantObject(oldObj, true) && !IsRelevantObject(newObj, true))
        return;

      if (attributesChanged == false && oldObj.ObjectType == newObj.ObjectType)
        return;

      var iLt = Params.IndexOfInputParam(_Layout_);
      var gLt = iLt < 0 ? null : Params.Input[iLt] as Param_ModelPageViewport;
      var lt = gLt?.VolatileData;
      // With no Layout input or no data in it, objects with a non-empty ViewportId on either side
      // are ignored. With layout data, the event counts only if the old or new ViewportId matches
      // one of the given viewports.
      if (iLt < 0 || lt.IsEmpty)
      {
        if ((newAttr?.ViewportId ?? Guid.Empty) != Guid.Empty || (oldAttr?.ViewportId ?? Guid.Empty) != Guid.Empty)
          return;
      }
      else
      {
        if (oldAttr is null || lt.AllData(true).OfType<ModelViewport>().All(x => x.Id != oldAttr.ViewportId))
          if (newAttr is null || lt.AllData(true).OfType<ModelViewport>().All(x => x.Id != newAttr.ViewportId))
            return;
      }

      var nameParam = Input<Param_MatchText>(Params, _Name_);
      var Nm = nameParam.VolatileData;
      // Ignored only when every name pattern rejects both the new object and the old attributes.
      if (!Nm.IsEmpty && Nm.AllData(true).OfType<GH_String>().All(x =>
        !PassFilter(newObj, x.Value, nameParam) &&
        !PassFilter(oldAttr, x.Value, nameParam)))
      {
        return;
      }

      var layerParam = Input<Param_MatchText>(Params, _Layer_);
      var Ly = layerParam.VolatileData;
      // A missing side counts as not matching. For a deletion, only the old layer decides.
      if (!Ly.IsEmpty && Ly.AllData(true).OfType<GH_String>().All(x =>
        (newAttr is null || !PassFilter(document.Layers[newAttr.LayerIndex], x.Value, layerParam)) &&
        (oldAttr is null || !PassFilter(document.Layers[oldAttr.LayerIndex], x.Value, layerParam))))
      {
        return;
      }

      var groupParam = Input<Param_MatchText>(Params, _Group_);
      var Gr = groupParam.VolatileData;
      // A null attribute set or a null group list makes the All expression null, and null != false
      // counts as not matching. An empty list also counts as not matching, because All on an empty
      // list is true.
      if (!Gr.IsEmpty && Gr.AllData(true).OfType<GH_String>().All(x => (
        (newAttr?.GetGroupList()?.All(g => !PassFilter(document.Groups[g], x.Value, groupParam))) != false &&
        (oldAttr?.GetGroupList()?.All(g => !PassFilter(document.Groups[g], x.Value, groupParam))) != false)))
      {
        return;
      }

      // A missing side counts as locked. For example, deleting an object on a locked layer while
      // Locked is false gives true for both sides, so the event is ignored.
      if (!IncludeLocked)
      {
        var oldLock = oldAttr is null || (oldAttr.Mode == ObjectMode.Locked || ModelLayer.IsLayerLocked(document.Layers[oldAttr.LayerIndex]));
        var newLock = newAttr is null || (newAttr.Mode == ObjectMode.Locked || ModelLayer.IsLayerLocked(document.Layers[newAttr.LayerIndex]));
        if (oldLock && newLock)
          return;
      }

      // Same rule as for locking. An object counts as hidden if its mode is hidden or its layer is
      // hidden, including hidden on the model.
      if (!IncludeHidden)
      {
        var oldHide = oldAttr is null || (oldAttr.Mode == ObjectMode.Hidden || ModelLayer.IsLayerHidden(document.Layers[oldAttr.LayerIndex]) || ModelLayer.IsLayerHiddenOnModel(document.Layers[oldAttr.LayerIndex]));
        var newHide = newAttr is null || (newAttr.Mode == ObjectMode.Hidden || ModelLayer.IsLayerHidden(document.Layers[newAttr.LayerIndex]) || ModelLayer.IsLayerHiddenOnModel(document.Layers[newAttr.LayerIndex]));
        if (oldHide && newHide)
          return;
      }

      DocumentModified(document);
    }

    /// <summary>
    /// Event types ordered after Modified in LayerTableEventType are ignored. Of the rest, only
    /// Modified can lead to DocumentModified.
    /// </summary>
    private void OnLayerTableEvent(object sender, LayerTableEventArgs e)
    {
      if (Phase == GH_SolutionPhase.None)
        return;

      if (e.EventType > LayerTableEventType.Modified)
        return;

      if (!IsRelevantDocument(e.Document))
        return;

      if (e.EventType == LayerTableEventType.Modified)
      {
        var layerParam = Input<Param_MatchText>(Params, _Layer_);
        var Ly = layerParam.VolatileData;
        // If no layer pattern matches either the old or the new state, the method returns before
        // the locked and hidden checks. Otherwise a rename expires the component.
        if (!Ly.IsEmpty)
        {
          if (Ly.AllData(true).OfType<GH_String>().All(
            x => !PassFilter(e.NewState, x.Value, layerParam) &&
            !PassFilter(e.OldState, x.Value, layerParam)))
          {
            return;
          }
          if (e.OldState.Name != e.NewState.Name)
            DocumentModified(e.Document);
        }

        // Both states locked means nothing visible to this component changed, so it returns, which
        // also skips the hidden check. A change in lock state expires it. DocumentModified can
        // therefore be called more than once for one event.
        if (!IncludeLocked)
        {
          var A = ModelLayer.IsLayerLocked(e.OldState);
          var B = ModelLayer.IsLayerLocked(e.NewState);
          if (A && B)
            return;
          if (A != B)
            DocumentModified(e.Document);
        }

        // Hidden counts both a hidden layer and a layer hidden on the model. Expiry happens only
        // when that combined state flips.
        if (!IncludeHidden)
        {
          var A = ModelLayer.IsLayerHidden(e.OldState) || ModelLayer.IsLayerHiddenOnModel(e.OldState);
          var B = ModelLayer.IsLayerHidden(e.NewState) || ModelLayer.IsLayerHiddenOnModel(e.NewState);
          if (A && B)
            return;
          if (A != B)
            DocumentModified(e.Document);
        }
      }
    }

    /// <summary>
    /// Only a rename of a group can expire the component, and only while the Group input holds
    /// patterns that match the old or the new name.
    /// </summary>
    private void OnGroupTableEvent(object sender, GroupTableEventArgs e)
    {
      if (Phase == GH_SolutionPhase.None)
        return;

      if (e.EventType > GroupTableEventType.Modified)
        return;

      if (!IsRelevantDocument(e.Document))
        return;

      if (e.EventType == GroupTableEventType.Modified && e.OldState.Name != e.NewState.Name)
      {
        var groupParam = Input<Param_MatchText>(Params, _Group_);
        var Gr = groupParam.VolatileData;
        if (!Gr.IsEmpty)
        {
          if (Gr.AllData(true).OfType<GH_String>().All(
            x => !PassFilter(e.NewState, x.Value, groupParam) &&
            !PassFilter(e.OldState, x.Value, groupParam)))
          {
            return;
          }
          DocumentModified(e.Document);
        }
      }
    }
    #endregion
  }
}
