// Stand-in for the CAD host's SDK: clearing the selection of the document's objects.
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        /// <summary>Unselects every object; the number that were selected.</summary>
        public int UnselectAll() => this.Count(o => o.IsSelected(false) > 0 && o.Select(false) == 0);
    }
}
