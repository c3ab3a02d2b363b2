// Stand-in for the node editor's value list item: whether the list has it selected.
namespace Grasshopper.Kernel.Special
{
    public partial class GH_ValueListItem
    {
        public bool Selected { get; set; }
    }
}
