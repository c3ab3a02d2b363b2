// Stand-in for the CAD host's SDK: the kinds of annotation as flags, the bit of each kind being 1 << its AnnotationType (Rhino.DocObjects.AnnotationTypeFlags).
using System;

namespace Rhino.DocObjects
{
    [Flags]
    public enum AnnotationTypeFlags
    {
        None = 0,
        Aligned = 1 << 1,
        Angular = 1 << 2,
        Diameter = 1 << 3,
        Radius = 1 << 4,
        Rotated = 1 << 5,
        Ordinate = 1 << 6,
        CenterMark = 1 << 8,
        Text = 1 << 9,
        Leader = 1 << 10,
        Angular3pt = 1 << 11,
    }
}
