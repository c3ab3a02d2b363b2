// Stand-in for the node editor's model content: tags read from render content (separated by semicolons).
namespace Grasshopper.Rhinoceros
{
    public partial class ModelTags
    {
        public static implicit operator ModelTags(string tags) => string.IsNullOrWhiteSpace(tags) ? null : new ModelTags(tags.Split(';'));
    }
}
