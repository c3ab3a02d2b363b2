// Stand-in for the CAD host's SDK: the document's linetype scale, each change kept in an undo record.
namespace Rhino.DocObjects.Tables
{
    public partial class LinetypeTable
    {
        double linetypeScale = 1.0;

        public double LinetypeScale { get => linetypeScale; set => Document.SetSetting(linetypeScale, value, v => linetypeScale = v); }
    }
}
