// Stand-in for the node editor's model content: ModelContentName, the name of a piece of content.
using System;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros
{
    /// <summary>A content name; the default value is no name. Names compare ignoring case, as the document does.</summary>
    public partial struct ModelContentName : IEquatable<ModelContentName>
    {
        /// <summary>Separates the names along a content path ("Parent::Child").</summary>
        public const string Separator = "::";

        readonly string value;

        public ModelContentName(string name) { value = name; }

        public bool IsEmpty => string.IsNullOrEmpty(value);
        public bool IsValid => ModelComponent.IsValidComponentName(value);

        /// <summary>The name of a document component; for a layer, its own name, not its path.</summary>
        public static ModelContentName From(ModelComponent component) => new ModelContentName(component?.Name);

        public static implicit operator ModelContentName(string name) => new ModelContentName(name);

        public bool Equals(ModelContentName other) => string.Equals(value ?? string.Empty, other.value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is ModelContentName other && Equals(other);
        public override int GetHashCode() => (value ?? string.Empty).ToUpperInvariant().GetHashCode();
        public static bool operator ==(ModelContentName a, ModelContentName b) => a.Equals(b);
        public static bool operator !=(ModelContentName a, ModelContentName b) => !a.Equals(b);

        public override string ToString() => value ?? string.Empty;
    }
}
