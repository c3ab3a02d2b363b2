// Stand-in for the CAD host's SDK: a document group; its members are the objects listing its index.
namespace Rhino.DocObjects
{
    public partial class Group : ModelComponent
    {
    }
}
