// Stand-in for the CAD host's SDK: the document an object reference points into.
using System;

namespace Rhino.DocObjects
{
    public partial class ObjRef : IDisposable
    {
        public RhinoDoc Document => obj?.Document;

        public void Dispose() { }
    }
}
