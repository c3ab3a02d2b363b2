// Stand-in for the CAD host's SDK: deleting several layers at once.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class LayerTable
    {
        /// <summary>Deletes each layer that may be deleted (see Delete); the count deleted.</summary>
        public int Delete(IEnumerable<int> layerIndices, bool quiet) => layerIndices.ToList().Count(i => Delete(i, quiet));
    }
}
