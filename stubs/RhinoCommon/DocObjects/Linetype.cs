// Stand-in for the CAD host's SDK: a document linetype (the Drafting slice adds its segments).
namespace Rhino.DocObjects
{
    public partial class Linetype : ModelComponent
    {
        public Linetype Duplicate() => DuplicateComponent<Linetype>();
    }
}
