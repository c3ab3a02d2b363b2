/*
 * Base for query components that list render content of type T and expire when matching content
 * changes in a relevant document. GetContent walks a content tree through NextSibling and
 * FirstChild links, its nested argument choosing whether the start node, its relatives, or both
 * are yielded. AddModelHandlers and RemoveModelHandlers subscribe and unsubscribe four
 * RenderContent events, all funnelled into RenderContentTableEvent, which tests changed content
 * with PassFilter against the patterns in the first input to decide whether DocumentModified is
 * called.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.Render;
using System.Collections.Generic;
using System.Globalization;

namespace IOComponents.Rhinoceros.Render
{
  using Params = Grasshopper.Rhinoceros.Params;

  public abstract class QueryRenderContent<T> : Query.QueryContent
    where T : RenderContent
  {
    protected QueryRenderContent(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    { }

    /// <summary>
    /// nested false yields only content; null yields content, then its following siblings and their
    /// descendants, then its children; true yields the same as null without content itself.
    /// Example: A with sibling B and child C gives A, B, C for null and B, C for true.
    /// </summary>
    protected static IEnumerable<RenderContent> GetContent(RenderContent content, bool? nested = false)
    {
      if (nested != true)
        yield return content;

      if (nested ?? true)
      {
        // Only the next sibling is visited: recursion passes null, so it contributes the siblings after it and its children.
        var nextSibling = content.NextSibling; // Get sibling recursively
        if (!(nextSibling is null))
        {
          foreach (var result in GetContent(nextSibling, null))
            yield return result;
        }
        var child = content.FirstChild;
        if (child is null)
          yield break;

        foreach (var result in GetContent(child, null))
          yield return result;
      }
    }

    protected override void AddModelHandlers()
    {
      // RemoveModelHandlers drops these four subscriptions before calling the base, so each event
      // added here needs a matching removal there.
      base.AddModelHandlers();

      RenderContent.ContentAdded += RenderContentAdded;
      RenderContent.ContentDeleting += RenderContentDeleting;
      RenderContent.ContentReplaced += RenderContentReplaced;
      RenderContent.ContentChanged += RenderContentChanged;
    }

    protected override void RemoveModelHandlers()
    {
      RenderContent.ContentChanged -= RenderContentChanged;
      RenderContent.ContentReplaced -= RenderContentReplaced;
      RenderContent.ContentDeleting -= RenderContentDeleting;
      RenderContent.ContentAdded -= RenderContentAdded;

      base.RemoveModelHandlers();
    }

    /// <summary>
    /// Added and Replaced pass the content as new state, Deleting as old state, and Changed passes
    /// both.
    /// </summary>
    private void RenderContentAdded(object sender, RenderContentEventArgs e) => RenderContentTableEvent(e.Document, e.Content, null);
    private void RenderContentDeleting(object sender, RenderContentEventArgs e) => RenderContentTableEvent(e.Document, null, e.Content);
    private void RenderContentReplaced(object sender, RenderContentEventArgs e) => RenderContentTableEvent(e.Document, e.Content, null);
    private void RenderContentChanged(object sender, RenderContentChangedEventArgs e) => RenderContentTableEvent(e.Document, e.Content, e.OldContent);

    private void RenderContentTableEvent(RhinoDoc document, RenderContent newState, RenderContent oldState)
    {
      // No solution has run yet, so there is no result to expire.
      if (Phase == GH_SolutionPhase.Blank)
        return;

      if (!IsRelevantDocument(document) || newState?.IsReference() == true || oldState?.IsReference() == true)
        return;

      // Changes to nested content are judged by their top-level parent, so editing a child of a
      // matching item expires the query.
      oldState = oldState?.TopLevelParent;
      newState = newState?.TopLevelParent;
      // New content of another type is ignored; old content of another type becomes null through
      // the as cast below and fails PassFilter.
      if (!(newState is null) && !(newState is T))
        return;

      var param = Params.Input[0] as Params.Param_MatchText;
      var data = param.VolatileData;
      // With no name patterns every relevant change expires the query; otherwise one match by
      // either the new or the old name is enough, so renaming content into or out of the filter
      // both count.
      if (!(data.IsEmpty))
      {
        foreach (GH_String pattern in data.AllData(true))
        {
          if (PassFilter(newState, pattern.Value, param) || PassFilter(oldState as T, pattern.Value, param))
          {
            DocumentModified(document);
            return;
          }
        }
      }
      else DocumentModified(document);
    }

    protected static bool PassFilter(RenderContent content, string pattern, Params.Param_MatchText param)
    {
      // Null and referenced content never match, whatever the pattern.
      if (content is null)
        return false;

      if (content.IsReference())
        return false;

      return param.MatchText(content.Name, pattern, true, CultureInfo.InvariantCulture);
    }
  }
}
