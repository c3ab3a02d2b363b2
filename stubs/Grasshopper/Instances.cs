// Stand-in for the node editor's application state and its data interop.
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper
{
    public static partial class Instances
    {
        public static Rhino.RhinoDoc ActiveRhinoDoc => Rhino.RhinoDoc.ActiveDoc;
        public static GH_Canvas ActiveCanvas { get; set; }

        static readonly GH_Interop interop = new GH_Interop();
        public static object Interop() => interop;
    }

    /// <summary>Writes and reads named data trees as .ghdata bytes through a GH_IO archive.</summary>
    public partial class GH_Interop
    {
        public bool WriteData(Guid source, string[] names, GH_Structure<IGH_Goo>[] trees, out byte[] data, out string message)
        {
            message = string.Empty;
            var archive = new GH_Archive();
            archive.Root.SetGuid("Source", source);
            var count = 0;
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == null || trees[i] == null) continue;
                var chunk = archive.Root.CreateChunk("Tree", count++);
                chunk.SetString("Name", names[i]);
                var n = 0;
                foreach (var path in trees[i].Paths)
                {
                    var branch = trees[i].get_Branch(path);
                    if (branch.Count == 0) { var empty = chunk.CreateChunk("Item", n++); empty.SetString("Path", path.ToString()); empty.SetBoolean("Empty", true); }
                    foreach (var item in branch)
                    {
                        var itemChunk = chunk.CreateChunk("Item", n++);
                        itemChunk.SetString("Path", path.ToString());
                        if (item == null) { itemChunk.SetBoolean("Null", true); continue; }
                        itemChunk.SetString("Type", item.GetType().AssemblyQualifiedName);
                        item.Write(itemChunk);
                    }
                }
            }
            archive.Root.SetInt32("TreeCount", count);
            data = archive.Serialize_Binary();
            return true;
        }

        public bool ReadData(byte[] data, out string[] names, out GH_Structure<IGH_Goo>[] trees, out string message)
        {
            message = string.Empty;
            var archive = new GH_Archive();
            if (!archive.Deserialize_Binary(data)) throw new FormatException("The data is not a Grasshopper data file.");
            var count = archive.Root.GetInt32("TreeCount");
            names = new string[count];
            trees = new GH_Structure<IGH_Goo>[count];
            for (int i = 0; i < count; i++)
            {
                var chunk = archive.Root.FindChunk("Tree", i);
                names[i] = chunk.GetString("Name");
                var tree = trees[i] = new GH_Structure<IGH_Goo>();
                foreach (var item in chunk.Chunks.OrderBy(c => c.Index))
                {
                    var path = new GH_Path(item.GetString("Path").Trim('{', '}').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());
                    var branch = tree.EnsurePath(path);
                    if (item.ItemExists("Empty")) continue;
                    if (item.ItemExists("Null")) { branch.Add(null); continue; }
                    var goo = (IGH_Goo)Activator.CreateInstance(Type.GetType(item.GetString("Type"), true));
                    goo.Read(item);
                    branch.Add(goo);
                }
            }
            return true;
        }
    }
}
