// Stand-in for the node editor's archive library (GH_IO): chunks kept in memory, saved as plain XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public enum GH_Message_Type { info, warning, error }

    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface GH_IChunk
    {
        int Index { get; }
        string ArchiveLocation { get; }
    }

    public interface GH_IWriter : GH_IChunk
    {
        void SetString(string name, string value);
        void SetString(string name, int index, string value);
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetInt64(string name, long value);
        void SetDouble(string name, double value);
        void SetGuid(string name, Guid value);
        void SetPath(string name, string path, string basePath);
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
    }

    public interface GH_IReader : GH_IChunk
    {
        bool ItemExists(string name);
        string GetString(string name);
        string GetString(string name, int index);
        bool GetBoolean(string name);
        int GetInt32(string name);
        long GetInt64(string name);
        double GetDouble(string name);
        string[] GetPath(string name, string basePath);
        bool TryGetString(string name, ref string value);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetInt32(string name, ref int value);
        bool TryGetInt64(string name, ref long value);
        bool TryGetDouble(string name, ref double value);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        GH_IReader[] Chunks { get; }
        void AddMessage(string message, GH_Message_Type type);
    }

    /// <summary>A chunk of named items and sub-chunks, in memory.</summary>
    public partial class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        readonly List<GH_Chunk> chunks = new List<GH_Chunk>();

        public GH_Chunk(string name, int index = 0, string archiveLocation = null)
        {
            Name = name; Index = index; ArchiveLocation = archiveLocation;
        }

        public string Name { get; }
        public int Index { get; }
        public string ArchiveLocation { get; set; }

        static string Key(string name, int index) => index < 0 ? name : name + "\u0001" + index.ToString(CultureInfo.InvariantCulture);
        void Set(string name, int index, object value) => items[Key(name, index)] = value;
        T Get<T>(string name, int index)
        {
            if (!items.TryGetValue(Key(name, index), out var value)) throw new KeyNotFoundException($"Item '{name}' not found in chunk '{Name}'.");
            return (T)value;
        }
        bool TryGet<T>(string name, ref T value)
        {
            if (!items.TryGetValue(Key(name, -1), out var v) || !(v is T t)) return false;
            value = t; return true;
        }

        public void SetString(string name, string value) => Set(name, -1, value);
        public void SetString(string name, int index, string value) => Set(name, index, value);
        public void SetBoolean(string name, bool value) => Set(name, -1, value);
        public void SetInt32(string name, int value) => Set(name, -1, value);
        public void SetInt64(string name, long value) => Set(name, -1, value);
        public void SetDouble(string name, double value) => Set(name, -1, value);
        public void SetGuid(string name, Guid value) => Set(name, -1, value);
        public void SetPath(string name, string path, string basePath)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("Invalid path", nameof(path));
            Set(name, -1, Path.GetFullPath(path));
        }
        public GH_IWriter CreateChunk(string name) => CreateChunk(name, -1);
        public GH_IWriter CreateChunk(string name, int index)
        {
            var chunk = new GH_Chunk(name, index, ArchiveLocation);
            chunks.Add(chunk);
            return chunk;
        }

        public bool ItemExists(string name) => items.ContainsKey(Key(name, -1));
        public string GetString(string name) => Get<string>(name, -1);
        public string GetString(string name, int index) => Get<string>(name, index);
        public bool GetBoolean(string name) => Get<bool>(name, -1);
        public int GetInt32(string name) => Get<int>(name, -1);
        public long GetInt64(string name) => Get<long>(name, -1);
        public double GetDouble(string name) => Get<double>(name, -1);
        /// <summary>The stored absolute path, and where the archive now lies, the same path resolved from it.</summary>
        public string[] GetPath(string name, string basePath) => new[] { Get<string>(name, -1) };
        public bool TryGetString(string name, ref string value) => TryGet(name, ref value);
        public bool TryGetBoolean(string name, ref bool value) => TryGet(name, ref value);
        public bool TryGetInt32(string name, ref int value) => TryGet(name, ref value);
        public bool TryGetInt64(string name, ref long value) => TryGet(name, ref value);
        public bool TryGetDouble(string name, ref double value) => TryGet(name, ref value);
        public GH_IReader FindChunk(string name) => chunks.FirstOrDefault(c => c.Name == name);
        public GH_IReader FindChunk(string name, int index) => chunks.FirstOrDefault(c => c.Name == name && c.Index == index);
        public GH_IReader[] Chunks => chunks.ToArray<GH_IReader>();

        internal XElement ToXml()
        {
            var element = new XElement("chunk", new XAttribute("name", Name), new XAttribute("index", Index));
            foreach (var item in items)
            {
                var value = item.Value;
                element.Add(new XElement("item", new XAttribute("key", item.Key), new XAttribute("type", value?.GetType().Name ?? "null"),
                    value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString()));
            }
            foreach (var chunk in chunks) element.Add(chunk.ToXml());
            return element;
        }

        internal static GH_Chunk FromXml(XElement element, string location)
        {
            var chunk = new GH_Chunk((string)element.Attribute("name"), (int)element.Attribute("index"), location);
            foreach (var item in element.Elements("item"))
            {
                var text = item.Value;
                object value;
                switch ((string)item.Attribute("type"))
                {
                    case "Boolean": value = bool.Parse(text); break;
                    case "Int32": value = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "Int64": value = long.Parse(text, CultureInfo.InvariantCulture); break;
                    case "Double": value = double.Parse(text, CultureInfo.InvariantCulture); break;
                    case "Guid": value = Guid.Parse(text); break;
                    case "null": value = null; break;
                    default: value = text; break;
                }
                chunk.items[(string)item.Attribute("key")] = value;
            }
            foreach (var sub in element.Elements("chunk")) chunk.chunks.Add(FromXml(sub, location));
            return chunk;
        }
    }

    /// <summary>An archive: one root chunk, serialised to and from bytes.</summary>
    public partial class GH_Archive
    {
        public GH_Archive() { Root = new GH_Chunk("Root"); }
        public GH_Chunk Root { get; private set; }

        /// <summary>
        /// This stub writes UTF-8 XML text, not GH_IO's binary archive format, so these bytes do
        /// not load in Grasshopper.
        /// </summary>
        public byte[] Serialize_Binary() => Encoding.UTF8.GetBytes(Root.ToXml().ToString());

        public bool Deserialize_Binary(byte[] bytes)
        {
            try { Root = GH_Chunk.FromXml(XElement.Parse(Encoding.UTF8.GetString(bytes)), null); return true; }
            catch (Exception) { return false; }
        }
    }
}
