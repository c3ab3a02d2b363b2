// Stand-in for the node editor's model content: content names sort as the document sorts them, ignoring case.
using System;

namespace Grasshopper.Rhinoceros
{
    public partial struct ModelContentName : IComparable<ModelContentName>, IComparable
    {
        public int CompareTo(ModelContentName other) => string.Compare(value ?? string.Empty, other.value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        public int CompareTo(object obj) => obj is ModelContentName other ? CompareTo(other) : obj is string text ? CompareTo(new ModelContentName(text)) : 1;
    }
}
