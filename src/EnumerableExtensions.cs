/*
 * LINQ-style helpers for Grasshopper and Rhino code. They include a pass-through sequence that
 * stops when Escape is held and asks the document to abort its solution, and two zips that pad a
 * shorter sequence with its last element. There is also an OfType for Rhino manifest tables, and a
 * predicate that applies ObjectEnumeratorSettings to one RhinoObject. Every method but PassFilter
 * is an iterator, so its null checks and work run only when enumeration starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IOComponents
{
  static class EnumerableExtensions
  {
    #region methods
    /// <summary>
    /// Polls Escape only on every frequency-th item: with the default 2 it checks before items 2,
    /// 4, 6. On Escape it requests an abort on the object's document, if any, and stops without
    /// yielding the current item. A frequency of 0 throws DivideByZeroException on the first item.
    /// </summary>
    internal static IEnumerable<TSource> TakeWhileIsNotEscapeKeyDown<TSource>(this IEnumerable<TSource> source, Grasshopper.Kernel.IGH_DocumentObject documentObject, int frequency = 2)
    {
      if (source is null)
        throw new ArgumentNullException(nameof(source));

      if (documentObject is null)
        throw new ArgumentNullException(nameof(documentObject));

      var count = 0;
      foreach (var current in source)
      {
        if ((++count % frequency) == 0)
        {
          // Ping escape keydown
          if (Grasshopper.Kernel.GH_Document.IsEscapeKeyDown())
          {
            var document = documentObject.OnPingDocument();
            document?.RequestAbortSolution();
            break;
          }
        }
        yield return current;
      }
    }
    /// <summary>
    /// The output is as long as first; after second ends, its last element is reused. Example:
    /// a,b,c with 1 gives (a,1),(b,1),(c,1); an empty second pairs every item with
    /// default(TSecond).
    /// </summary>
    public static IEnumerable<TResult> ZipOrLast<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
    {
      if (first is null)
        throw new ArgumentNullException(nameof(first));

      if (second is null)
        throw new ArgumentNullException(nameof(second));

      if (resultSelector is null)
        throw new ArgumentNullException(nameof(resultSelector));

      using (var e1 = first.GetEnumerator())
      using (var e2 = second.GetEnumerator())
      {
        var last2 = default(TSecond);
        while (e1.MoveNext())
        {
          yield return resultSelector(e1.Current, (e2.MoveNext()) ? last2 = e2.Current : last2);
        }
      }
    }
    /// <summary>
    /// Runs until both sequences end, padding the shorter one with its last element, or with
    /// default if it was empty. Example: a,b,c with 1,2 gives (a,1),(b,2),(c,2).
    /// </summary>
    public static IEnumerable<TResult> ZipLongest<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
    {
      if (first is null)
        throw new ArgumentNullException(nameof(first));

      if (second is null)
        throw new ArgumentNullException(nameof(second));

      if (resultSelector is null)
        throw new ArgumentNullException(nameof(resultSelector));

      using (var e1 = first.GetEnumerator())
      using (var e2 = second.GetEnumerator())
      {
        bool next1 = true, next2 = true;
        TFirst last1 = default;
        TSecond last2 = default;
        // The non-short-circuit | advances both enumerators each round, and a flag stays false
        // once its side ends, so an exhausted enumerator is not moved again.
        while ((next1 = next1 && e1.MoveNext()) | (next2 = next2 && e2.MoveNext()))
        {
          yield return resultSelector((next1) ? last1 = e1.Current : last1, (next2) ? last2 = e2.Current : last2);
        }
      }
    }
    #endregion
    #region types
    /// <summary>
    /// Rhino manifests are wrapped in a ManifestTable class. This class should effectively implement a Linq interface, but
    /// due to the casting definition the normal context fails. Unless we want to explicitly cast each use of the manifest
    /// enumeration (which we do not).
    /// </summary>
    public static IEnumerable<TResult> OfType<TResult>(this Rhino.FileIO.ManifestTable source) where TResult : Rhino.DocObjects.ModelComponent
    {
      foreach (var item in source.ComponentEnumerable())
      {
        if (item is TResult result)
          yield return result;
      }
    }
    #endregion
    #region implementation
    /// <summary>
    /// Returns false at the first setting the object fails, and true only if it passes every check.
    /// </summary>
    public static bool PassFilter(this Rhino.DocObjects.ObjectEnumeratorSettings settings, Rhino.DocObjects.RhinoObject obj)
    {
      if (!settings.DeletedObjects && obj.IsDeleted)
        return false;

      // With ActiveObjects off, every non-reference object is rejected.
      if (!settings.ActiveObjects && !obj.IsReference)
        return false;

      if (!settings.ReferenceObjects && obj.IsReference)
        return false;

      if (!settings.IdefObjects && obj.IsInstanceDefinitionGeometry)
        return false;

      if (settings.ClassTypeFilter is Type type && !type.IsAssignableFrom(obj.GetType()))
        return false;

      if ((settings.ObjectTypeFilter & Grasshopper.Rhinoceros.Model.ModelObject.GetObjectType(obj)) == 0)
        return false;

      var type2 = obj.ObjectType;
      if (!settings.IncludeLights && type2 == Rhino.DocObjects.ObjectType.Light)
        return false;

      if (!settings.IncludeGrips && type2 == Rhino.DocObjects.ObjectType.Grip)
        return false;

      if (!settings.IncludePhantoms && type2 == Rhino.DocObjects.ObjectType.Phantom)
        return false;

      if (!settings.HiddenObjects && obj.IsHidden)
        return false;

      if (!settings.LockedObjects && obj.IsLocked)
        return false;

      if (!settings.NormalObjects && obj.IsNormal)
        return false;

      var attributes = obj.Attributes;

      // With no viewport filter, objects bound to a specific viewport (a non-empty ViewportId) are
      // rejected.
      if (settings.ViewportFilter is null)
      {
        if (attributes.ViewportId != Guid.Empty)
          return false;
      }
      else if (attributes.ViewportId != settings.ViewportFilter.Id)
        return false;

      var layerIndex = attributes.LayerIndex;
      // A negative LayerIndexFilter disables the layer check.
      if (settings.LayerIndexFilter >= 0 && layerIndex != settings.LayerIndexFilter)
        return false;

      if (settings.VisibleFilter && !obj.Visible)
        return false;

      // The layer is read only when hidden or locked objects are excluded; then a hidden or locked
      // layer also excludes the object.
      if (!settings.HiddenObjects || !settings.LockedObjects)
      {
        var layer = obj.Document.Layers[layerIndex];
        if (!settings.HiddenObjects && !layer.IsVisible)
          return false;

        if (!settings.LockedObjects && layer.IsLocked)
          return false;
      }

      // IsSelected returns 0 for an unselected object, 1 or 2 for a selected one and 3 for a sub-object selection.
      if (settings.SelectedObjectsFilter && obj.IsSelected(false) == 0)
        return false;

      if (settings.SubObjectSelected && obj.IsSelected(false) != 3)
        return false;

      var name = settings.NameFilter;
      // "*" accepts any name without calling LikeOperator.
      if (name != "*" && !Grasshopper.Utility.LikeOperator(attributes.Name, name))
        return false;

      return true;
    }
    #endregion
  }
}
