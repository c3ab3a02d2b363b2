// Stand-in for the node editor's active objects: named text values saved with the object.
using System.Collections.Generic;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_ActiveObject
    {
        readonly Dictionary<string, string> savedValues = new Dictionary<string, string>();

        protected string GetValue(string name, string defaultValue) => savedValues.TryGetValue(name, out var value) ? value : defaultValue;
        protected void SetValue(string name, string value) => savedValues[name] = value;

        public override bool Write(GH_IWriter writer)
        {
            if (savedValues.Count > 0)
            {
                var chunk = writer.CreateChunk("SavedValues");
                chunk.SetInt32("Count", savedValues.Count);
                var i = 0;
                foreach (var pair in savedValues) { chunk.SetString("Name", i, pair.Key); chunk.SetString("Value", i++, pair.Value); }
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var chunk = reader.FindChunk("SavedValues");
            for (int i = 0; i < (chunk?.GetInt32("Count") ?? 0); i++) savedValues[chunk.GetString("Name", i)] = chunk.GetString("Value", i);
            return base.Read(reader);
        }
    }
}
