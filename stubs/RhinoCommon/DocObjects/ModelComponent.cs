// Stand-in for the CAD host's SDK: the base of every document table entry (id, name, index, state).
using System;
using System.Linq;

namespace Rhino.DocObjects
{
    public abstract partial class ModelComponent : Rhino.Runtime.UserStringHolder
    {
        public virtual Guid Id { get; set; } = Guid.Empty;

        public virtual string Name { get; set; }

        // -1 until the component is added to a document table.
        public int Index { get; internal set; } = -1;

        public bool IsDeleted { get; internal set; }

        public bool IsReference { get; internal set; }

        public bool IsReferenceComponent => IsReference;

        public RhinoDoc Document { get; internal set; }

        // A shallow copy with its own user strings, outside any document.
        protected T DuplicateComponent<T>() where T : ModelComponent
        {
            var copy = CloneWithUserStrings<T>();
            copy.Index = -1;
            copy.Document = null;
            copy.IsDeleted = false;
            return copy;
        }

        // A valid name is not empty, has no leading or trailing white space and no control characters.
        public static bool IsValidComponentName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            if (char.IsWhiteSpace(name[0]) || char.IsWhiteSpace(name[name.Length - 1]))
                return false;
            return !name.Any(char.IsControl);
        }

        public override string ToString() => Name ?? GetType().Name;
    }
}
