// Stand-in for the CAD host's SDK: the document's annotation styles and their event.
using System;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        DimStyleTable dimStyles;

        public DimStyleTable DimStyles => dimStyles ??= new DimStyleTable(this);

        public static event EventHandler<DimStyleTableEventArgs> DimensionStyleTableEvent;

        internal static void RaiseDimensionStyleTableEvent(DimStyleTableEventArgs e) => DimensionStyleTableEvent?.Invoke(e.Document, e);
    }
}
