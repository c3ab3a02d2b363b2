/*
 * Reads and groups the tracking records that tag Rhino document content with a cache name, a
 * branch and a secondary value. CollectTrackedContent scans model components, render contents and
 * views, skips reference content, and files each tracked item under its cache name in a
 * ContentCache, which keeps one list per content type ordered by branch. TryGetAuthority builds
 * the chain of instance and document ids from a Grasshopper object up through its owning
 * documents. FromId resolves one id against the manifest, render contents and views, in that
 * order.
 */
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Linq;
using static Grasshopper.Rhinoceros.ModelContentEnabler;

namespace IOComponents.Rhinoceros.Cache
{
    /// <summary>
    /// Track model content by cache name and branch
    /// </summary>
    internal static class ModelContentTracking
    {
        /// <summary>
        /// Appends an (instance id, document id) pair per level while climbing owners. Example:
        /// object O in document D1, whose owner P sits in document D2 with no owner, yields [O, D1,
        /// P, D2] and returns true. It returns false with an empty list when activeObject is null,
        /// and false, keeping the pairs so far, when an owner is not an IGH_InstanceDescription.
        /// </summary>
        public static bool TryGetAuthority(GH_Document document, IGH_InstanceDescription activeObject, out IList<Guid> authority)
        {
            authority = new List<Guid>(2);
            while (activeObject is not null)
            {
                authority.Add(activeObject.InstanceGuid);
                authority.Add(document?.DocumentID ?? Guid.Empty);

                if (document.Owner is IGH_DocumentOwner owner)
                {
                    document = owner.OwnerDocument();
                    activeObject = owner as IGH_InstanceDescription;
                }
                else
                {
                    // Last item must be document
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first match wins, so a manifest component shadows a render content or view with the
        /// same id; null when no lookup finds it.
        /// </summary>
        public static object? FromId(Rhino.RhinoDoc document, Guid guid)
        {
            object? petition = document.Manifest.FindId(guid);
            petition ??= RenderContent.FromId(document, guid);
            petition ??= document.Views.Find(guid);
            return petition;
        }

        /// <summary>
        /// Extension form, used by the collectors below on model components, render contents and
        /// views alike.
        /// </summary>
        public static bool TryGetTrackInfo(this object content, out TrackInfo record)
        {
            return Of(content).TryGetTrackInfo(content, out record);
        }

        /// <summary>
        /// Clears tracking by storing a null record through the same Of(content) route used for
        /// reading.
        /// </summary>
        public static void RemoveTracking(object content) => Of(content).TrackContent(content, null);

        /// <summary>
        /// Cache names match case-insensitively, so "Walls" and "WALLS" name the same cache;
        /// untracked content gives false.
        /// </summary>
        public static bool IsTrackedBy(object content, string cacheName)
        {
            if (TryGetTrackInfo(content, out var tracking))
                return string.Equals(tracking.CacheName, cacheName, StringComparison.OrdinalIgnoreCase);
            return false;
        }

        /// <summary>
        /// Looked up by exact type, not inheritance, so a subclass of a listed type maps to
        /// ContentType.None; the collectors pass their generic argument, which hits these keys
        /// directly.
        /// </summary>
        static readonly Dictionary<Type, ContentType> TypeMap = new Dictionary<Type, ContentType>()
        {
    {typeof(RhinoObject), ContentType.Object },
    {typeof(LightObject), ContentType.Light },
    {typeof(InstanceDefinition), ContentType.Block },
    {typeof(Layer), ContentType.Layer },
    {typeof(Linetype), ContentType.Linetype },
    {typeof(HatchPattern), ContentType.Hatching },
    {typeof(DimensionStyle), ContentType.DimStyle },
    {typeof(Material), ContentType.Material },
    {typeof(RenderMaterial), ContentType.RenderMaterial },
    {typeof(RenderTexture), ContentType.RenderTexture },
    {typeof(RenderEnvironment), ContentType.RenderEnvironment },
    {typeof(RhinoView), ContentType.View },
    {typeof(RhinoPageView), ContentType.PageView },
        };

        internal static ContentType ToContentType(Type type)
        {
            if (!TypeMap.TryGetValue(type, out var result)) return ContentType.None;
            return result;
        }

        /// <summary>
        /// Creates a cache on first use of an id, and only the "{Purge}" cache starts Activated.
        /// Adding through the copy returned by TryGetValue still updates the stored entry, because
        /// Table is a shared array reference.
        /// </summary>
        internal static void AddContent(Dictionary<string, ContentCache> sources, string id, ContentType type, int branch, object value, int secondary)
        {
            if (!sources.TryGetValue(id, out var cache))
            {
                sources.Add(id, cache = new ContentCache(id == "{Purge}"));
            }
            cache.Add(type, branch, value, secondary);
        }

        /// <summary>
        /// One sorted list per ContentType, keyed by branch, each branch holding (value, secondary)
        /// pairs in insertion order. As a struct, a copy shares Table but not Activated, so setting
        /// Activated on a copy taken from the dictionary leaves the stored entry unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
        public struct ContentCache
        {
            public bool Activated;
            public readonly SortedList<int, IList<(object value, int secondary)>>[] Table;

            public ContentCache(bool activated)
            {
                Activated = activated;
                // Sized by ContentType.Last, so every value below Last indexes a ready, empty
                // list.
                Table = new SortedList<int, IList<(object, int)>>[(int)ContentType.Last];
                for (ContentType i = 0; i < ContentType.Last; ++i)
                {
                    Table[(int)i] = new SortedList<int, IList<(object, int)>>();
                }
            }

            /// <summary>
            /// Counts branch entries, not records: three objects all in branch 0 of one type give
            /// 1.
            /// </summary>
            public int Count => Table.Sum(x => x.Count);

            /// <summary>
            /// Flattened by content type, then ascending branch, then insertion order.
            /// </summary>
            IEnumerable<(object value, int secondary)> Records => Table.SelectMany(t => t.Values.SelectMany(r => r));

            public IEnumerable<object> Primaries => Records.Where(r => r.secondary == 0).Select(r => r.value);

            /// <summary>
            /// Any non-zero secondary lands here, so negative secondaries, which collection keeps
            /// even with skipSecondaries, show up here rather than in Primaries.
            /// </summary>
            public IEnumerable<object> Secondaries => Records.Where(r => r.secondary != 0).Select(r => r.value);

            public void Add(ContentType contentType, int branch, object value, int secondary)
            {
                if (!Table[(int)contentType].TryGetValue(branch, out var list))
                {
                    Table[(int)contentType].Add(branch, list = new List<(object, int)>());
                }
                list.Add((value, secondary));
            }
        }

        /// <summary>
        /// Returns one cache per cache name found, or an empty dictionary when nothing is tracked.
        /// With skipSecondaries only positive Secondary values are dropped. Reference components
        /// and reference render contents are skipped; views get no such check.
        /// </summary>
        public static Dictionary<string, ContentCache> CollectTrackedContent(Rhino.RhinoDoc document, bool skipSecondaries = true)
        {
            var sources = new Dictionary<string, ContentCache>();

            // Helper method, collects tracked model components
            static void CollectModelComponents<T>(
              Dictionary<string, ContentCache> sources,
              IEnumerable<T> table,
              bool skipSecondaries) where T : ModelComponent
            {
                var contentType = ToContentType(typeof(T));

                foreach (var x in table)
                {
                    if (!x.IsReferenceComponent && x.TryGetTrackInfo(out var record))
                    {
                        if (!skipSecondaries || record.Secondary <= 0)
                            AddContent(sources, record.CacheName, contentType, record.Branch, x, record.Secondary);
                    }
                }
            }

            // Helper method, collects tracked render contents
            static void CollectRenderContent<T>(
                Dictionary<string, ContentCache> sources,
                IEnumerable<T> table,
                bool skipSecondaries) where T : RenderContent
            {
                var contentType = ToContentType(typeof(T));

                foreach (var x in table)
                {
                    if (!x.IsReference() && x.TryGetTrackInfo(out var record))
                    {
                        if (!skipSecondaries || record.Secondary <= 0)
                            AddContent(sources, record.CacheName, contentType, record.Branch, x, record.Secondary);
                    }
                }
            }

            // Helper method, collects RhinoViews
            static void CollectModelViews<T>(
                Dictionary<string, ContentCache> sources,
                IEnumerable<T> table,
                bool skipSecondaries) where T : RhinoView
            {
                var contentType = ToContentType(typeof(T));

                foreach (var x in table)
                {
                    if (x.TryGetTrackInfo(out var record))
                    {
                        if (!skipSecondaries || record.Secondary <= 0)
                            AddContent(sources, record.CacheName, contentType, record.Branch, x, record.Secondary);
                    }
                }
            }

            CollectModelComponents(sources, document.Manifest.OfType<RhinoObject>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<InstanceDefinition>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<DimensionStyle>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<Layer>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<Linetype>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<HatchPattern>(), skipSecondaries);
            CollectModelComponents(sources, document.Manifest.OfType<LightObject>(), skipSecondaries);

            CollectRenderContent(sources, document.RenderMaterials, skipSecondaries);
            CollectRenderContent(sources, document.RenderEnvironments, skipSecondaries);
            CollectRenderContent(sources, document.RenderTextures, skipSecondaries);

            // Standard and page views go through separate calls so they are filed as View and
            // PageView respectively.
            CollectModelViews(sources, document.Views.GetStandardRhinoViews(), skipSecondaries);
            CollectModelViews(sources, document.Views.GetPageViews(), skipSecondaries);

            return sources;
        }
    }
}
