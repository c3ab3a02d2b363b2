// Stand-in for the CAD host's SDK: the manifest enumerated as every live table entry and object.
using System.Collections;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public partial class ManifestTable : IEnumerable<ModelComponent>
    {
        public IEnumerator<ModelComponent> GetEnumerator() => ComponentEnumerable().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
