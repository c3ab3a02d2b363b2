// Stand-in for the CAD host's geometry SDK: the index of a part of a geometry object (Rhino.Geometry.ComponentIndex).
using System;

namespace Rhino.Geometry;

/// <summary>
/// RhinoCommon numbers these the same but has more kinds, such as BrepVertex = 1.
/// </summary>
public enum ComponentIndexType
{
    InvalidType = 0,
    BrepEdge = 2,
    BrepFace = 3,
}

public partial struct ComponentIndex : IEquatable<ComponentIndex>
{
    public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }

    public ComponentIndexType ComponentIndexType { get; }
    public int Index { get; }

    public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);

    public bool Equals(ComponentIndex other) => ComponentIndexType == other.ComponentIndexType && Index == other.Index;
    public override bool Equals(object obj) => obj is ComponentIndex other && Equals(other);
    public override int GetHashCode() => ((int)ComponentIndexType << 24) ^ Index;

    public override string ToString() => $"{ComponentIndexType}[{Index}]";
}
