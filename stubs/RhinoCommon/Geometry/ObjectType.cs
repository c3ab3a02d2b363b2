// Stand-in for the CAD host's geometry SDK: the object type flags (Rhino.DocObjects.ObjectType).
using System;

namespace Rhino.DocObjects;

[Flags]
public enum ObjectType : uint
{
    None = 0,
    Point = 1 << 0,
    PointSet = 1 << 1,
    Curve = 1 << 2,
    Surface = 1 << 3,
    Brep = 1 << 4,
    Mesh = 1 << 5,
    Light = 1 << 6,
    Annotation = 1 << 7,
    InstanceReference = 1 << 8,
    TextDot = 1 << 9,
    Grip = 1 << 10,
    Hatch = 1 << 11,
    SubD = 1 << 12,
    MeshFace = 1 << 13,
    Phantom = 1 << 14,
    Extrusion = 1 << 15,
}
