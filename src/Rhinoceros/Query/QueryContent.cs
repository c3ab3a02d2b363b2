/*
 * An abstract base for components that query Rhino model content and can re-run themselves when
 * that content changes. The "Synchronise" option is kept in `ExpireOnModelEvent`, which is masked
 * by `IsSyncroniseCapable` and persisted as "AutoUpdateState". Model event handlers, supplied by
 * subclasses through `AddModelHandlers` and `RemoveModelHandlers`, are attached or detached as the
 * component is added, removed, locked or unlocked and as the document opens or closes. Subclass
 * events are expected to call `DocumentModified`, which funnels into `ExpireNextSolution` so that
 * bursts of events cause one scheduled expiration. Further helpers register referenced content ids
 * with the document, match content paths against filter patterns, and show a "Query" button when
 * synchronising is off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;

using Rhino;
using Rhino.DocObjects;
using Rhino.Render;

namespace IOComponents.Rhinoceros.Query
{
  public abstract class QueryContent : ZuiComponent
  {
    #region Members

    /// <summary>
    /// True from the moment a solution is scheduled until its callback runs. Events arriving in
    /// that window add no further schedules.
    /// </summary>
    private bool _ExpireScheduled;

    private bool _ExpireOnModelEvent = true;

    #endregion Members

    protected internal QueryContent(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    { }

    #region Synchronise / Automatic Updates

    /// <summary>
    /// Subclasses returning false make the getter always false and the setter a no-op.
    /// </summary>
    internal virtual bool IsSyncroniseCapable => true;

    public bool ExpireOnModelEvent
    {
      get => _ExpireOnModelEvent && IsSyncroniseCapable;
      set
      {
        if (!IsSyncroniseCapable)
        {
          return;
        }

        if (_ExpireOnModelEvent == value)
        {
          return;
        }

        _ExpireOnModelEvent = value;

        // Handlers follow the flag immediately, so turning synchronising off stops further model
        // events at once.
        if (value)
        {
          EnableModelHandlers();
        }
        else
        {
          DisableModelHandlers();
        }
      }
    }

    /// <summary>
    /// A locked component detaches its handlers, and unlocking reattaches them through
    /// `EnableModelHandlers`, which still respects the synchronise flag.
    /// </summary>
    public override bool Locked
    {
      get
      {
        return base.Locked;
      }
      set
      {
        // Prevent recursion.
        if (base.Locked == value)
        {
          return;
        }

        base.Locked = value;

        if (value)
        {
          DisableModelHandlers();
        }
        else
        {
          EnableModelHandlers();
        }
      }
    }

    public override void AddedToDocument(GH_Document document)
    {
      base.AddedToDocument(document);
      // Enabling runs after the base call so the component is in the document before any event can
      // arrive.
      EnableModelHandlers();
    }

    public override void RemovedFromDocument(GH_Document document)
    {
      // Handlers are detached before the base removal, so no event reaches a component that has
      // left its document.
      DisableModelHandlers();
      base.RemovedFromDocument(document);
    }

    public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
    {
      switch (context)
      {
        case GH_DocumentContext.Close:
        case GH_DocumentContext.Unloaded:
        case GH_DocumentContext.Lock:
        {
          DisableModelHandlers();
          break;
        }
        case GH_DocumentContext.Open:
        case GH_DocumentContext.Loaded:
        case GH_DocumentContext.Unlock:
        {
          EnableModelHandlers();
          break;
        }
      }
    }

    protected void EnableModelHandlers()
    {
      // Both handler-enabling paths pass through this check, so a locked or non-synchronising
      // component never subscribes.
      if (Locked || !ExpireOnModelEvent)
      {
        return;
      }

      AddModelHandlers();
    }

    protected void DisableModelHandlers()
    {
      RemoveModelHandlers();
    }

    protected virtual void AddModelHandlers()
    {
      // Removing first makes enabling idempotent, provided the subclass's `RemoveModelHandlers`
      // unsubscribes what its `AddModelHandlers` adds and the override calls this base before
      // subscribing.
      RemoveModelHandlers();
    }

    protected virtual void RemoveModelHandlers()
    {
    }

    protected RhinoDoc? CurrentDocument
    {
      get { return OnPingDocument()?.RhinoDocument; }
    }

    protected RhinoDoc ActiveDocument
    {
      get { return Instances.ActiveRhinoDoc; }
    }

    /// <summary>
    /// Compares with `Equals`, so a null argument matches when the component has no Rhino document
    /// either.
    /// </summary>
    protected bool IsRelevantDocument(RhinoDoc? document)
    {
      return Equals(document, CurrentDocument);
    }

    public void ExpireNextSolution(bool undoRecoding)
    {
      // Scheduling prevents the undo queue from accumulating excessive record due to numerous events being generated.
      if (!_ExpireScheduled)
      {
        var document = TopLevelObject.OnPingDocument();
        if (document is not null && document.Enabled)
        {
          // When recording an undo, keep the delay negligable.
          _ExpireScheduled = true;
          // Delay in milliseconds: 0 when the top-level solution is recording undo, 100 otherwise,
          // and 1000 when a solution is already running (depth above 0).
          document.ScheduleSolution(document.SolutionDepth == 0 ? (undoRecoding ? 0 : 100) : 1000, (d) =>
          {
            _ExpireScheduled = false;
            ExpireTopSolution(false);
          });
        }
        else
        {
          // Without an enabled document nothing can be scheduled, so the expiration happens at
          // once and the flag stays false.
          ExpireTopSolution(false);
        }
      }
    }

    protected void DocumentModified(RhinoDoc document)
    {
      if (RhinoApp.IsOnMainThread)
      {
        // No event expires the component while its phase is Blank or Collecting; the next solve
        // picks up the change anyway.
        if (Phase == GH_SolutionPhase.Blank)
        {
          return;
        }

        else if (Phase == GH_SolutionPhase.Collecting)
        {
          return;
        }

        // Changes made by Rhino undo or redo skip the warning but still expire the component.
        if (!document.UndoActive && !document.RedoActive)
        {
          var top = TopLevelObject;
          var doc = top.OnPingDocument();

          // During a solution, report when one node expires a node that has already computed.
          if (doc is not null && doc.SolutionState == GH_ProcessStep.Process)
          {
            var trigger = GH_Component.SolvingComponent.Current;
            if (trigger is not null)
            {
              var message = $"'{top.NickName}' data was expired by '{trigger.NickName}' during the solution.";
              top.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
              // When the trigger is newly added to the component's expiration triggers, the
              // display is refreshed so the warning shows.
              if ((top as GH_ActiveObject)?.AddRuntimeExpirationTrigger(trigger) is true)
              {
                top.OnDisplayExpired(false);
              }
            }
            else
            {
              var message = $"'{top.NickName}' data was expired during the solution.";
              top.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
            }
          }
        }

        // Passing the undo-recording state chooses the 0 ms delay over the 100 ms one when an undo
        // record is in progress.
        ExpireNextSolution(document.UndoRecordingIsActive);
      }
      else
      {
        // These events occur in other threads, thus, we cannot mess with
        // the document directly but can only poll for a solution asynchronously.
        ExpireNextSolution(false);
      }
    }

    /// <summary>
    /// Registers each referenced content id once (the HashSet removes duplicates), but only for ids
    /// whose container is the current document's runtime serial number.
    /// </summary>
    public override void RegisterRemoteIDs(GH_GuidTable table)
    {
      base.RegisterRemoteIDs(table);

      if (ExpireOnModelEvent)
      {
        if (CurrentDocument is RhinoDoc document)
        {
          var references = new HashSet<ModelContentId>();

          foreach (var output in Params.Output)
          {
            foreach (var content in output.VolatileData.AllData(true).OfType<ModelContent>())
            {
              content.GetReferences(references);
            }
          }

          foreach (var reference in references)
          {
            if (reference.ContainerId == document.RuntimeSerialNumber)
            {
              table.Add(reference.ContentId, this);
            }
          }
        }
      }
    }

    protected override void AfterSolveInstance()
    {
      base.AfterSolveInstance();
      if (ExpireOnModelEvent)
      {
        // This runs only while synchronising; with synchronising off, the reference table is left
        // as is.
        OnPingDocument()?.ClearReferenceTable();
      }
    }

    #endregion Synchronise

    #region IO

    /// <summary>
    /// A deleted layer has no `FullPath`, so its path is rebuilt from its parent recursively. For
    /// example, live parent "A" with deleted child "B" gives "A", `ModelContentName.Separator`,
    /// "B". Unhandled types give an empty string.
    /// </summary>
    public static string ContentPath(object content)
    {
      switch (content)
      {
        case Layer layer:
        {
          if (layer.IsDeleted)
          {
            if (layer.ParentLayerId != Guid.Empty)
            {
              return $"{ContentPath(layer.Document().Layers.FindId(layer.ParentLayerId))}{ModelContentName.Separator}{layer.DeletedName}";
            }

            return layer.DeletedName;
          }

          return layer.FullPath;
        }
        case ModelComponent component:
        {
          return (component.IsDeleted ? component.DeletedName : component.Name) ?? string.Empty;
        }
        case RenderContent renderContent:
        {
          return renderContent.Name ?? string.Empty;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Every overload rejects null content before matching the pattern with the invariant culture.
    /// </summary>
    protected static bool PassFilter(ModelContent? content, string pattern, Param_MatchText param)
    {
      if (content is null)
      {
        return false;
      }

      return param.MatchText((string) content.Path, pattern, true, CultureInfo.InvariantCulture);
    }

    protected bool PassFilter(ModelComponent? content, string pattern, Param_MatchText param)
    {
      if (content is null)
      {
        return false;
      }

      // Components flagged `IsReference` never pass, whatever the pattern.
      if (content.IsReference)
      {
        return false;
      }

      return param.MatchText(ContentPath(content), pattern, true, CultureInfo.InvariantCulture);
    }

    protected static bool PassFilter(ObjectAttributes? content, string pattern, Param_MatchText param)
    {
      if (content is null)
      {
        return false;
      }

      return param.MatchText(content.Name, pattern, true, CultureInfo.InvariantCulture);
    }

    protected static bool PassFilter(Rhino.Display.RhinoViewport? content, string pattern, Param_MatchText param)
    {
      if (content is null)
      {
        return false;
      }

      return param.MatchText(content.Name, pattern, true, CultureInfo.InvariantCulture);
    }

    protected static bool PassFilter(Rhino.Display.RhinoView? content, string pattern, Param_MatchText param)
    {
      if (content is null)
      {
        return false;
      }

      // A view is matched by the name of its main viewport.
      return param.MatchText(content.MainViewport.Name, pattern, true, CultureInfo.InvariantCulture);
    }

    #endregion IO

    #region Display

    public override void CreateAttributes()
    {
      Attributes = new QueryAttributes(this);
    }

    public override bool IsBakeCapable
    {
      get { return false; }
    }

    protected class QueryAttributes : ExpireButtonAttributes
    {
      public QueryAttributes(QueryContent owner)
        : base(owner)
      { }

      private new QueryContent Owner => (QueryContent) base.Owner;

      protected override string DisplayText => "Query";

      /// <summary>
      /// The manual Query button appears only when the component does not update itself.
      /// </summary>
      protected override bool Visible => !Owner.ExpireOnModelEvent;
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
      Menu_AppendSeparator(menu);
      // Disabled when synchronising is not supported; checked when it is active.
      var synchronise = Menu_AppendItem(menu, "Synchronise", Menu_Syncronise, IsSyncroniseCapable, ExpireOnModelEvent);
      synchronise.Image = Grasshopper.My.Resources.Res_ContextMenu.Modifier_Synchronize_16x16;
      synchronise.ToolTipText = "When checked, this component triggers an update when relevant model content changes.";

      base.AppendAdditionalMenuItems(menu);
    }

    private void Menu_Syncronise(object sender, EventArgs e)
    {
      // The toggle applies only when the component is in a document, recorded as an undo step, and
      // then re-solved.
      if (OnPingDocument() is not null)
      {
        RecordUndoEvent("Synchronize " + Name);
        ExpireOnModelEvent = !ExpireOnModelEvent;
        ExpireSolution(true);
      }
    }

    #endregion Display

    #region De/Serialization

    public override bool Write(GH_IWriter writer)
    {
      if (!base.Write(writer))
      {
        return false;
      }

      // Stores the raw field rather than the capability-masked property, so the user's choice
      // survives even where synchronising is unsupported.
      writer.SetBoolean("AutoUpdateState", _ExpireOnModelEvent);

      return true;
    }

    public override bool Read(GH_IReader reader)
    {
      if (!base.Read(reader))
      {
        return false;
      }

      // Files without the key load with synchronising on, matching the field's initial value.
      if (!reader.TryGetBoolean("AutoUpdateState", ref _ExpireOnModelEvent))
      {
        _ExpireOnModelEvent = true;
      }

      return true;
    }

    #endregion De/Serialization
  }
}
