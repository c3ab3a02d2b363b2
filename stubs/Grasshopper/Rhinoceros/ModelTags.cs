// Stand-in for the node editor's model content: ModelTags, the tags of a piece of content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Rhinoceros
{
    /// <summary>A set of tags, kept in the order given, without repeats (ignoring case).</summary>
    public partial class ModelTags : IEnumerable<string>
    {
        readonly List<string> tags = new List<string>();

        public ModelTags() { }
        public ModelTags(IEnumerable<string> tags)
        {
            foreach (var tag in tags ?? Enumerable.Empty<string>())
                if (!string.IsNullOrWhiteSpace(tag) && !Contains(tag)) this.tags.Add(tag.Trim());
        }

        public bool Contains(string tag) => tags.Any(x => string.Equals(x, tag?.Trim(), StringComparison.OrdinalIgnoreCase));

        public IEnumerator<string> GetEnumerator() => tags.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(", ", tags);
    }
}
