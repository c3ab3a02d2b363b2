// Stand-in for the CAD host's SDK: the filter for enumerating the object table.
using System;
using Rhino.Display;

namespace Rhino.DocObjects
{
    public partial class ObjectEnumeratorSettings
    {
        public bool NormalObjects { get; set; } = true;
        public bool LockedObjects { get; set; } = true;
        public bool HiddenObjects { get; set; }
        public bool ActiveObjects { get; set; } = true;
        public bool ReferenceObjects { get; set; } = true;
        public bool DeletedObjects { get; set; }
        public bool IdefObjects { get; set; }
        public bool IncludeLights { get; set; }
        public bool IncludeGrips { get; set; }
        public bool IncludePhantoms { get; set; }
        public bool VisibleFilter { get; set; }
        public bool SelectedObjectsFilter { get; set; }
        /// <summary>
        /// Accepts never reads this flag, so setting it filters nothing in this stub, unlike Rhino,
        /// where it limits the enumeration to objects that have sub-objects selected.
        /// </summary>
        public bool SubObjectSelected { get; set; }
        public Type ClassTypeFilter { get; set; }
        public ObjectType ObjectTypeFilter { get; set; } = (ObjectType)uint.MaxValue;
        public RhinoViewport ViewportFilter { get; set; }
        public int LayerIndexFilter { get; set; } = -1;
        public string NameFilter { get; set; } = "*";

        // Whether an object passes these settings.
        internal bool Accepts(RhinoObject obj)
        {
            if (obj.IsDeleted && !DeletedObjects)
                return false;
            if (obj.IsReference ? !ReferenceObjects : !ActiveObjects)
                return false;
            if (obj.IsInstanceDefinitionGeometry && !IdefObjects)
                return false;
            if (ClassTypeFilter != null && !ClassTypeFilter.IsAssignableFrom(obj.GetType()))
                return false;
            var type = obj.ObjectType;
            if ((ObjectTypeFilter & type) == 0)
                return false;
            if ((type == ObjectType.Light && !IncludeLights) || (type == ObjectType.Grip && !IncludeGrips) || (type == ObjectType.Phantom && !IncludePhantoms))
                return false;
            if (obj.IsInstanceDefinitionGeometry)
                return true;

            var layer = obj.Document?.Layers[obj.Attributes.LayerIndex];
            var hidden = obj.IsHidden || (layer != null && !layer.IsVisible);
            var locked = obj.IsLocked || (layer != null && layer.IsLocked);
            if ((hidden && !HiddenObjects) || (locked && !LockedObjects) || (!hidden && !locked && !NormalObjects))
                return false;
            if (VisibleFilter && hidden)
                return false;
            if (obj.Attributes.ViewportId != (ViewportFilter?.Id ?? Guid.Empty))
                return false;
            if (LayerIndexFilter >= 0 && obj.Attributes.LayerIndex != LayerIndexFilter)
                return false;
            if (SelectedObjectsFilter && obj.IsSelected(false) == 0)
                return false;
            if (!string.IsNullOrEmpty(NameFilter) && NameFilter != "*" && !Like(obj.Attributes.Name ?? string.Empty, NameFilter))
                return false;
            return true;
        }

        // Wildcard match: '*' any run of characters, '?' one character, case-insensitive.
        static bool Like(string text, string pattern)
        {
            var regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(text, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
