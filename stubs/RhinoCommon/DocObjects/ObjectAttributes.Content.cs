// Stand-in for the CAD host's SDK: an object's own linetype, outside the document's linetype table.
namespace Rhino.DocObjects
{
    public partial class ObjectAttributes
    {
        /// <summary>A linetype of the object's own; null for none.</summary>
        public Linetype CustomLinetype { get; private set; }

        public void SetCustomLinetype(Linetype linetype)
        {
            CustomLinetype = linetype?.Duplicate();
            if (linetype != null) LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;
        }

    }
}
