// Stand-in for the CAD host's SDK: a viewport, here only its id (object enumeration filters by it).
using System;

namespace Rhino.Display
{
    public partial class RhinoViewport
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
