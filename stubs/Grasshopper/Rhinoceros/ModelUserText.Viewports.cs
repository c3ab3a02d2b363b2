// Stand-in for the node editor's model content: reading and editing user text, and content taking new user text.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Rhinoceros
{
    public partial interface IGH_UserTextHolder
    {
        /// <summary>A copy of this holding the user text.</summary>
        IGH_UserTextHolder SetUserText(ModelUserText userText);
    }

    public partial class ModelUserText
    {
        public string[] Keys => items.Select(x => x.Key).ToArray();
        public string[] Values => items.Select(x => x.Value).ToArray();
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        /// <summary>The value of the key; null where it is missing.</summary>
        public string this[string key] => TryGetValue(key, out var value) ? value : null;

        ModelUserText With(IEnumerable<KeyValuePair<string, string>> pairs, System.Func<KeyValuePair<string, string>, bool> take, bool remove = false)
        {
            var result = new ModelUserText(this);
            foreach (var pair in pairs) if (take(pair)) result.Set(pair.Key, remove ? null : pair.Value);
            return result;
        }

        /// <summary>Sets every pair: keys present take the new value, missing ones are added.</summary>
        public ModelUserText MergeRange(IEnumerable<KeyValuePair<string, string>> pairs) => With(pairs, x => true);
        /// <summary>Sets only the keys already present.</summary>
        public ModelUserText UpdateRange(IEnumerable<KeyValuePair<string, string>> pairs) => With(pairs, x => ContainsKey(x.Key));
        /// <summary>Adds only the keys missing; present ones keep their value.</summary>
        public ModelUserText EnsureRange(IEnumerable<KeyValuePair<string, string>> pairs) => With(pairs, x => !ContainsKey(x.Key));
        /// <summary>Removes each key whose value matches; a pair without a value removes the key whatever its value.</summary>
        public ModelUserText RemoveRange(IEnumerable<KeyValuePair<string, string>> pairs) => With(pairs, x => x.Value is null || x.Value == this[x.Key], true);
    }

    public abstract partial class ModelContent
    {
        /// <summary>Content without user text holds an empty collection.</summary>
        ModelUserText IGH_UserTextHolder.UserText => UserText ?? new ModelUserText();

        public IGH_UserTextHolder SetUserText(ModelUserText userText)
        {
            var attributes = Content.Copy();
            attributes.UserText = userText;
            return (IGH_UserTextHolder)attributes.ToModelData();
        }
    }
}
