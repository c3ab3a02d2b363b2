// Stand-in for the node editor's data trees: paths of integers, each with a list of items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public sealed partial class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        readonly int[] indices;

        public GH_Path() { indices = new int[0]; }
        public GH_Path(params int[] args) { indices = (int[])args.Clone(); }
        public GH_Path(GH_Path other) { indices = (int[])other.indices.Clone(); }

        public int Length => indices.Length;

        public GH_Path AppendElement(int element) => new GH_Path(indices.Concat(new[] { element }).ToArray());
        public GH_Path CullElement() => new GH_Path(indices.Take(Math.Max(0, indices.Length - 1)).ToArray());

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (indices[i] != other.indices[i]) return indices[i].CompareTo(other.indices[i]);
            return Length.CompareTo(other.Length);
        }
        public bool Equals(GH_Path other) => other != null && indices.SequenceEqual(other.indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        bool IsEmpty { get; }
        void Map(GH_DataMapping mapping);
    }

    public partial class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        readonly SortedDictionary<GH_Path, List<T>> branches = new SortedDictionary<GH_Path, List<T>>();

        public GH_Structure() { }

        public IList<GH_Path> Paths => branches.Keys.ToList();
        public int PathCount => branches.Count;
        public int DataCount => branches.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public IList<List<T>> Branches => branches.Values.ToList();
        public List<T> get_Branch(GH_Path path) => branches.TryGetValue(path, out var b) ? b : null;
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

        public List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var b)) branches[path] = b = new List<T>();
            return b;
        }
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));

        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Insert(T data, GH_Path path, int index)
        {
            var b = EnsurePath(path);
            while (b.Count < index) b.Add(default);
            if (index < b.Count) b[index] = data; else b.Add(data);
        }
        public void Clear() => branches.Clear();
        public void Flatten() { var all = AllData(false).Cast<T>().ToList(); Clear(); AppendRange(all); }
        /// <summary>Flattens or grafts the data as a parameter's data mapping says.</summary>
        public void Map(GH_DataMapping mapping)
        {
            if (mapping == GH_DataMapping.Flatten) Flatten();
            else if (mapping == GH_DataMapping.Graft) Graft();
        }
        /// <summary>
        /// This stub ignores skipNulls and grafts nulls into branches of their own, whereas
        /// Grasshopper's Graft leaves nulls out when asked.
        /// </summary>
        public void Graft(bool skipNulls = false)
        {
            var old = branches.ToList(); Clear();
            foreach (var b in old)
                for (int i = 0; i < b.Value.Count; i++) Append(b.Value[i], b.Key.AppendElement(i));
        }
        public void MergeStructure(GH_Structure<T> other)
        {
            foreach (var b in other.branches) AppendRange(b.Value, b.Key);
        }

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => branches.Values.SelectMany(b => b).Where(x => !skipNulls || x != null).Cast<IGH_Goo>();
        public IEnumerator<T> GetEnumerator() => branches.Values.SelectMany(b => b).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => $"{PathCount} branches, {DataCount} items";
    }
}
