/*
 * Pushes model content from Grasshopper into a Rhino document under a cache name and can pull it
 * back, bake it so it stays in the model, or purge it. BeforeSolveInstance resolves this
 * component's authority id, turns off Rhino view redraw and creates per-solution maps. Each
 * SolveInstance iteration then maps the Action input to actions and opens the tracked cache for
 * the authority. It pushes or pulls every source against that cache and records kept or discarded
 * ids in the static _Content dictionary. AfterSolveInstance waits for background meshing tasks and
 * restores redraw. When the solution or undo recording ends, CleanupContent purges content in
 * activated caches that was not kept during the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Params;
using IOComponents.Rhinoceros.Cache.Params;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Render;

namespace IOComponents.Rhinoceros.Cache
{
  /// <summary>
  /// Cache any Rhino model content into a persistent input.
  /// </summary>
  public class Component_ContentCache : ZuiComponent, IGH_TaskCapableComponent
  {
    #region Fields

    /// <summary>
    /// Input definitions in the order Name, Content, Action. SolveInstance reads them through
    /// Inputs[x++], so this order must match the order of the reads there.
    /// </summary>
    static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition(new Param_String
      {
        Name        = nameof(Name),
        NickName    = "N",
        Description = "Cache name"
      },ParamRelevance.Tertiary),
      new ParamDefinition(new Param_ModelContent
      {
        Name        = _Content_,
        NickName    = _Content_.Substring(0,1),
        Description = "Content to cache",
        Optional    = true,
        Access      = GH_ParamAccess.list
      },ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelAction
      {
        Name        = _Action_,
        NickName    = _Action_.Substring(0,1),
        Description = ActionDescription(ModelAction.Type.Push),
        Access      = GH_ParamAccess.list,
        Optional    = true
      },ParamRelevance.Secondary),
    };

    /// <summary>
    /// Output definitions in the order Name, Content, Result. SolveInstance writes the first two
    /// through Outputs[o++] and finds Result by name, so the order matters.
    /// </summary>
    static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition(new Param_String
      {
        Name        = nameof(Name),
        NickName    = "N",
        Description = "Cache name"
      },ParamRelevance.Tertiary),
      new ParamDefinition(new Param_ModelContent
      {
        Name        = _Content_,
        NickName    = _Content_.Substring(0,1),
        Description = "Input content",
        Access      = GH_ParamAccess.list
      },ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelContent
      {
        Name        = _Result_,
        NickName    = _Result_.Substring(0,1),
        Description = "Resulting content",
        Access      = GH_ParamAccess.list
      },ParamRelevance.Primary),
    };

    /// <summary>
    /// Parameter names used for every lookup by name. AddedToDocument renames parameters called
    /// "Pattern" and "Cache" to _Action_ and _Result_, so they match these lookups.
    /// </summary>
    const string _Action_  = "Action";
    const string _Content_ = "Content";
    const string _Result_  = "Result";

    /// <summary>
    /// Shared by every instance of this component and keyed by Rhino document. CurrentContent
    /// creates it lazily. CleanupContent takes it and resets it to null, so each solution starts
    /// with a fresh collection of tracked content.
    /// </summary>
    static Dictionary<RhinoDoc,TrackedContent> _Content;

    // view preview cache
    [NonSerialized]
    BoundingBox? _ClippingBox = null;

    /// <summary>
    /// Bounds of the Result output previews only. It is filled in the same pass as _ClippingBox,
    /// and null means both need recomputing.
    /// </summary>
    [NonSerialized]
    BoundingBox? _CacheBox = null;

    /// <summary>
    /// Shared by all instances. CacheMaterial rebuilds it whenever Rhino's locked object colour no
    /// longer matches its diffuse colour.
    /// </summary>
    [NonSerialized]
    static DisplayMaterial _CacheMaterial = null;

    /// <summary>
    /// Tracks each active tasks by its <see cref="RhinoObject.RuntimeSerialNumber"/>.
    /// </summary>
    readonly HashSet<uint> _TaskSerials = new HashSet<uint>();

    /// <summary>
    /// Tracks all <see cref="Task"/>s created by this component.
    /// </summary>
    readonly List<Task> _Tasks = new List<Task>();

    /// <summary>
    /// Braced, colon-joined authority for this component, set in BeforeSolveInstance. It is the
    /// cache name used when the Name input is absent or null, and it is null when no authority
    /// could be resolved.
    /// </summary>
    [NonSerialized]
    string _AuthorityId;

    /// <summary>
    /// Target Rhino document and its RedrawEnabled value before solving. AfterSolveInstance puts
    /// the saved value back and clears this field.
    /// </summary>
    [NonSerialized]
    (RhinoDoc Doc,bool Redraw)? Current = null;

    // solution cache
    [NonSerialized]
    IDictionary<(string, IGH_ModelContent),string> _ActiveObjectMap = null;

    /// <summary>
    /// Counts SolveInstance iterations with sources for each authority. Two iterations with the
    /// name "A" get branch 0 and then branch 1.
    /// </summary>
    [NonSerialized]
    IDictionary<string,int> _BranchMap = null;

    #endregion
    #region Properties

    /// <inheritdoc/>
    public sealed override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <inheritdoc/>
    public sealed override Guid ComponentGuid => new Guid("{1FAE4C7A-D84A-4F04-8400-179E13193381}");

    public Component_ContentCache() : base("Content Cache", "Cache", "Cache any Rhino model content into a persistent input.", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    /// <inheritdoc/>
    protected sealed override System.Drawing.Bitmap Icon
    {
      get
      {
        // The icon follows the effective action. A null action, for example when the component is
        // not in a document, falls through to the SVG icon.
        switch (CurrentAction)
        {
          case ModelAction.Type.Purge: return Properties.Resources.PurgeContent_24x24;
          case ModelAction.Type.Pull:  return Grasshopper.My.Resources.Res_ObjectIcons.Param_ReadCache_24x24;
          case ModelAction.Type.Push:  return Grasshopper.My.Resources.Res_ObjectIcons.Param_WriteCache_24x24;
          case ModelAction.Type.Bake:  return Instances.BakeIcon24;
        }

        return BitmapExtension.LoadSVG("ContentCache");
      }
    }

    /// <summary>
    /// The action the component would run, used for the icon and the message below it. Without an
    /// Action input it is DefaultAction. With one, False maps to Pull and True maps to
    /// DefaultAction, the same mapping SolveInstance uses. It is null outside a document or when
    /// the input is not a Param_ModelAction.
    /// </summary>
    ModelAction.Type? CurrentAction
    {
      get
      {
        ModelAction.Type? result = null;

        if (OnPingDocument() is not null)
        {
          var index = Params.IndexOfInputParam(_Action_);
          if (index < 0) result = DefaultAction;
          else if (Params.Input[index] is Param_ModelAction parameter)
          {
            result = parameter?.CurrentActionType;
            if (result == ModelAction.Type.False) result = ModelAction.Type.Pull;
            else if (result == ModelAction.Type.True) result = DefaultAction;
          }
        }

        return result;
      }
    }

    /// <inheritdoc/>
    public sealed override IEnumerable<string> Keywords
    {
      get
      {
        return new[]
        {
          nameof(Cache),
          nameof(ModelAction.Type.Purge),
          nameof(ModelAction.Type.Push),
          nameof(ModelAction.Type.Pull),
          nameof(ModelAction.Type.Bake)
        };
      }
    }

    /// <inheritdoc/>
    protected sealed override ParamDefinition[] Inputs => inputs;

    /// <inheritdoc/>
    protected sealed override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Builds the Action input tooltip and embeds the current default action.
    /// UpdateActionDescription rebuilds it whenever the default may have changed.
    /// </summary>
    static string ActionDescription(ModelAction.Type defaultAction)
    {
      return $"Supported values:{System.Environment.NewLine}"
           + $"{System.Environment.NewLine}"
           + $"• Null → Nothing{System.Environment.NewLine}"
           + $"{System.Environment.NewLine}"
           + $"• False → Pull content from the model{System.Environment.NewLine}"
           + $"• True → Current Default Action ({defaultAction}){System.Environment.NewLine}"
           + $"{System.Environment.NewLine}"
           + $"• \"Purge\" → Purge content from the model{System.Environment.NewLine}"
           + $"• \"Pull\" → Pull content from the model{System.Environment.NewLine}"
           + $"• \"Push\" → Push content into the model{System.Environment.NewLine}"
           + $"• \"Bake\" → Bake content into the model{System.Environment.NewLine}"
           + $"{System.Environment.NewLine}"
           + $"Connect a 'Value List' to have a more friendly picker.";
    }
    private void UpdateActionDescription()
    {
      var index = Params.IndexOfInputParam(_Action_);
      if (index >= 0)
      {
        Params.Input[index].Description = ActionDescription(DefaultAction);
      }
    }

    /// <summary>
    /// True when the Content input exists and holds data. The button tooltip uses it to choose
    /// between "input content" and "cache content" wording.
    /// </summary>
    bool IsWritting
    {
      get
      {
        var index = Params.IndexOfInputParam(_Content_);
        return index >= 0 && !Params.Input[index].VolatileData.IsEmpty;
      }
    }

    /// <summary>
    /// True when the Result output is present. SolveInstance builds the pulled targets list only in
    /// that case.
    /// </summary>
    bool IsReading
    {
      get
      {
        return Params.IndexOfOutputParam(_Result_) >= 0;
      }
    }

    /// <inheritdoc/>
    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();
      UpdateActionDescription();
      DestroyIconCache();

      // Attaches Param_ActionChanged to the Action input, so a value list wired into it is
      // rewritten into an action picker.
      var actionIndex = Params.IndexOfInputParam(_Action_);
      if (actionIndex >= 0)
      {
        var parameter = Params.Input[actionIndex];
        if (parameter is not null)
          parameter.ObjectChanged += Param_ActionChanged;
      }
    }

    /// <inheritdoc/>
    public override IGH_Param CreateParameter
    (
      GH_ParameterSide side, int index
    )
    {
      if (base.CreateParameter(side, index) is IGH_Param param)
      {
        // Adding an output whose name also names an input definition, with no such input present
        // yet, registers a twin input at the definition's index. Adding the "Content" output
        // therefore also brings back the "Content" input at index 1. "Result" has no input
        // definition, so IndexOf is negative and nothing is added.
        if (side == GH_ParameterSide.Output && Params.IndexOfInputParam(param.Name) < 0)
          if (IndexOf(Inputs,param.Name) is var i && i >= 0)
            Params.RegisterInputParam(CreateTwin(Inputs[i].Param),i);

        return param;
      }

      return null;
    }

    /// <inheritdoc/>
    public override bool DestroyParameter(GH_ParameterSide side, int index)
    {
      if (base.DestroyParameter(side,index))
      {
        // Pairs with CreateParameter: after an input is removed, any output named like
        // Params.Input[index] is unregistered as well.
        if (side == GH_ParameterSide.Input)
          if (Params.IndexOfOutputParam(Params.Input[index].Name) is var i && i >= 0)
            Params.UnregisterOutputParameter(Params.Output[i]);

        return true;
      }

      return false;
    }

    /// <inheritdoc/>
    public override void RegisterRemoteIDs(GH_GuidTable table)
    {
      base.RegisterRemoteIDs(table);
      // Adds the ids held by the Result output to the table, on top of the ids the base class
      // registers.
      if (Params.IndexOfOutputParam(_Result_) is var index && index >= 0)
        Params.Output[index].RegisterRemoteIDs(table);
    }

    void Param_ActionChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
    {
      // Only a change of wired sources matters. The icon cache is dropped because CurrentAction
      // may now read a different value.
      if (e.Type == GH_ObjectEventType.Sources)
      {
        DestroyIconCache();

        if (OnPingDocument() is {} document)
        {
          var undo = document.UndoServer;
          // During undo or redo the list has already been restored, and rewriting it would record
          // new undo events.
          if (undo?.IsUndoing is true || undo?.IsRedoing is true) return;

          // A value list whose name differs from this parameter is rewritten once. After the
          // rename its name matches, so later wiring changes leave it alone.
          if (sender is Param_ModelAction parameter)
            foreach (var source in parameter.Sources)
              if (source is GH_ValueList list && source.Name != parameter.Name)
              {
                list.RecordUndoEvent("Edit Values");
                list.Name = parameter.Name;
                list.NickName = parameter.Name;
                list.Description = $"Provides a list of action values to choose from.";
                list.ListMode = GH_ValueListMode.Sequence;
                list.ListItems.Clear();
                list.ListItems.Add(new GH_ValueListItem(ModelAction.Type.Purge.ToString(),string.Format("\"{0}\"",ModelAction.Type.Purge)));
                list.ListItems.Add(new GH_ValueListItem(ModelAction.Type.Pull.ToString(),string.Format("\"{0}\"",ModelAction.Type.Pull)));
                list.ListItems.Add(new GH_ValueListItem(ModelAction.Type.Push.ToString(),string.Format("\"{0}\"",ModelAction.Type.Push)));
                list.ListItems.Add(new GH_ValueListItem(ModelAction.Type.Bake.ToString(),string.Format("\"{0}\"",ModelAction.Type.Bake)));
                // Index 1 is Pull, so a freshly wired list selects Pull.
                list.ListItems[1].Selected = true;

                // Merges the two most recent undo records into one undo step.
                undo.MergeRecords(2);

                // Clears the list's old data and redraws it, so it outputs the newly selected
                // item.
                list.ClearData();
                list.OnDisplayExpired(true);
              }
        }
      }
    }
    #endregion
    #region IGH_TaskCapableComponent Members

    /// <inheritdoc/>
    bool IGH_TaskCapableComponent.UseTasks { get; set; }

    /// <inheritdoc/>
    bool IGH_TaskCapableComponent.InPreSolve { get; set; }

    /// <inheritdoc/>
    void IGH_TaskCapableComponent.RequestTaskCancellation()
    {
    }

    #endregion
    #region Methods

    /// <summary>
    /// Returns the cache table for an authority: an array indexed by ContentType, each slot mapping
    /// a branch index to that branch's tracked entries. It returns null when the document has no
    /// cache for the authority.
    /// </summary>
    SortedList<int,IList<(object Stream, int GeometryIndex)>>[] CurrentContent(RhinoDoc doc, string authority, bool activate)
    {
      // The first call since the last cleanup subscribes the cleanup triggers and creates the
      // shared dictionary. CleanupContent sets _Content back to null, so the next solution
      // subscribes again.
      if (_Content is null)
      {
        // The undo hook is subscribed only while Rhino is recording undo, so the cleanup can run
        // inside that recording.
        if (doc.UndoRecordingIsActive) Command.UndoRedo += UndoRedoEvent;
        OnPingDocument().SolutionEnd += SolutionEnd;
        _Content = new Dictionary<RhinoDoc,TrackedContent>();
      }

      // Tracked content is collected at most once per document in each cleanup cycle.
      if (!_Content.TryGetValue(doc,out var content))
        _Content.Add(doc,content = new TrackedContent(ModelContentTracking.CollectTrackedContent(doc,false)));

      if (!content.Caches.TryGetValue(authority,out var cache))
        return null;

      // Only activated caches are purged in CleanupContent. A run without a push or purge action
      // never marks the cache, so unmatched content stays in the model.
      if (activate && !cache.Activated)
      {
        cache.Activated = true;
        content.Caches[authority] = cache;
      }

      return cache.Table;
    }

    /// <summary>
    /// Cache names from the Name input's string data. Without that input the result is the
    /// component's own authority id, and it is null when neither exists.
    /// </summary>
    ISet<string> CurrentNameSet()
    {
      HashSet<string> names = null;

      var param = Params.IndexOfInputParam(nameof(Name));
      if (param >= 0) names = new HashSet<string>(Params.Input[param].VolatileData.AllData(true).OfType<GH_String>().Select(x => x.Value));
      else if (!string.IsNullOrEmpty(_AuthorityId)) names = new HashSet<string>(new[] {_AuthorityId});

      return names;
    }

    /// <summary>
    /// Gets the model content tracked by the current cache names.
    /// </summary>
    IEnumerable<object> CurrentContent(RhinoDoc document)
    {
      // Lazily yields manifest components, render materials and views tracked by any current cache
      // name. Deleted and reference components are skipped. Bake, select and IsBakeCapable
      // enumerate it.
      if (document is not null)
      {
        var names = CurrentNameSet();
        if (names?.Count > 0)
        {
          foreach (var content in document.Manifest)
            if (!content.IsDeleted && !content.IsReference && names.Any(name => ModelContentTracking.IsTrackedBy(content, name)))
              yield return content;

          foreach (var content in document.RenderMaterials)
            if (!content.IsReference() && names.Any(name => ModelContentTracking.IsTrackedBy(content, name)))
              yield return content;

          foreach (var content in document.Views)
            if (names.Any(name => ModelContentTracking.IsTrackedBy(content, name)))
              yield return content;
        }
      }
    }
    #endregion
    #region Preview
    /// <summary>
    /// Gets a value indicating whether the component can display there preview. (Default: true).
    /// </summary>
    public sealed override bool IsPreviewCapable => true;

    /// <inheritdoc/>
    public sealed override void ExpirePreview(bool redraw)
    {
      // Dropping both boxes makes the next ClippingBox call recompute them from the current
      // outputs.
      _ClippingBox = null;
      _CacheBox = null;

      base.ExpirePreview(redraw);
    }

    /// <inheritdoc/>
    public override BoundingBox ClippingBox
    {
      get
      {
        // One pass computes both boxes. The Result previews are unioned first and copied into
        // _CacheBox, and because BoundingBox is a struct that copy is unaffected by the later
        // unions. The Content previews are then added for _ClippingBox, so _CacheBox always lies
        // within _ClippingBox.
        if (_ClippingBox is null)
        {
          BoundingBox bounds = BoundingBox.Empty;

          if (Params.IndexOfOutputParam(_Result_) is var param && param >= 0)
            foreach (var preview in Params.Output[param].VolatileData.AllData(true).OfType<IGH_PreviewData>())
              bounds.Union(preview.ClippingBox);
          _CacheBox = bounds;

          if (Params.IndexOfOutputParam(_Content_) is var param2 && param2 >= 0)
            foreach (var preview in Params.Output[param2].VolatileData.AllData(true).OfType<IGH_PreviewData>())
              bounds.Union(preview.ClippingBox);
          _ClippingBox = bounds;
        }

        return _ClippingBox.Value;
      }
    }

    /// <inheritdoc/>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      // Reading ClippingBox here also fills _CacheBox, which the selected-state drawing below
      // depends on.
      if (ClippingBox.IsValid)
      {
        // The identity transform is paired with the PopModelTransform at the end of this block.
        args.Display.PushModelTransform(Transform.Identity);
        var thickness = args.DefaultCurveThickness;

        if (Params.IndexOfOutputParam(_Content_) is var param1 && param1 >= 0)
        {
          var preview = new GH_PreviewWireArgs(args,Attributes.GetTopLevel.Selected);
          foreach (var data in Params.Output[param1].VolatileData.AllData(true).OfType<IGH_PreviewData>())
            data.DrawViewportWires(preview);
        }

        // Draw the cache bounds.
        if (Attributes.Selected)
        {
          // The cache box and the Result wires are drawn only while the component is selected.
          var bounds = _CacheBox ?? BoundingBox.Empty;

          if (Params.IndexOfOutputParam(_Result_) is var param && param >= 0 && bounds.IsValid)
          {
            var diagonal = bounds.Diagonal;
            {
              // Inflates by 1% of the diagonal, so a box with a 100-unit diagonal grows by 1 unit
              // on each side and does not overlap the geometry.
              bounds.Inflate(diagonal.Length * 0.01);
              // pixels is the screen scale at the box centre. Dividing 10 by it turns the 10-pixel
              // corner marks into world units.
              args.Viewport.GetWorldToScreenScale(bounds.Center,out var pixels);

              var color = Rhino.ApplicationSettings.AppearanceSettings.LockedObjectColor;

              // With depth testing and depth writing off, hidden parts of the cached wires and box
              // show through in the locked object colour. The second pass below draws them
              // normally in the feedback colour.
              if (args.Display.DisplayPipelineAttributes.ShadingEnabled)
              {
                var preview = new GH_PreviewWireArgs(args.Viewport,args.Display,color,args.DefaultCurveThickness);
                args.Display.PushDepthWriting(false);
                args.Display.PushDepthTesting(false);
                foreach (var data in Params.Output[param].VolatileData.AllData(true).OfType<IGH_PreviewData>())
                  data.DrawViewportWires(preview);

                foreach (var line in bounds.GetEdges() ?? Enumerable.Empty<Line>())
                  args.Display.DrawPatternedLine(line.From,line.To,color,240,1);
                args.Display.DrawBoxCorners(bounds,color,10.0 / pixels * args.Display.DpiScale,thickness * 2);

                args.Display.PopDepthTesting();
                args.Display.PopDepthWriting();
              }

              {
                var color2 = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
                var preview = new GH_PreviewWireArgs(args.Viewport,args.Display,color2,args.DefaultCurveThickness);
                foreach (var data in Params.Output[param].VolatileData.AllData(true).OfType<IGH_PreviewData>())
                  data.DrawViewportWires(preview);

                foreach (var line in bounds.GetEdges() ?? Enumerable.Empty<Line>())
                  args.Display.DrawPatternedLine(line.From,line.To,color2,240,1);
                args.Display.DrawBoxCorners(bounds,color2,10.0 / pixels * args.Display.DpiScale,thickness * 2);


                var names = CurrentNameSet();
                if (names.Count > 0)
                {
                  // Highlight name other then the component Guid.
                  if (names.Count > 1 || names.First() != _AuthorityId)
                  {
                    var highlight = Rhino.ApplicationSettings.AppearanceSettings.LockedObjectColor;

                    // Shows at most three names. Five names give three lines followed by "2
                    // more…".
                    var caption = string.Join(System.Environment.NewLine, names.Take(3));
                    if (names.Count > 3) caption = caption + System.Environment.NewLine + $"{names.Count - 3} more…";

                    // The integer division gives 10 for one name and 5 for two or more, since 10/3
                    // = 3 and 10/4 = 2 are both raised to the minimum of 5.
                    double height = Math.Max(5,10 / Math.Min(4,names.Count));

                    using (var text = new TextEntity
                    {
                      Plane                = new Plane(
                        bounds.Center + Vector3d.ZAxis * bounds.Diagonal.Z * 0.55,
                        Vector3d.XAxis,
                        Vector3d.YAxis
                        ),
                      TextHorizontalAlignment = TextHorizontalAlignment.Center,
                      TextVerticalAlignment   = TextVerticalAlignment.Middle,
                      TextOrientation         = TextOrientation.InView,
                      TextHeight              = height / pixels * args.Display.DpiScale,
                      PlainText               = caption,

                      MaskEnabled             = true,
                      MaskFrame               = DimensionStyle.MaskFrame.CapsuleFrame,
                      MaskColorSource         = DimensionStyle.MaskType.MaskColor,
                      MaskColor               = highlight,
                    })
                    {
                      // White text on a dark mask and black text on a light mask.
                      args.Display.DrawText(text,highlight.GetBrightness() < 0.5f ? Color.White : Color.Black);
                    }
                  }
                }
              }
            }
          }
        }

        args.Display.PopModelTransform();
      }
    }

    static DisplayMaterial CacheMaterial
    {
      get
      {
        // Rebuilt when the material is missing or when the user has changed the locked object
        // colour.
        if (_CacheMaterial is null || _CacheMaterial.Diffuse != Rhino.ApplicationSettings.AppearanceSettings.LockedObjectColor)
          _CacheMaterial = GH_Material.CreateStandardMaterial(Rhino.ApplicationSettings.AppearanceSettings.LockedObjectColor);

        return _CacheMaterial;
      }
    }

    /// <inheritdoc/>
    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      var clipping = ClippingBox;
      if (clipping.IsValid)
      {
        // Result meshes are shaded with the cache material only when the component is selected and
        // the cache box is valid.
        if (Params.IndexOfOutputParam(_Result_) is var param && param >= 0)
          if (Attributes.Selected)
            if (_CacheBox is var bounds && (bounds ?? BoundingBox.Empty) is var box && box.IsValid)
            {
              var preview = new GH_PreviewMeshArgs(args.Viewport,args.Display,CacheMaterial,args.MeshingParameters);
              foreach (var data in Params.Output[param].VolatileData.AllData(true).OfType<IGH_PreviewData>())
                data.DrawViewportMeshes(preview);
            }

        if (Params.IndexOfOutputParam(_Content_) is var param2 && param2 >= 0)
        {
          // Content output meshes always draw, using the selected or unselected shade material.
          var material = Attributes.Selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
          foreach (var data in Params.Output[param2].VolatileData.AllData(true).OfType<IGH_PreviewData>())
            data.DrawViewportMeshes(new GH_PreviewMeshArgs(args.Viewport,args.Display,material,args.MeshingParameters));
        }
      }
    }
    #endregion
    #region Document Methods

    /// <inheritdoc/>
    public override void AddedToDocument(GH_Document document)
    {
      // Renaming the parameters.
      Grasshopper.Kernel.IGH_Param action = Params.Input.FirstOrDefault(x => x.Name == "Pattern");
      // This component previous version has the parameter name "Pattern" now is changed to "Action"
      if (action != null)
        action.Name = _Action_;

      Grasshopper.Kernel.IGH_Param cache = Params.Output.FirstOrDefault(x => x.Name == "Cache");
      // This component previous version has the parameter name "Cache" now is changed to "Result"
      if (cache != null)
        cache.Name = _Result_;

      // The parameter renames happen before the base class handles the document addition.
      base.AddedToDocument(document);
    }

    /// <inheritdoc/>
    public override void RemovedFromDocument(GH_Document document)
    {
      base.RemovedFromDocument(document);
    }
    #endregion
    #region IO

    /// <inheritdoc/>
    protected sealed override void ValuesChanged()
    {
      base.ValuesChanged();

      (this as IGH_TaskCapableComponent).UseTasks  = GetValue("UseTasks",(this as IGH_TaskCapableComponent).UseTasks);
      // DefaultAction is persisted as an int under the "Action" key, which
      // Menu_DefaultActionClicked writes.
      DefaultAction                                = (ModelAction.Type)GetValue(_Action_,(int)DefaultAction);
      BranchNames                                  = GetValue(nameof(BranchNames ),BranchNames);
      GroupGeometry                                = GetValue(nameof(GroupGeometry),GroupGeometry);

      UpdateActionDescription();
      DestroyIconCache();
    }

    /// <inheritdoc/>
    public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
    {
      base.DocumentContextChanged(document, context);
    }
    #endregion
    #region Solution Methods

    /// <summary>
    /// Reading needs the Grasshopper document to accept the Rhino document as a source.
    /// </summary>
    static bool CanRead(RhinoDoc source, GH_Document target) => target?.CanRead(source) == true;
    /// <summary>
    /// Writing needs both the document's write permission and CanRun.
    /// </summary>
    static bool CanWrite(GH_Document source, RhinoDoc target) => source?.CanWrite(target) == true && CanRun(source,target);
    static bool CanRun(GH_Document source, RhinoDoc target)
    {
      // With a command stack present, the source document is walked up to its top-level owner. If
      // the last command is not the one that owner runs as, modification is allowed only when it
      // has a private undo record. Otherwise it is allowed only when Rhino is not inside a get on
      // the target.
      var history = Command.GetCommandStack();
      if (history is not null)
      {
        // Allow currently running commnad document to clear the cache
        while ((source?.Owner as IGH_DocumentOwner)?.OwnerDocument() is {} owner)
          source = owner;

        if (history.Last() != (source?.RunningAsCommand()?.Id ?? Guid.Empty))
          return source.HasPrivateUndoRecord;
      }

      return !RhinoGet.InGet(target);
    }

    public ModelAction.Type DefaultAction { get; private set; }

    /// <summary>
    /// When true, SolveInstance passes cacheName into the push context instead of null. The menu
    /// item is enabled only when the Name input exists.
    /// </summary>
    bool BranchNames { get; set; }

    bool GroupGeometry { get; set; }
         
    /// <inheritdoc/>
    protected sealed override void BeforeSolveInstance()
    {
      // Refreshes the Action tooltip and the icon before any iteration reads them.
      base.BeforeSolveInstance();
      UpdateActionDescription();
      DestroyIconCache();

      // Disable redraw, it is restored after solving.
      if (OnPingDocument() is {} document &&
        ModelContentTracking.TryGetAuthority(document,this,out var authority))
      {
        // Authority parts {"a","b"} become "{a:b}".
        _AuthorityId = $"{{{string.Join(":",authority)}}}";
        if (document.RhinoDocument is {} content)
        {
          // With no Rhino document, Current stays null, and SolveInstance then has no target
          // document.
          Current = (content,content.Views.RedrawEnabled);
          content.Views.RedrawEnabled = false;
        }
      }
      else
      {
        _AuthorityId = null;
      }

      // Fresh maps for every solution, released in AfterSolveInstance.
      _BranchMap      = new Dictionary<string,int>();
      _ActiveObjectMap = PushContentContext.CreateObjectMap();
    }

    protected sealed override void SolveInstance(IGH_DataAccess DA)
    {
      // During the task pre-solve pass nothing is read or written, and gap logic is disabled for
      // that pass.
      if ((this as IGH_TaskCapableComponent).InPreSolve)
      {
        DA.DisableGapLogic();
        return;
      }

      // x and o step through the input and output definitions in declaration order.
      var x = 0;
      var o = 0;

      var targetDoc = Current?.Doc;
      var sourceDoc = OnPingDocument();

      try
      {
        // Load the name
        if (!TryGetData(DA, Inputs[x++].Param.Name,out string cacheName))
          return;

        // A null name is allowed and falls back to the authority id. A non-null name must be a
        // valid Rhino component name.
        if (cacheName is not null && !Rhino.DocObjects.ModelComponent.IsValidComponentName(cacheName))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error,$"'{cacheName}' is not a valid cache name.");
          return;
        }

        // Content is tracked by the given cache name or by this component.
        var authority = cacheName ?? _AuthorityId;

        if (!TryGetDataList(DA,Inputs[x++].Param.Name,out IGH_ModelContent[] sources))
          return;

        // Load the desired action
        GetDataList(DA, Inputs[x++].Param.Name, out ModelAction.Type?[] actions);

        // and ignore the actions or setup the default.
        if (actions is null) actions = (Attributes as CustomAttributes).Pressed                   ?
                                       new ModelAction.Type?[1] { DefaultAction } : new ModelAction.Type?[0];
        // Map boolean actions to the actual action and drop the invalid ones.
        for (int i = 0; i < actions.Length; i++)
        {
          if (actions[i].HasValue)
          {
            // False becomes Pull and True becomes DefaultAction. Values not defined in the enum
            // become null after a warning. Null entries stay null.
            switch (actions[i].Value)
            {
              case ModelAction.Type.False:
                actions[i] = ModelAction.Type.Pull;
                continue;
              case ModelAction.Type.True:
                actions[i] = DefaultAction;
                continue;
              default:
                if (!Enum.IsDefined(typeof(ModelAction.Type), actions[i]))
                {
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{actions[i]}' is not a valid action type.");
                  actions[i] = null;
                }
                break;
            }
          }
        }


        // Pulled targets are collected only when the Result output exists. Removing that output
        // skips the pull-back work, as the button tooltip suggests.
        var o_cacheResult = Params.IndexOfOutputParam(_Result_);
        var targets = o_cacheResult >= 0 ? new List<IGH_ModelContent>() : null;

        // When reading is not allowed, the whole block is skipped, and the outputs below get the
        // sources and an empty targets list.
        if (CanRead(targetDoc,sourceDoc))
        {
          // Pull and Push must synchronize. A pull works in the context of a push.
          using (ModelManifest.SynchronizedScope(true))
          {
            // When writing is not allowed, every action is dropped. The warning appears only if a
            // push or purge was requested while another command blocked it.
            if (!CanWrite(sourceDoc,targetDoc))
            {
              if (!CanRun(sourceDoc,targetDoc))
              {
                if (actions.Any(x => x == ModelAction.Type.Push || x == ModelAction.Type.Purge))
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,"Can't modify the document while other command is running.");
              }

              // Cancel any action, reading can be done at any time.
              actions = new ModelAction.Type?[0];
            }

            // Null sources means pull all the cached content.
            if (sources is null)
            {
              // Null sources pull the whole cache. Name and the null Content list are written
              // through o++, and Result is written by index below.
              TrySetData(DA, Outputs[o++].Param.Name,       () => cacheName);
              TrySetDataList(DA, Outputs[o++].Param.Name,   () => sources   );

              GH_Structure<ModelContent> resultTree = null;
              GH_Path resultPath = new GH_Path();
              if (o_cacheResult >= 0)
              {
                // The Result path starts at the output's target path. With a Name input, the
                // iteration's target index is appended, so path {0} with index 2 becomes {0;2},
                // and cache branch i then becomes {0;2;i}.
                resultPath = new GH_Path(DA.ParameterTargetPath(o_cacheResult));
                if (Params.IndexOfInputParam(nameof(Name)) >= 0)
                  resultPath = resultPath.AppendElement(DA.ParameterTargetIndex(o_cacheResult));

                resultTree = new GH_Structure<ModelContent>();
              }

              // The cache is activated only when any non-null action is present, so a plain pull
              // never marks it for cleanup.
              var cacheContent = CurrentContent(targetDoc,authority,actions.Any(p => p.HasValue));
              // Should match group count and output tree branch.
              var cacheBranchCount = ContentBranch.BranchCount(cacheContent);

              for (int i = 0; i < cacheBranchCount; i++)
              {
                // Flattens every content type in branch i, keeps entries whose GeometryIndex is 0,
                // and casts each stream to ModelContent.
                var pushed = new ContentBranch(cacheContent,authority,i).ContentStream
                  .SelectMany(x => x.Cast<(object Stream, int GeometryIndex)>())
                  .Where(x => x.GeometryIndex == 0)
                  .Select(x => ModelContent.Cast(x.Stream))
                  .OfType<ModelContent>();

                // Pairs each cached item with an action through ZipOrLast.
                foreach (var item in EnumerableExtensions.ZipOrLast(pushed,actions,(Pushed,Action) => (Pushed,Action)))
                {
                  // Store it only if actually exist (not preferred by action)
                  var content = item.Item1;
                  if (content is not null)
                  {
                    switch (item.Item2)
                    {
                      // Purge records the content under the "{Purge}" cache. Bake keeps it and
                      // tracks it again. Pull, Push and null actions keep it, so CleanupContent
                      // does not delete it.
                      case ModelAction.Type.Purge: DiscardContent(targetDoc,content.Id.Value); break;
                      case ModelAction.Type.Bake:  BakeContent(targetDoc,content.Id.Value);    break;
                      default:                     KeepContent(targetDoc,content.Id.Value);    break;
                    }

                    // Just in case the attached plug-in kept the object or the author forgot to mark the content as dead.
                    if (item.Item2 == ModelAction.Type.Purge || content.Attribs.Deleted)
                      content = null;
                  }

                  resultTree?.Append(content,resultPath.AppendElement(i));
                }
              }

              var isEmpty = resultTree?.IsEmpty;
              if (isEmpty is true)
                resultTree.EnsurePath(resultPath.AppendElement(0));

              if (o_cacheResult >= 0)
                DA.SetDataTree(o_cacheResult,resultTree);

              return;
            }

            // Explicit local displace number per local cache name, should match parameter tree branch index.
            if (!_BranchMap.TryGetValue(authority,out var branch)) _BranchMap[authority] =  0;
            else                                                   _BranchMap[authority] = ++branch;

            {
              // Activated only for Push or Purge. CleanupContent then purges every entry of this
              // authority's cache that no KeepContent call marked during the solution.
              var context = new ContentBranch(CurrentContent(targetDoc,authority,actions.Any(x => x == ModelAction.Type.Push || x == ModelAction.Type.Purge)),authority,branch);
              {
                // Compute high resolution meshses in the viewports with shading enabled
                MeshingParameters attributes = null;
                // High-resolution meshing parameters are fetched only when some standard view is
                // shaded. Otherwise attributes stays null and no meshes are precomputed.
                if (targetDoc.Views.GetStandardRhinoViews().Any(x => x.DisplayPipeline.DisplayPipelineAttributes.ShadingEnabled))
                  attributes = targetDoc.GetCurrentMeshingParameters();

                try
                {
                  // l is the zero-based source index. It goes into the tracking info and into
                  // failure messages.
                  var l = -1;
                  (Attributes as ZuiAttributes).StartProgressMeter(Math.Max(sources.Length,actions.Length), null);
                  // The ContentIds of all sources in this list, used below so one source does not
                  // reuse the cached id of another.
                  var nameSet = sources.Select(x => x?.ContentId).OfType<string>().ToHashSet();
                  foreach (var (content, type) in EnumerableExtensions.ZipOrLast(sources,actions,(Content,Action) => (Content,Action)))
                  {
                    ++l;
                    IGH_ModelContent target = null;

                    // Evaluate current consumer action
                    if (content is ModelContent source && source.Attribs.Deleted != true)
                    {
                      // Each content type keeps its own cursor. The third geometry source in a
                      // branch reads ContentStream[Geometry][2], so the cache is matched by
                      // position within each type.
                      var slot = source.ContentEnabler.ContentType;

                      // Pull from the cache
                      var cacheContent = context.ContentStream[(int)slot];
                      var cacheValue   = context.ContentIndex[(int)slot]++;

                      // An existing id is reused only for Geometry and RenderContent slots, and
                      // only while the cursor is within the cached list. Every other case passes
                      // Guid.Empty to CreateObjectAttributes.
                      var contentId    = (slot == ContentType.Geometry || slot == ContentType.RenderContent) && cacheValue < cacheContent.Count ?
                                         (cacheContent[cacheValue].Stream switch { RhinoObject cachedObject => cachedObject.Id, RenderContent cachedRender => cachedRender.Id, _ => Guid.Empty }) : Guid.Empty;

                      // Example: if source A has id X and B's cached slot also holds X, B gets
                      // Guid.Empty, so two sources cannot claim the same object.
                      if (contentId.ToString() != source.ContentId && nameSet.Contains(contentId.ToString()))
                        contentId = Guid.Empty;

                      // Instead of using contextual action push, lets do push and purge depending on pulled type
                      var parameters = ((PushContentContext) (type.GetValueOrDefault() == ModelAction.Type.Bake ? PushContentPermissions.AllowBakeOnly :
                                        type.GetValueOrDefault() == ModelAction.Type.Push ? PushContentPermissions.AllowEverything : PushContentPermissions.AllowReadOnly))
                                       .Content(_ActiveObjectMap,this,type >= ModelAction.Type.Push ?
                                         context.TrakingId.With(null,null,l,null,null) : ModelContentEnabler.TrackInfo.Empty,
                                        BranchNames ? cacheName : null,targetDoc,PushContentContext.CreateObjectAttributes(contentId));

                      // A runtime id in braced "B" Guid form identifies model content. Any other
                      // string is treated as the name of a named view.
                      if (source.PushContent(parameters,out var runtimeId))
                      {
                        if (Guid.TryParseExact(runtimeId,"B",out var runtimeIdGuid))
                        {
                          var id = new ModelContentId(parameters.Target,runtimeIdGuid);
                          if (id.ContentId != Guid.Empty)
                          {
                            // Records the pushed id in _Content for its document, so
                            // CleanupContent keeps, bakes or purges it.
                            switch (type)
                            {
                              case ModelAction.Type.Bake:  BakeContent(id.Document,id.ContentId);    break;
                              case ModelAction.Type.Purge: DiscardContent(id.Document,id.ContentId); break;
                              default:                     KeepContent(id.Document,id.ContentId);    break;
                            }
                          }

                          // Precomputes render meshes for geometry that was just pushed, but only
                          // when a shaded view made attributes non-null.
                          if (type >= ModelAction.Type.Push && slot == ContentType.Geometry && attributes is not null)
                            if (targetDoc.Objects.FindId(id.ContentId) is RhinoObject rhinoObject)
                              CreateObjectMeshes(rhinoObject,attributes);

                          if (targets is not null)
                          {
                            if (type == ModelAction.Type.Purge) target = null;
                            else
                            {
                              // Reads the content back from the document for the Result output.
                              // Content the document marks as deleted becomes null.
                              target = source.PullContent(id);
                              if (target is ModelContent pulled && pulled.Attribs.Deleted)
                                target = null;
                            }
                          }
                        }
                        else
                        {
                          if (type == ModelAction.Type.Purge)
                          {
                            // A named view is found by name and deleted on purge.
                            if (source is ModelNamedView)
                              parameters.Target.NamedViews.Delete(parameters.Target.NamedViews.FindByName(runtimeId));
                            target = null;
                          }
                          else
                          {
                            if (targets is not null)
                              if (source is ModelNamedView)
                              {
                                // A missing named view gives index -1, which casts null.
                                var index = parameters.Target.NamedViews.FindByName(runtimeId);
                                target = ModelNamedView.Cast(index < 0 ? null : parameters.Target.NamedViews[index]);
                              }
                          }
                        }
                      }

                      if (parameters.Messages.Any())
                      {
                        var severity = GH_RuntimeMessageLevel.Blank;
                        var message = string.Empty;

                        // The title is the lower-case action name, or "pull" when the action is
                        // null.
                        var title = (type ?? ModelAction.Type.Pull).ToString().ToLower();
                        severity = GH_RuntimeMessageLevel.Warning;
                        message = o_cacheResult > 0 ? $"Failed to {title} {content.ToString()} at {DA.ParameterTargetPath(o_cacheResult)} ({l})"
                                                    : $"Failed to {title} {content.ToString()} at {{{RunCount-1}}} ({l})";

                        // The severity starts at Warning, and any message above Suggestion raises
                        // it to Error. Every message text is appended after the summary line.
                        foreach (var item in  parameters.Messages)
                        {
                          if (item.Severity > PushContentMessage.MessageSeverity.Regular    ) severity = GH_RuntimeMessageLevel.Warning;
                          if (item.Severity > PushContentMessage.MessageSeverity.Suggestion ) severity = GH_RuntimeMessageLevel.Error  ;
                          message += System.Environment.NewLine + item.Message + ".";
                        }

                        if (severity > GH_RuntimeMessageLevel.Blank) AddRuntimeMessage(severity, message);
                      }
                    }

                    // Store it only if actually exist (not preferred by action)
                    targets?.Add(target);

                    // Enable progressBar and abort if not able to update it
                    if (!(Attributes as ZuiAttributes).UpdateProgressMeter(1, false))
                    {
                      AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,"Operation aborted by user.");
                      break;
                    }
                  }
                }
                finally
                {
                  (Attributes as ZuiAttributes).StopProgressMeter();
                }
              }
            }
          }
        }

        // Each pulled content gets its runtime id in the target document as its ReferenceID.
        if (targets is not null)
          foreach (var target in targets.OfType<ModelContent>())
            if (target.RuntimeId(targetDoc) is {} runtimeId)
              target.ReferenceID = runtimeId;

        // Reached only by paths that did not return early, so o starts at 0 and the three outputs
        // are written in Outputs order.
        TrySetData(DA, Outputs[o++].Param.Name,                  () => cacheName);
        TrySetDataList(DA, Outputs[o++].Param.Name,              () => sources  );
        TrySetDataList(DA, Outputs[o++].Param.Name,              () => targets  );

      }
      catch (Exception e)
      {
        // Any exception becomes an error message on the component, and the finally above still
        // stops the progress meter.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,e.Message);
      }
    }

    /// <summary>
    /// Create the viewport preview.
    /// </summary>
    /// <param name="rhinoObject"></param>
    /// <param name="meshParameters"></param>
    private void CreateObjectMeshes(RhinoObject rhinoObject, MeshingParameters meshParameters)
    {
      // Null meshing parameters mean no shaded view needs meshes.
      if (meshParameters is null)
        return;

      // Guard against infinite recursion if the same RhinoObject is a member of the complete hierarchy.
      if (!_TaskSerials.Add(rhinoObject.RuntimeSerialNumber))
        return;

      if (rhinoObject is InstanceObject instanceObject)
      {
        var instanceDefinition = instanceObject.InstanceDefinition;
        if (instanceDefinition is not null)
        {
          if (!rhinoObject.Visible)
            return;

          // Recurses into every object of a visible block definition.
          for (var i = 0; i < instanceDefinition.ObjectCount; i++)
            CreateObjectMeshes(instanceDefinition.Object(i),meshParameters);
        }
      }
      else
      {
        // Meshes are created only for render-meshable objects that have none yet for these
        // parameters.
        if (rhinoObject.IsMeshable(MeshType.Render) && rhinoObject.MeshCount(MeshType.Render,meshParameters) == 0)
        {
          if (!rhinoObject.Visible)
            return;

          // With tasks enabled, non-extrusion objects are meshed on the thread pool and the tasks
          // are collected for AfterSolveInstance. Extrusions are always meshed inline.
          if ((this as IGH_TaskCapableComponent).UseTasks && rhinoObject.ObjectType != ObjectType.Extrusion)
            _Tasks.Add(Task.Run(() => rhinoObject.CreateMeshes(MeshType.Render, meshParameters, false)));
          else
            rhinoObject.CreateMeshes(MeshType.Render, meshParameters, false);
        }
      }
    }

    /// <inheritdoc/>
    protected sealed override void AfterSolveInstance()
    {
      // Drops the per-solution maps and both preview boxes, so the preview is rebuilt from the new
      // outputs.
      _ActiveObjectMap = null;
      _BranchMap = null;

      _ClippingBox = null;
      _CacheBox = null;

      try
      {
        // All background meshing must finish before redraw is turned back on. The finally clears
        // the lists and restores redraw even if a task threw.
        Task.WaitAll(_Tasks.ToArray());
      }
      finally
      {
        _Tasks.Clear();
        _TaskSerials.Clear();

        if (Current is not null)
        {
          Current.Value.Doc.Views.RedrawEnabled = Current.Value.Redraw;
          Current = null;
        }
      }

      // The message shows the effective action only when the Action input exists.
      Message = Params.IndexOfInputParam(_Action_) >= 0 ? CurrentAction.ToString() : string.Empty;

      base.AfterSolveInstance();
    }
    #endregion
    #region Event Handlers

    private void UndoRedoEvent(object sender, UndoRedoEventArgs e)
    {
      // Cleanup runs just before the undo recording closes, so the purge becomes part of that undo
      // step.
      if (e.IsBeforeEndRecording)
      {
        // Cleanup all non required content
        CleanupContent(OnPingDocument());
      }

      if (e.IsEndRecording)
      {
        // Unsubscribes once recording ends. CurrentContent subscribes again in the next cycle.
        Command.UndoRedo -= UndoRedoEvent;
      }
    }

    static void SolutionEnd(object sender, GH_SolutionEventArgs e)
    {
      if (sender is GH_Document document)
      {
        // Cleanup all non required content
        CleanupContent(document);

        // The reference table is cleared only when writing to the document is allowed.
        if (CanWrite(document,document.RhinoDocument))
          document.ClearReferenceTable();

        document.SolutionEnd -= SolutionEnd;
      }
    }

    static void CleanupContent(GH_Document solution)
    {
      // Takes the shared dictionary and resets it, so later Keep or Discard calls need
      // CurrentContent to create a new one.
      var cache = _Content;
      _Content = null;

      if (cache is not null)
        foreach (var content in cache)
        {
          var document = content.Key;
          if (CanWrite(solution,document))
          {
            var tracked = content.Value;

            // Only activated caches are purged. Their tables are purged together, except for ids
            // in the document's Active set.
            var activated = tracked.Caches.Values.Where(x => x.Activated).Select(x => x.Table);
            if (activated.Any())
            {
              // An undo record wraps the purge only when CreateSolutionUndoRecord is set.
              var undo = CentralSettings.CreateSolutionUndoRecord ? document.BeginUndoRecord("Cache Cleanup") : 0U;
              try
              {
                PurgeContent(document,activated,tracked.Active);
              }
              finally
              {
                document.EndUndoRecord(undo);
              }
            }
          }
        }
    }

    /// <summary>
    /// Adds the content to the "{Purge}" cache of its document. It needs CurrentContent to have
    /// registered the document first, as SolveInstance does before any such call.
    /// </summary>
    static void DiscardContent(RhinoDoc document, Guid contentId)
    {
      if (ModelContentTracking.FromId(document,contentId) is {} value)
      {
        var enabler = ModelContentEnabler.Of(value);
        ModelContentTracking.AddContent(_Content[document].Caches,"{Purge}",enabler.ContentType,-1,value,0);
      }
    }

    /// <summary>
    /// Ids in Active are excluded from PurgeContent during cleanup.
    /// </summary>
    static void KeepContent(RhinoDoc document, Guid contentId)
    {
      _Content[document].Active.Add(contentId);
    }

    static void BakeContent(RhinoDoc document, Guid contentId)
    {
      // Baked content is kept first, then tracked again with a null argument.
      KeepContent(document, contentId);

      if (ModelContentTracking.FromId(document,contentId) is {} value)
        ModelContentEnabler.Of(value).TrackContent(value, null);
    }

    /// <summary>
    /// Flattens every branch of the ContentType slot that matches T and keeps only streams of type
    /// T. SelectMany&lt;LightObject&gt; reads the slot ToContentType returns for LightObject.
    /// </summary>
    private static IEnumerable<T> SelectMany<T>(SortedList<int, IList<(object Stream, int GeometryIndex)>>[] list)
    {
      var type = ModelContentTracking.ToContentType(typeof(T));
      return list[(int)type].Values.SelectMany(v => v.Select(x => x.Stream).OfType<T>());
    }
    /// <summary>
    /// Deletes in dependency order. Objects go first, so definitions, layers and materials lose
    /// their users. Materials freed by objects, definitions and layers are gathered as candidates,
    /// and material deletions are counted against render contents, which are removed after them.
    /// </summary>
    static void PurgeContent(RhinoDoc document, IEnumerable<SortedList<int, IList<(object Stream, int GeometryIndex)>>[]> data, HashSet<Guid> active)
    {
      // Count of references removed from render contents while deleting materials.
      var renderContentReferences = new Dictionary<Guid,int>();

      // Deleted components, reference components and ids kept in this solution are never purged.
      bool isPurgeable(Rhino.DocObjects.ModelComponent value) =>
        !value.IsDeleted && !value.IsReference && !active.Contains(value.Id);

      // The object must still resolve by runtime serial number, be deletable, and not be block
      // definition geometry.
      bool isPurgeableObject(RhinoObject value) =>
        RhinoObject.FromRuntimeSerialNumber(value.RuntimeSerialNumber) is not null &&
        value.IsDeletable && !value.IsInstanceDefinitionGeometry && isPurgeable(value);

      int countRenderContentReferences(RenderContent renderContent)
      {
        // Content with no document owner gets int.MaxValue and child content gets 1, so neither is
        // ever purged here.
        if (renderContent.DocumentOwner is null) return int.MaxValue;
        if (renderContent.Parent is not null) return 1;

        if (!renderContentReferences.TryGetValue(renderContent.Id, out var removed))
          removed = 0;

        // Subtracts references removed by deleted materials. A render material used by 2
        // materials, both deleted, gets 2 - 2 = 0 and becomes purgeable.
        return renderContent.UseCount() - removed;
      }

      bool isPurgeableRenderContent(RenderContent value) =>
        countRenderContentReferences(value) <= 0 && !value.IsReference() && !active.Contains(value.Id);

      Material materialFromObject(RhinoObject x) => document.Materials[x.Attributes.MaterialIndex];
      Material materialFromLayer(Layer x) => document.Materials[x.RenderMaterialIndex];
      bool isPurgeableMaterial(Material x) => isPurgeable(x) && !(x.UseCount > 0);

      // Materials of deleted objects, definitions and layers. They are deleted only if
      // isPurgeableMaterial still allows it.
      List<Material> allSoloMaterials = new List<Material>(); // Only the solo materials are safe to remove source material.

      // All objects can be deleted without rearangement conflicts.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RhinoObject>(data2).Where(isPurgeableObject))
        {
          // The material index is read before the delete, and a material is a candidate only when
          // the delete succeeded.
          var index = value.Attributes.MaterialIndex;
          if (document.Objects.Delete(value,true,true) && index >= 0)
            allSoloMaterials.Add(document.Materials[index]);
        }

      // All light objects can be deleted without rearangement conflicts.
      foreach (var data2 in data)
        foreach (var value in SelectMany<LightObject>(data2).Where(isPurgeableObject))
        {
          var index = value.Attributes.MaterialIndex;
          if (document.Objects.Delete(value,true,true) && index >= 0)
            allSoloMaterials.Add(document.Materials[index]);
        }

      // All instance definitions that are not in use are deleted.
      foreach (var data2 in data)
      {
        // Definitions are taken in order of UseCount. Materials of their objects become candidates
        // even for definitions that remain, and the later UseCount check protects those.
        var instanceSet = SelectMany<InstanceDefinition>(data2).Where(isPurgeable).OrderBy(x => x.UseCount());
        allSoloMaterials.AddRange(instanceSet
          .SelectMany(x => x.GetObjects())
          .Select(materialFromObject).Where(x => x?.Index >= 0));

        // Only definitions that nothing uses any more are deleted.
        foreach (var value in instanceSet)
          if (value.UseCount() <= 0)
            document.InstanceDefinitions.Delete(value.Index, false, true);
      }

      // Dimension styles.
      foreach (var data2 in data)
        foreach (var value in SelectMany<DimensionStyle>(data2).Where(isPurgeable))
          document.DimStyles.Delete(value.Index, true);

      // Layers should also be able to delete without arrangement conflicts.
      foreach (var data2 in data)
      {
        Layer[] layerSet = SelectMany<Layer>(data2).Where(isPurgeable).ToArray();
        // Repeats until a pass deletes nothing, each pass removing layers without children. A
        // cached parent P with child C loses C in pass 1 and P in pass 2, and pass 3 deletes 0 and
        // stops.
        while (document.Layers.Delete(layerSet.Where(x => !x.IsDeleted && x.GetChildren() is null).Select(x => x.Index),true) > 0) { }

        // Because the layer render material may be used as a source and removed in the same action, we treat them sepparetly so the mateials can be cleaned right afeter.
        allSoloMaterials.AddRange(
          layerSet.Where(x => x.IsDeleted)
          .Select   (materialFromLayer)
          .Where    (x => x?.Index >= 0));
      }

      // Linetypes can be removed only if they are no longer in use.
      foreach (var data2 in data)
      {
        // The linetypes of one cache table are deleted in a single call.
        var value = SelectMany<Linetype>(data2).Where(isPurgeable);
        document.Linetypes.Delete(value.Select(x => x.Index),true);
      }

      // Hetch patterns can be removed only if they are no longer in use.
      foreach (var data2 in data)
        foreach (var value in SelectMany<HatchPattern>(data2).OfType<HatchPattern>().Where(isPurgeable))
          document.HatchPatterns.Delete(value.Index, true);

      // Material can be removed only if they are no longer in use.
      foreach (var data2 in data)
        foreach (var index in SelectMany<Material>(data2).Concat(allSoloMaterials).Where(isPurgeableMaterial).Select(x => x.Index).Distinct())
        {
          // The render material id is read before DeleteAt. Each successful delete adds one to
          // that id's removed count for the render content checks below.
          var riid = document.Materials[index].RenderMaterialInstanceId;
          if (document.Materials.DeleteAt(index) && riid != Guid.Empty)
            renderContentReferences[riid] = (renderContentReferences.TryGetValue(riid, out var value) ? value : 0) + 1;
        }

      // Render materials.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RenderMaterial>(data2).Where(isPurgeableRenderContent))
          document.RenderMaterials.Remove(value);

      // Render environments.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RenderEnvironment>(data2).Where(isPurgeableRenderContent))
          document.RenderEnvironments.Remove(value);

      // Render textures.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RenderTexture>(data2).Where(isPurgeableRenderContent))
          document.RenderTextures.Remove(value);

      // Close viewports that are no longer displaying content.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RhinoView>(data2))
          if (!active.Contains(value.MainViewport.Id))
            value.Close();

      // Close viewports that are no longer displaying content.
      foreach (var data2 in data)
        foreach (var value in SelectMany<RhinoPageView>(data2))
          if (!active.Contains(value.MainViewport.Id))
            value.Close();
    }

    public override void CreateAttributes()
    {
      // These attributes provide the canvas button whose Pressed state SolveInstance reads.
      m_attributes = new CustomAttributes(this);
    }
    #endregion

    #region Custom Attributes
    /// <summary>
    /// Canvas button attributes. The button is shown only without an Action input, and its label
    /// and tooltip follow DefaultAction.
    /// </summary>
    private class CustomAttributes : ExpireButtonAttributes
    {

      private Component_ContentCache Owner => base.Owner as Component_ContentCache;

      public CustomAttributes(ZuiComponent owner) : base(owner) {}

      /// <summary>
      /// The label follows DefaultAction, with full names when the canvas setting asks for them. It
      /// is empty whenever the Action input exists.
      /// </summary>
      protected override string DisplayText
      {
        get
        {
          if (Owner.Params.IndexOfInputParam(_Action_) < 0)
          {
            switch (Owner.DefaultAction)
            {
              case ModelAction.Type.Purge:
                return CentralSettings.CanvasFullNames ? "Purge Content"
                                                       : "Purge";
              case ModelAction.Type.Pull:
                return CentralSettings.CanvasFullNames ? "Pull Content"
                                                       : "Pull";
              case ModelAction.Type.Push:
                return CentralSettings.CanvasFullNames ? "Push Content"
                                                       : "Push";
              case ModelAction.Type.Bake:
                return CentralSettings.CanvasFullNames ? "Bake Content"
                                                       : "Bake";
              default:
                return String.Empty;
            }
          }

          return String.Empty;
        }
      }

      protected override bool Visible
      {
        get
        {
          // Action parameter handles this already.
          if (Owner.Params.IndexOfInputParam(_Action_) >= 0) { return false; }

          // Show instructions when submit is on.
          var indexIn = Owner.Params.IndexOfInputParam(_Content_);
          // The button shows while the Content input has data.
          if (indexIn >= 0 && !Owner.Params.Input[indexIn].VolatileData.IsEmpty) return true;

          // Show action when able to pull.
          var indexOut = Owner.Params.IndexOfOutputParam(_Result_);
          // Otherwise it shows only if the Result output exists to pull into.
          return indexOut >= 0;
        }
      }

      public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
      {
        // Canvas coordinates are rounded to the nearest pixel before the hit test on the button.
        if (ButtonBounds.Contains(new System.Drawing.Point((int)Math.Round(canvasPoint.X), (int)Math.Round(canvasPoint.Y))))
        {
          var isWritting = Owner.IsWritting;
          var isReading = Owner.IsReading;

          e.Title = DisplayText;
          e.Icon = Owner.Icon_24x24;

          // The wording depends on DefaultAction and on whether the Content input has data, which
          // chooses "input content" or "cache content".
          switch (Owner.DefaultAction)
          {
            case ModelAction.Type.Purge:
              if (Owner.IsWritting) { e.Text = $"Click here to purge the input content from the Rhino model."; }
              else { e.Text = $"Click here to purge the cache content from the Rhino model."; }
              break;
            case ModelAction.Type.Pull:
              if (Owner.IsWritting) { e.Text = $"Click here to pull the input content from the Rhino model."; }
              else { e.Text = $"Click here to pull the cache content from the Rhino model."; }
              break;
            case ModelAction.Type.Push:
              if (Owner.IsWritting) { e.Text = $"Click here to push the input content into the Rhino model."; }
              else { e.Text = $"Click here to push the cache content into the Rhino model."; }
              break;
            case ModelAction.Type.Bake:
              if (Owner.IsWritting) { e.Text = $"Click here to bake the input content into the Rhino model."; }
              else { e.Text = $"Click here to bake the cache content into the Rhino model."; }
              break;
          }

          // Adds a hint that removing Result skips the pull-back work.
          if (Owner.Params.IndexOfOutputParam(_Result_) >= 0)
            e.Text += System.Environment.NewLine
                   +  System.Environment.NewLine + "For a better performance remove the 'Result' output param.";

          return;
        }

        base.SetupTooltip(canvasPoint, e);
      }
    }
    #endregion

    #region TrackedContent

    /// <summary>
    /// Per-document tracking state. Caches holds the tracked content collected for each cache name,
    /// and Active holds ids to protect from cleanup during the current cycle. Active is a HashSet
    /// reference, so adding to it through a copy of this struct still updates the shared set.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Count = {Caches.Count}")]
    private readonly struct TrackedContent
    {
      public readonly Dictionary<string, ModelContentTracking.ContentCache> Caches;
      public readonly HashSet<Guid> Active;

      public TrackedContent(Dictionary<string, ModelContentTracking.ContentCache> caches)
      {
        Caches = caches;
        Active = new HashSet<Guid>();
      }
    }
    #endregion

    #region ContentBranch

    /// <summary>
    /// A view of one branch of a cache table, with a read cursor for each ContentType.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{TrakingId.CacheName,nq} {TrakingId.Branch}")]
    private class ContentBranch
    {
      public readonly ModelContentEnabler.TrackInfo TrakingId;
      /// <summary>
      /// Slots 0 through ViewFinder, one per ContentType.
      /// </summary>
      public readonly IList<(object Stream, int GeometryIndex)>[] ContentStream = new IList<(object Stream, int GeometryIndex)>[(int)ContentType.ViewFinder+1];
      /// <summary>
      /// Counts entries consumed per type while SolveInstance matches sources to cached items.
      /// </summary>
      public readonly int[] ContentIndex = new int[(int)ContentType.ViewFinder + 1];

      public ContentBranch(SortedList<int, IList<(object Stream, int GeometryIndex)>>[] content, string authority, int branch)
      {
        TrakingId = ModelContentEnabler.TrackInfo.Empty.With(authority,branch,null,null,null);

        for (var i = default(ContentType); i <= ContentType.ViewFinder; i++)
        {
          // A null table, or a branch missing for a type, gives an empty list, so later index
          // checks fail cleanly.
          if (content is null || !content[(int) i].TryGetValue(branch, out ContentStream[(int) i]))
            ContentStream[(int) i] = Array.Empty<(object, int)>();
        }
      }

      /// <summary>
      /// Gets the number of branches in the cache content.
      /// </summary>
      /// <param name="content">Optional cache content.</param>
      public static int BranchCount(SortedList<int, IList<(object Stream, int GeometryIndex)>>[] content)
      {
        // A missing cache has no branches.
        if (content is null)
          return 0;

        var maxLength = 0;
        for (var i = default(ContentType); i <= ContentType.ViewFinder; i++)
        {
          var keys = content[(int) i].Keys;
          // SortedList keys are sorted, so the last key is the largest. Geometry keys {0,3} and
          // Layer keys {1} give 4.
          if (keys.Count > 0 && keys[keys.Count - 1] + 1 is var length && length > maxLength)
            maxLength = length;
        }
        return maxLength;
      }
    }
    #endregion

    #region Bake...

    /// <summary>
    /// Baking needs an unlocked component and at least one tracked item in the active document.
    /// </summary>
    public override bool IsBakeCapable => !Locked && CurrentContent(Instances.ActiveRhinoDoc).Any();
    public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
    {
      // Passing null attributes skips the confirmation dialog in BakeCache.
      BakeGeometry(doc, null, obj_ids);
    }

    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
      BakeCache(doc,att,obj_ids);
    }

    /// <summary>
    /// Replaces the base "Bake…" item with this component's handler, adds "Select geometry" after
    /// it, and adds the Branch names and Default Action items.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      var tasks = ((this as IGH_TaskCapableComponent).UseTasks ? Menu_AppendItem(menu,"Parallel computing",Menu_UseTaskClicked,Grasshopper.My.Resources.Res_MainMenu.Object_UseTasks_On_20x20 ,true,true)
                            : Menu_AppendItem(menu,"Parallel computing",Menu_UseTaskClicked,Grasshopper.My.Resources.Res_MainMenu.Object_UseTasks_Off_20x20,true,false));
      tasks.ToolTipText = "Assign all available processors to this component.";
      // Moves the parallel computing item in relation to the "Enabled" and "Preview" items.
      Menu_MoveItem(tasks, new string[] { "Enabled", "Preview" });

      base.AppendAdditionalComponentMenuItems(menu);
      
      bool notEnabled = !CurrentContent(Instances.ActiveRhinoDoc).Any();

      #region bake...
      var index = -1;
      var seek = 0;
      foreach (var item in menu.Items)
      {
        // The base item is replaced at the same position, and the new Select item is placed
        // directly below it.
        if (item is ToolStripMenuItem selection && selection.Text == "Bake…")
        {
          index = seek;
          menu.Items.RemoveAt(seek);
          var bake = new ToolStripMenuItem("Bake…",null,Menu_BakeClicked)
          {
            Image = selection.Image,
            Enabled = !notEnabled,
            Checked = false,
            ImageScaling = ToolStripItemImageScaling.SizeToFit
          };
          menu.Items.Insert(seek,bake);
          var select = new ToolStripMenuItem("Select geometry",null,Menu_SelectClicked)
          {
            Enabled = !notEnabled,
            Checked = false,
            ImageScaling = ToolStripItemImageScaling.SizeToFit,
          };
          menu.Items.Insert(seek + 1,select);
          break;
        }
        seek++;
      }

      // No base "Bake…" item was found, so both items are appended followed by a separator.
      if (index < 0)
      {
        Menu_AppendItem(menu, "Bake…", Menu_BakeClicked, !notEnabled, false);
        Menu_AppendItem(menu, "Select geometry", Menu_SelectClicked, !notEnabled, false);
        Menu_AppendSeparator(menu);
      }
      #endregion

      #region Branch Names
      var nameParamIndex = Params.IndexOfInputParam(nameof(Name));
      // Branch names can be toggled only while the Name input exists.
      var matchCountRule = nameParamIndex >= 0;
      Menu_AppendItem(menu,"Branch names",Menu_BranchNamesClicked,matchCountRule,BranchNames );
      #endregion

      #region Action
      bool enabled = true;

      // Each entry in the submenu sets DefaultAction, and the current action is shown checked.
      var actionMenu = Menu_AppendItem(menu, "Default Action");
      Menu_AppendItem(actionMenu.DropDown, ModelAction.Type.Purge.ToString(),(s,e) => Menu_DefaultActionClicked(ModelAction.Type.Purge),enabled,DefaultAction == ModelAction.Type.Purge);
      Menu_AppendItem(actionMenu.DropDown, ModelAction.Type.Pull.ToString(), (s, e) => Menu_DefaultActionClicked(ModelAction.Type.Pull),enabled,DefaultAction == ModelAction.Type.Pull);
      Menu_AppendItem(actionMenu.DropDown, ModelAction.Type.Push.ToString(), (s, e) => Menu_DefaultActionClicked(ModelAction.Type.Push),enabled,DefaultAction == ModelAction.Type.Push);
      Menu_AppendItem(actionMenu.DropDown, ModelAction.Type.Bake.ToString(), (s, e) => Menu_DefaultActionClicked(ModelAction.Type.Bake),enabled,DefaultAction == ModelAction.Type.Bake);
      #endregion
    }

    /// <summary>
    /// Toggles UseTasks and persists it under "UseTasks", which ValuesChanged reads back.
    /// </summary>
    private void Menu_UseTaskClicked(object sender,EventArgs e)
    {
      if ((this as IGH_TaskCapableComponent).UseTasks)
      {
        RecordUndoEvent("Disable Multithreading");
        (this as IGH_TaskCapableComponent).UseTasks = false;
        SetValue("UseTasks", false);
      }
      else
      {
        RecordUndoEvent("Enable Multithreading");
        (this as IGH_TaskCapableComponent).UseTasks = true;
        SetValue("UseTasks", true);
      }

      OnDisplayExpired(false);
    }

    void Menu_BranchNamesClicked(object sender, EventArgs e)
    {
      if (sender is ToolStripMenuItem)
      {
        RecordUndoEvent($"Set: Branch Names {!BranchNames}");
        // Persists the flag, then clears and re-solves, so items are pushed again with the new
        // naming.
        BranchNames = !BranchNames;
        SetValue(nameof(BranchNames),BranchNames);

        ClearData();
        ExpireDownStreamObjects();
        ExpireSolution(true);
      }
    }

    /// <summary>
    /// Menu baking passes non-null attributes, so the confirmation dialog is shown.
    /// </summary>
    void Menu_BakeClicked(object sender, EventArgs e)
    {
      if (sender is ToolStripMenuItem)
      {
        if (Instances.ActiveRhinoDoc is {} activeDoc)
          BakeCache(activeDoc,new ObjectAttributes(),new List<Guid>());
      }
    }

    void BakeCache(RhinoDoc activeDoc, ObjectAttributes att, List<Guid> obj_ids)
    {
      var BakeObjects = new List<RhinoObject>();
      var Count       = 0;
      var undo        = 0U;

      // The dialog appears only for non-null attributes. Any result other than Continue, including
      // closing the dialog, aborts the bake.
      if (att is not null)
      {
        const int Continue = 11;

        var name = "content";
        var nameSet = CurrentNameSet();
        // A single custom cache name is quoted in the message. Otherwise the message says
        // "content".
        if (nameSet.Count == 1 && nameSet.First() != _AuthorityId)
          name = $"'{nameSet.First()}'";

        int? result;
        var message = new Eto.Forms.ThemedControls.ThemedMessageBox
        {
          Image     = EtoExtensions.ToEto(Instances.BakeIcon24),
          Title     = "Bake " + NickName,
          TextAlignment = Eto.Forms.TextAlignment.Left,
          Text      = $"Cache {name} will be baked on the model and flushed.{System.Environment.NewLine}"
                    + $"{System.Environment.NewLine}"
                    + $"This component will no longer drive current cache content,{System.Environment.NewLine}"
                    + $"next time it runs will create a new set of content on the model.{System.Environment.NewLine}",
        };
        message.AddButton("Cancel",   (int)DialogResult.Cancel, false, true);
        message.AddButton("Continue", Continue, true, false);
        message.LoadComplete += (sender, args) =>
        {
          Eto.Drawing.PointF pos = Eto.Forms.Mouse.Position;
          var screen = Eto.Drawing.Rectangle.Round(Eto.Forms.Screen.FromPoint(pos).WorkingArea);
          var size = 220f;
          var height = 100f;
          // Clamps the mouse position so the 220 by 100 offset stays on screen. A mouse at x = 100
          // on a screen starting at 0 gives posX = 220 and a dialog left edge of 0.
          var posX = Math.Max(Math.Min(pos.X, screen.Right - size), screen.Left + size);
          var posY = Math.Max(Math.Min(pos.Y, screen.Bottom - height), screen.Top + height);
          message.Location = Eto.Drawing.Point.Round(new Eto.Drawing.PointF(posX - size, posY - height));
        };
        message.ShowModal(Instances.EtoDocumentEditor);
        if ((result = message.Result as int?) != Continue)
          return;
      }

      try
      {
        // Every bake change is recorded in one undo record, which the finally closes.
        undo = activeDoc.BeginUndoRecord("Bake " + NickName);

        foreach (var value in CurrentContent(activeDoc))
          if (value is not RhinoObject item)
          {
            // Non-object content only loses its tracking, and it still counts towards the toast.
            if (value is not null)
            {
              ModelContentTracking.RemoveTracking(value);
              Count++;
            }
          }
          else
          {
            item.Attributes = item.Attributes;
            // Block definition geometry keeps its user strings and is not reported in obj_ids, but
            // it still loses its tracking.
            if (!item.IsInstanceDefinitionGeometry)
            {
              ObjectAttributes itemAttributes = item.Attributes;
              foreach (var userKey in itemAttributes.GetUserStrings().AllKeys)
              {
                // Removes user strings whose keys match "Cache(*)", ignoring case.
                if (GH_PatternMatching.MatchWildcards(userKey, "Cache(*)", false, System.Globalization.CultureInfo.InvariantCulture))
                  itemAttributes.DeleteUserString(userKey);
              }

              obj_ids.Add(item.Id);
            }

            ModelContentTracking.RemoveTracking(item);
            BakeObjects.Add(item);
            // Commits the attribute and tracking changes to the object.
            item.CommitChanges();
            Count++;
          }
      }
      finally
      {
        activeDoc.EndUndoRecord(undo);
      }

      // feedback
      if (Count <= 1) activeDoc.Views.ActiveView.ShowToast($"{Count} item is no longer in the cache", 24);
      else            activeDoc.Views.ActiveView.ShowToast($"{Count} items are no longer in the cache", 24);

      // reset
      var index = Params.IndexOfOutputParam(_Result_);
      // Clears and expires the Result output and drops both boxes, so the preview no longer shows
      // the baked content as cached.
      if (index >= 0)
      {
        var param = Params.Output[index];
        param.ClearData();
        param.ExpireSolution(false);
        param.OnDisplayExpired(false);
        _ClippingBox = null;
        _CacheBox = null;
      }
    }

    void Menu_SelectClicked(object sender, EventArgs e)
    {
      if (sender is ToolStripMenuItem)
      {
        if (Instances.ActiveRhinoDoc is {} doc)
        {
          var count = 0;
          var all = 0;

          // Redraw is off while selecting, and the finally restores the previous state.
          var draw = doc.Views.RedrawEnabled;
          try
          {
            doc.Views.RedrawEnabled = false;
            foreach (var value in CurrentContent(doc))
            {
              if (value is RhinoObject item)
              {
                all++;
                // Counts only objects whose Select call returned non-zero.
                if (item.Select(true, true, true, true, true, true) != 0)
                  count++;
              }
            }
          }
          finally
          {
            doc.Views.RedrawEnabled = draw;
          }

          // Reports partial success as count/all. Three of five selected shows "3/5 objects added
          // to selection".
          if (count <= 1) doc.Views.ActiveView.ShowToast(count == all ? $"{count} object added to selection" : $"{count}/{all} object added to selection", 24);
          else            doc.Views.ActiveView.ShowToast(count == all ? $"{count} objects added to selection" : $"{count}/{all} objects added to selection", 24);

          if (count > 0)
            Rhino.RhinoApp.SetFocusToMainWindow();
        }
      }
    }

    /// <summary>
    /// Records undo, persists the action as an int under the "Action" key, and re-solves so the new
    /// default applies.
    /// </summary>
    private void Menu_DefaultActionClicked(ModelAction.Type action)
    {
      RecordUndoEvent($"Set: {_Action_} {action}");
      DefaultAction = action;
      SetValue(_Action_, (int)DefaultAction);
      ClearData();
      ExpireDownStreamObjects();
      ExpireSolution(true);
    }

    #endregion
  }
}
