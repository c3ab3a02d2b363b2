// Stand-in for the CAD host's SDK: a dictionary of named values (file options, user data).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Collections
{
    public partial class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ArchivableDictionary() { }

        public string Name { get; set; }

        public bool Set(string key, object value)
        {
            if (key is null)
                return false;
            items[key] = value;
            return true;
        }

        public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

        bool TryGet<T>(string key, out T value)
        {
            if (items.TryGetValue(key, out var v) && v is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        // Nested dictionaries are copied too, so the copy never shares state with the original.
        public ArchivableDictionary Clone()
        {
            var clone = new ArchivableDictionary { Name = Name };
            foreach (var item in items)
                clone.items[item.Key] = item.Value is ArchivableDictionary d ? d.Clone() : item.Value;
            return clone;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
