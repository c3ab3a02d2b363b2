// Stand-in for the CAD host's SDK: the user strings (key/value text) of documents, table entries, attributes and geometry.
using System.Collections.Specialized;

namespace Rhino.Runtime
{
    public abstract class UserStringHolder
    {
        NameValueCollection userStrings = new NameValueCollection();

        public int UserStringCount => userStrings.Count;

        // A null value removes the key.
        public bool SetUserString(string key, string value) => Set(userStrings, key, value);

        internal static bool Set(NameValueCollection strings, string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            if (value is null)
                strings.Remove(key);
            else
                strings[key] = value;
            return true;
        }

        public string GetUserString(string key) => key is null ? null : userStrings[key];

        public NameValueCollection GetUserStrings() => new NameValueCollection(userStrings);

        public bool DeleteUserString(string key) => SetUserString(key, null);

        // A memberwise copy with its own user strings.
        protected T CloneWithUserStrings<T>() where T : UserStringHolder
        {
            var copy = (T)MemberwiseClone();
            copy.userStrings = GetUserStrings();
            return copy;
        }
    }
}
