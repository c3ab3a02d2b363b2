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

        public int Count => items.Count;

        public ICollection<string> Keys => items.Keys;

        public object this[string key]
        {
            get => items.TryGetValue(key, out var value) ? value : null;
            set => Set(key, value);
        }

        public bool ContainsKey(string key) => items.ContainsKey(key);

        public bool Remove(string key) => items.Remove(key);

        public void Clear() => items.Clear();

        public bool Set(string key, object value)
        {
            if (key is null)
                return false;
            items[key] = value;
            return true;
        }

        public bool TryGetValue(string key, out object value) => items.TryGetValue(key, out value);

        public bool TryGetBool(string key, out bool value) => TryGet(key, out value);

        public bool TryGetInteger(string key, out int value) => TryGet(key, out value);

        public bool TryGetDouble(string key, out double value) => TryGet(key, out value);

        public bool TryGetString(string key, out string value) => TryGet(key, out value);

        public bool TryGetGuid(string key, out Guid value) => TryGet(key, out value);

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
