// Stand-in for the node editor's value list item: a name shown and the expression it stands for.
namespace Grasshopper.Kernel.Special
{
    public partial class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }
        public string Expression { get; set; }

        public override string ToString() => Name == Expression ? Name : Name + "=" + Expression;
    }
}
