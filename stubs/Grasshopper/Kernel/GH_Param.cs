// Stand-in for the node editor's parameters: sources, volatile and persistent data, conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        bool MutableNickName { get; set; }
        GH_DataMapping DataMapping { get; set; }
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        bool AddVolatileData(GH_Path path, int index, object data);
        bool AddVolatileDataList(GH_Path path, IEnumerable list);
        bool AddVolatileDataTree(IGH_Structure tree);
        IGH_Goo ConvertToGoo(object data);
    }

    public abstract partial class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_PreviewObject, IGH_BakeAwareObject where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        readonly List<IGH_Param> sources = new List<IGH_Param>();
        readonly List<IGH_Param> recipients = new List<IGH_Param>();

        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subcategory) { Access = access; }
        protected GH_Param(IGH_InstanceDescription tag) : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory, GH_ParamAccess.item) { }

        public virtual string TypeName => typeof(T).Name.Replace("GH_", "");
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public bool MutableNickName { get; set; } = true;
        public GH_DataMapping DataMapping { get; set; }
        public IList<IGH_Param> Sources => sources;
        public int SourceCount => sources.Count;
        public IList<IGH_Param> Recipients => recipients;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        public override void CreateAttributes() { m_attributes = new GH_FloatingParamAttributes(this); }

        public void AddSource(IGH_Param source)
        {
            if (sources.Contains(source)) return;
            sources.Add(source);
            source.Recipients.Add(this);
            OnObjectChanged(GH_ObjectEventType.Sources);
        }
        public void RemoveSource(IGH_Param source)
        {
            if (!sources.Remove(source)) return;
            source.Recipients.Remove(this);
            OnObjectChanged(GH_ObjectEventType.Sources);
        }
        public void RemoveAllSources() { foreach (var s in sources.ToList()) RemoveSource(s); }

        protected virtual T InstantiateT() => Activator.CreateInstance<T>();
        protected virtual T PreferredCast(object data) => null;

        /// <summary>Converts any value or goo into this parameter's kind; null where it does not convert.</summary>
        public IGH_Goo ConvertToGoo(object data) => Convert(data, out _);

        T Convert(object data, out bool failed)
        {
            failed = false;
            if (data == null) return null;
            if (data is T t) return t;
            var preferred = PreferredCast(data is IGH_Goo g0 ? g0.ScriptVariable() : data) ?? (data is IGH_Goo ? PreferredCast(data) : null);
            if (preferred != null) return preferred;
            T goo;
            try { goo = InstantiateT(); } catch (MissingMethodException) { goo = null; }
            if (goo != null && goo.CastFrom(data)) return goo;
            if (data is IGH_Goo g && g.CastTo(out T cast)) return cast;
            failed = true;
            return null;
        }

        public bool AddVolatileData(GH_Path path, int index, object data)
        {
            var goo = Convert(data, out var failed);
            if (failed) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {TypeNameOf(data)} to {TypeName}");
            m_data.Insert(goo, path, index);
            return !failed;
        }
        public bool AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            var ok = true;
            var branch = m_data.EnsurePath(path);
            if (list != null)
                foreach (var item in list)
                {
                    var goo = Convert(item, out var failed);
                    if (failed) { ok = false; AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {TypeNameOf(item)} to {TypeName}"); }
                    branch.Add(goo);
                }
            return ok;
        }
        public bool AddVolatileDataTree(IGH_Structure tree)
        {
            var ok = true;
            if (tree == null) return true;
            foreach (var path in tree.Paths) ok &= AddVolatileDataList(path, tree.get_Branch(path));
            return ok;
        }

        static string TypeNameOf(object data) => data is IGH_Goo goo ? goo.TypeName : data?.GetType().Name ?? "null";

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        /// <summary>Gathers the data of the sources, cast to this kind, or this parameter's own data; then applies the data mapping.</summary>
        public override void CollectData()
        {
            if (Phase == GH_SolutionPhase.Collected || Phase == GH_SolutionPhase.Computed) return;
            Phase = GH_SolutionPhase.Collecting;
            m_data.Clear();
            if (sources.Count > 0)
            {
                foreach (var source in sources)
                {
                    if ((source.Attributes?.GetTopLevel?.DocObject ?? source) is IGH_ActiveObject top && top.Phase != GH_SolutionPhase.Computed) top.ComputeData();
                    foreach (var path in source.VolatileData.Paths)
                        AddVolatileDataList(path, source.VolatileData.get_Branch(path));
                }
            }
            else CollectVolatileData_Custom();
            m_data.Map(DataMapping);
            Phase = GH_SolutionPhase.Collected;
        }
        protected virtual void CollectVolatileData_Custom() { }

        public override void ComputeData()
        {
            CollectData();
            Phase = GH_SolutionPhase.Computed;
        }

        /// <summary>A component's parameter expires its component; a free parameter expires itself.</summary>
        public override void ExpireSolution(bool recompute)
        {
            var top = Attributes?.GetTopLevel?.DocObject;
            if (top == null || top == (IGH_DocumentObject)this) { base.ExpireSolution(recompute); return; }
            ClearData();
            top.ExpireSolution(recompute);
        }

        protected override void ExpireDownStreamObjects()
        {
            foreach (var recipient in recipients)
                (recipient.Attributes?.GetTopLevel?.DocObject ?? recipient)?.ExpireSolution(false);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public override bool IsPreviewCapable => typeof(IGH_PreviewData).IsAssignableFrom(typeof(T)) || typeof(IGH_GeometricGoo).IsAssignableFrom(typeof(T));
        public override bool IsBakeCapable => IsPreviewCapable;
        public virtual Rhino.Geometry.BoundingBox ClippingBox => Preview_ComputeClippingBox();
        public virtual void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);

        protected Rhino.Geometry.BoundingBox Preview_ComputeClippingBox()
        {
            var box = Rhino.Geometry.BoundingBox.Empty;
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) box.Union(data.ClippingBox);
            return box;
        }
        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            var wire = new GH_PreviewWireArgs(args.Viewport, args.Display, Attributes.GetTopLevel.Selected ? args.WireColour_Selected : args.WireColour, args.DefaultCurveThickness);
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) data.DrawViewportWires(wire);
        }
        protected void Preview_DrawMeshes(IGH_PreviewArgs args)
        {
            var mesh = new GH_PreviewMeshArgs(args.Viewport, args.Display);
            foreach (var data in m_data.AllData(true).OfType<IGH_PreviewData>()) data.DrawViewportMeshes(mesh);
        }

        /// <summary>Adds every item that can bake itself to the document.</summary>
        public virtual void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var data in m_data.AllData(true).OfType<IGH_BakeAwareData>())
                if (data.BakeGeometry(doc, att, out var id)) obj_ids.Add(id);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("Access", (int)Access);
            writer.SetBoolean("Optional", Optional);
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            int access = 0; if (reader.TryGetInt32("Access", ref access)) Access = (GH_ParamAccess)access;
            bool optional = false; if (reader.TryGetBoolean("Optional", ref optional)) Optional = optional;
            return base.Read(reader);
        }

        /// <summary>How the wires into this parameter are drawn.</summary>
        public GH_ParamWireDisplay WireDisplay { get; set; } = GH_ParamWireDisplay.@default;
    }

    /// <summary>A parameter that holds data of its own, used when nothing is wired into it.</summary>
    public abstract partial class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        readonly GH_Structure<T> persistent = new GH_Structure<T>();

        protected GH_PersistentParam(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory, GH_ParamAccess.item) { }
        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }

        public GH_Structure<T> PersistentData => persistent;
        public int PersistentDataCount => persistent.DataCount;

        public void SetPersistentData(params object[] values) => SetPersistentData((IEnumerable)values);
        public void SetPersistentData(IEnumerable values)
        {
            persistent.Clear();
            foreach (var value in values)
                persistent.Append(value == null ? null : (T)ConvertToGoo(value));
        }
        public void SetPersistentData(GH_Structure<T> data)
        {
            persistent.Clear();
            persistent.MergeStructure(data);
        }
        /// <summary>
        /// This goes through RecordUndoEvent, which in this stub keeps only the name and not the
        /// persistent data, so no earlier values can be restored from it.
        /// </summary>
        public void RecordPersistentDataEvent(string undoName) => RecordUndoEvent(undoName);

        protected override void CollectVolatileData_Custom()
        {
            foreach (var path in persistent.Paths)
                m_data.AppendRange(persistent.get_Branch(path).Select(x => x == null ? null : (T)x.Duplicate()), path);
        }

        /// <summary>
        /// In Grasshopper each parameter kind supplies its own prompt to pick or type values in the
        /// host; these defaults cancel at once without asking.
        /// </summary>
        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendPromptOne(menu);
            Menu_AppendPromptMore(menu);
            Menu_AppendManageCollection(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendDestroyPersistent(menu);
            Menu_AppendInternaliseData(menu);
            Menu_AppendExtractParameter(menu);
        }
        /// <summary>
        /// Each of these Menu_Append hooks adds nothing in this stub, so the context menu built
        /// above gets only a separator, whereas Grasshopper adds items to set one or several
        /// values, manage the collection, clear values, internalise data and extract a parameter.
        /// </summary>
        protected virtual void Menu_AppendPromptOne(ToolStripDropDown menu) { }
        protected virtual void Menu_AppendPromptMore(ToolStripDropDown menu) { }
        protected virtual void Menu_AppendManageCollection(ToolStripDropDown menu) { }
        protected virtual void Menu_AppendDestroyPersistent(ToolStripDropDown menu) { }
        protected virtual void Menu_AppendInternaliseData(ToolStripDropDown menu) { }
        protected virtual void Menu_AppendExtractParameter(ToolStripDropDown menu) { }

        public override bool Write(GH_IWriter writer)
        {
            var data = writer.CreateChunk("PersistentData");
            var i = 0;
            foreach (var path in persistent.Paths)
                foreach (var item in persistent.get_Branch(path))
                {
                    var chunk = data.CreateChunk("Item", i++);
                    chunk.SetString("Path", path.ToString());
                    chunk.SetBoolean("Null", item == null);
                    item?.Write(chunk);
                }
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            var data = reader.FindChunk("PersistentData");
            if (data != null)
            {
                persistent.Clear();
                foreach (var chunk in data.Chunks)
                {
                    var path = new GH_Path(chunk.GetString("Path").Trim('{', '}').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());
                    T item = null;
                    if (!chunk.GetBoolean("Null")) { item = InstantiateT(); item.Read(chunk); }
                    persistent.Append(item, path);
                }
            }
            return base.Read(reader);
        }
    }

    public enum GH_GetterResult { success, cancel }

    public partial class GH_ParamServerEventArgs : EventArgs
    {
        public GH_ParamServerEventArgs(IGH_Param parameter, GH_ParameterSide side, GH_ObjectChangedEventArgs original)
        {
            Parameter = parameter; ParameterSide = side; OriginalArguments = original;
        }
        public IGH_Param Parameter { get; }
        public GH_ParameterSide ParameterSide { get; }
        public GH_ObjectChangedEventArgs OriginalArguments { get; }
    }
}
