// Stand-in for the node editor's model content: ModelUserText, the key/value text of content, and IGH_UserTextHolder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Rhino;

namespace Grasshopper.Rhinoceros
{
    /// <summary>Content that holds user text.</summary>
    public partial interface IGH_UserTextHolder
    {
        ModelUserText UserText { get; }
    }

    /// <summary>User text: keys (unique, ignoring case) with their text values, in the order given.</summary>
    public partial class ModelUserText : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public ModelUserText() { }
        public ModelUserText(IEnumerable<KeyValuePair<string, string>> items)
        {
            foreach (var item in items ?? Enumerable.Empty<KeyValuePair<string, string>>()) Set(item.Key, item.Value);
        }
        public ModelUserText(NameValueCollection items)
        {
            if (items != null) foreach (string key in items) Set(key, items[key]);
        }

        void Set(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return;
            var index = items.FindIndex(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            if (value is null) { if (index >= 0) items.RemoveAt(index); return; }
            if (index >= 0) items[index] = new KeyValuePair<string, string>(key, value);
            else items.Add(new KeyValuePair<string, string>(key, value));
        }

        public bool TryGetValue(string key, out string value)
        {
            var index = items.FindIndex(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            value = index >= 0 ? items[index].Value : null;
            return index >= 0;
        }

        /// <summary>
        /// The value of a key as an object: a number where the text is one, else the text itself.
        /// False where the key is missing. The document is where text fields would be evaluated.
        /// </summary>
        public bool TryGetObject(string key, out object value, RhinoDoc doc)
        {
            value = null;
            if (!TryGetValue(key, out var text)) return false;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) value = number;
            else value = text;
            return true;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(", ", items.Select(x => $"{x.Key}={x.Value}"));
    }
}
