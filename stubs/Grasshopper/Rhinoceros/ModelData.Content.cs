// Stand-in for the node editor's model content: model values written to and read from archives, and their details as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GH_IO.Serialization;
using Grasshopper.Kernel;

namespace Grasshopper.Kernel
{
    /// <summary>A value (often a settings struct) that writes itself to an archive and reads itself back.</summary>
    public partial interface IGH_ISerializable
    {
        bool Read(GH_IReader reader);
        bool Write(GH_IWriter writer);
    }

    /// <summary>The name, nickname, description and place of an object the editor shows.</summary>
    public partial class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; } = Guid.NewGuid();
    }
}

namespace Grasshopper.Rhinoceros
{
    public abstract partial class ModelData
    {
        /// <summary>Reads an optional value (an enum, integer, number or boolean) stored under a key; absent is null.</summary>
        public static bool Read<T>(GH_IReader reader, string key, out T? value) where T : struct
        {
            value = null;
            if (!reader.ItemExists(key)) return false;
            var type = typeof(T);
            object read;
            if (type.IsEnum) read = Enum.ToObject(type, reader.GetInt32(key));
            else if (type == typeof(int)) read = reader.GetInt32(key);
            else if (type == typeof(double)) read = reader.GetDouble(key);
            else if (type == typeof(bool)) read = reader.GetBoolean(key);
            else return false;
            value = (T)read;
            return true;
        }

        /// <summary>Writes an optional value under a key; null writes nothing.</summary>
        public static bool Write<T>(GH_IWriter writer, string key, ref T? value) where T : struct
        {
            switch (value)
            {
                case null: return true;
                case Enum e: writer.SetInt32(key, Convert.ToInt32(e, CultureInfo.InvariantCulture)); return true;
                case int i: writer.SetInt32(key, i); return true;
                case double d: writer.SetDouble(key, d); return true;
                case bool b: writer.SetBoolean(key, b); return true;
                default: return false;
            }
        }

        /// <summary>One line per setting that is set ("Name: value"), after a line naming the value.</summary>
        public string ToDetails()
        {
            var lines = new List<string> { $"{TypeName}: {DisplayName}" };
            if (Attribs is object attributes)
                foreach (var property in attributes.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetIndexParameters().Length == 0))
                {
                    var value = property.GetValue(attributes);
                    var text = value is IEnumerable items && !(value is string) ? string.Join(", ", items.Cast<object>()) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(text) && !(value is false)) lines.Add($"{property.Name}: {text}");
                }
            return string.Join(Environment.NewLine, lines);
        }
    }

    public abstract partial class ModelValue
    {
        /// <summary>Writes a settings struct through its own Write.</summary>
        protected static bool WriteValue<T>(GH_IWriter writer, ref T value) where T : struct, IGH_ISerializable => value.Write(writer);

        /// <summary>Reads a settings struct through its own Read, in place.</summary>
        protected static bool ReadValue<T>(GH_IReader reader, ref T value) where T : struct, IGH_ISerializable => value.Read(reader);
    }
}
