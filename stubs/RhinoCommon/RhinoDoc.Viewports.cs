// Stand-in for the CAD host's SDK: the document's views and named views.
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        public ViewTable Views { get; private set; }
        public NamedViewTable NamedViews { get; private set; }

        // A new model opens the standard viewports; a headless document has no views.
        void CreateViewTables()
        {
            Views = new ViewTable(this);
            NamedViews = new NamedViewTable(this);
        }
    }
}
