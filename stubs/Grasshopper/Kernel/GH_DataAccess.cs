// Stand-in for the node editor's data access: what one iteration of a component reads and writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// This interface has fewer members than Grasshopper's IGH_DataAccess, which also offers calls
    /// such as AbortComponentSolution; code written against this stub cannot reach those.
    /// </summary>
    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_Structure tree);
        void DisableGapLogic();
        GH_Path ParameterTargetPath(int index);
        int ParameterTargetIndex(int index);
    }

    internal partial class GH_DataAccess : IGH_DataAccess
    {
        readonly GH_Component component;
        readonly Dictionary<int, GH_Path> inputPaths = new Dictionary<int, GH_Path>();
        readonly Dictionary<int, int> inputItems = new Dictionary<int, int>();
        GH_Path targetPath = new GH_Path(0);
        int itemIndex;
        int itemCount;
        bool aborted;

        public GH_DataAccess(GH_Component component) { this.component = component; }

        public int Iteration { get; private set; } = -1;

        /// <summary>Steps through the iterations, setting what each reads and where it writes.</summary>
        public IEnumerable<int> Iterations()
        {
            var inputs = component.Params.Input;
            var matched = Enumerable.Range(0, inputs.Count).Where(i => inputs[i].Access != GH_ParamAccess.tree).ToList();
            var paths = matched.ToDictionary(i => i, i => inputs[i].VolatileData.Paths);
            var branchCount = matched.Count == 0 ? 1 : Math.Max(1, matched.Max(i => paths[i].Count));
            var lead = matched.OrderByDescending(i => paths[i].Count).FirstOrDefault();
            var items = matched.Where(i => inputs[i].Access == GH_ParamAccess.item).ToList();

            for (int b = 0; b < branchCount && !aborted; b++)
            {
                foreach (var i in matched)
                    inputPaths[i] = paths[i].Count == 0 ? null : paths[i][Math.Min(b, paths[i].Count - 1)];
                var branchPath = matched.Count > 0 && inputPaths[lead] != null ? inputPaths[lead] : new GH_Path(b);
                itemCount = items.Count == 0 ? 1 : Math.Max(1, items.Max(i => Count(i)));
                for (itemIndex = 0; itemIndex < itemCount && !aborted; itemIndex++)
                {
                    foreach (var i in items) inputItems[i] = Math.Min(itemIndex, Count(i) - 1);
                    targetPath = branchPath;
                    Iteration++;
                    GH_Component.SolvingComponent.Current = component;
                    yield return Iteration;
                    GH_Component.SolvingComponent.Current = null;
                }
            }
        }

        int Count(int input) => inputPaths[input] == null ? 0 : component.Params.Input[input].VolatileData.get_Branch(inputPaths[input]).Count;

        IList Branch(int index)
        {
            var param = component.Params.Input[index];
            if (param.Access == GH_ParamAccess.tree) return param.VolatileData.AllData(false).ToList();
            return inputPaths.TryGetValue(index, out var path) && path != null ? param.VolatileData.get_Branch(path) : null;
        }

        bool Convert<T>(IGH_Goo goo, out T value)
        {
            value = default;
            if (goo == null) return false;
            if (goo is T t) { value = t; return true; }
            if (goo.CastTo(out value)) return true;
            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface)
            {
                var target = (IGH_Goo)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(goo)) { value = (T)target; return true; }
            }
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name.Replace("GH_", "")}");
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= component.Params.Input.Count) throw new IndexOutOfRangeException($"Input index {index} is out of range");
            var branch = Branch(index);
            if (branch == null || branch.Count == 0) return false;
            var item = component.Params.Input[index].Access == GH_ParamAccess.item && inputItems.TryGetValue(index, out var i) ? branch[i] : branch[0];
            if (!Convert((IGH_Goo)item, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            var branch = Branch(index);
            if (branch == null || branch.Count == 0) return false;
            foreach (IGH_Goo item in branch)
                list.Add(Convert(item, out T value) ? value : default);
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            var data = component.Params.Input[index].VolatileData;
            if (data is GH_Structure<T> same) { tree = same; return true; }
            tree = new GH_Structure<T>();
            foreach (var path in data.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (IGH_Goo item in data.get_Branch(path)) branch.Add(Convert(item, out T value) ? value : default);
            }
            return true;
        }

        IGH_Param Output(int index)
        {
            if (index < 0 || index >= component.Params.Output.Count) throw new IndexOutOfRangeException($"Output index {index} is out of range");
            return component.Params.Output[index];
        }

        public bool SetData(int index, object data)
        {
            var param = Output(index);
            var path = ParameterTargetPath(index);
            var count = param.VolatileData.get_Branch(path)?.Count ?? 0;
            return param.AddVolatileData(path, count, data);
        }
        public bool SetData(string name, object data) => SetData(component.Params.IndexOfOutputParam(name), data);

        public bool SetDataList(int index, IEnumerable data) => Output(index).AddVolatileDataList(ParameterTargetPath(index), data);

        public bool SetDataTree(int index, IGH_Structure tree) => Output(index).AddVolatileDataTree(tree);

        /// <summary>
        /// The body is empty, so a call changes nothing in this stub, whereas in Grasshopper it
        /// switches off gap logic for the current iteration.
        /// </summary>
        public void DisableGapLogic() { }

        /// <summary>The branch the current iteration writes to: a list output written per item gets the item's index appended.</summary>
        public GH_Path ParameterTargetPath(int index)
        {
            var param = component.Params.Output[index];
            return param.Access != GH_ParamAccess.item && itemCount > 1 ? targetPath.AppendElement(itemIndex) : targetPath;
        }
        public int ParameterTargetIndex(int index) => component.Params.Output[index].VolatileData.get_Branch(ParameterTargetPath(index))?.Count ?? 0;
    }
}
