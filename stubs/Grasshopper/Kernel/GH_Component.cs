// Stand-in for the node editor's components: parameters, the solution's iterations, outputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject, IGH_BakeAwareObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
            foreach (var p in Params) Params.Attach(p);
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public int RunCount { get; private set; }
        public override bool IsPreviewCapable => true;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        public override void CreateAttributes() { m_attributes = new GH_ComponentAttributes(this); }

        public override bool IsBakeCapable => Params.Output.OfType<IGH_BakeAwareObject>().Any(x => x.IsBakeCapable);
        public virtual Rhino.Geometry.BoundingBox ClippingBox
        {
            get
            {
                var box = Rhino.Geometry.BoundingBox.Empty;
                foreach (var p in Params.Output.OfType<IGH_PreviewObject>()) box.Union(p.ClippingBox);
                return box;
            }
        }
        /// <summary>Draws the data of the outputs that are not hidden.</summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var p in Params.Output.OfType<IGH_PreviewObject>()) if (!p.Hidden) p.DrawViewportWires(args);
        }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var p in Params.Output.OfType<IGH_PreviewObject>()) if (!p.Hidden) p.DrawViewportMeshes(args);
        }
        /// <summary>Bakes the data of every output.</summary>
        public virtual void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {
            // Hidden outputs are not baked, as they are not drawn.
            foreach (var p in Params.Output.OfType<IGH_BakeAwareObject>()) if (!(p is IGH_PreviewObject preview && preview.Hidden)) p.BakeGeometry(doc, att, obj_ids);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
            RunCount = 0;
        }

        public override void CollectData()
        {
            foreach (var p in Params.Input) p.CollectData();
        }

        protected override void ExpireDownStreamObjects()
        {
            foreach (var output in Params.Output)
                foreach (var recipient in output.Recipients)
                    (recipient.Attributes?.GetTopLevel?.DocObject ?? recipient)?.ExpireSolution(false);
        }

        /// <summary>
        /// Runs SolveInstance once per iteration: branches of the item and list inputs are matched
        /// by longest list, and within a branch the items of the item inputs likewise.
        /// </summary>
        public override void ComputeData()
        {
            if (Phase == GH_SolutionPhase.Computed) return;
            if (Locked) { Phase = GH_SolutionPhase.Computed; return; }
            CollectData();
            Phase = GH_SolutionPhase.Computing;
            var missing = Params.Input.Where(p => !p.Optional && p.VolatileDataCount == 0).ToList();
            foreach (var p in missing) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
            if (missing.Count > 0) { Phase = GH_SolutionPhase.Computed; return; }

            var access = new GH_DataAccess(this);
            BeforeSolveInstance();
            var outer = SolvingComponent.Current;
            SolvingComponent.Current = this;
            foreach (var _ in access.Iterations())
            {
                try { SolveInstance(access); }
                catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message); }
                RunCount++;
            }
            SolvingComponent.Current = outer;
            AfterSolveInstance();
            // Outputs apply their data mapping once every iteration has set its data, as inputs do when they collect.
            foreach (var p in Params.Output)
            {
                p.VolatileData.Map(p.DataMapping);
                p.Phase = GH_SolutionPhase.Computed;
            }
            Phase = GH_SolutionPhase.Computed;
        }

        public static partial class SolvingComponent
        {
            [ThreadStatic] static GH_Component current;
            public static GH_Component Current { get => current; internal set => current = value; }
        }

        public override bool Write(GH_IWriter writer)
        {
            foreach (var (p, i) in Params.Input.Select((p, i) => (p, i))) p.Write(writer.CreateChunk("param_input", i));
            foreach (var (p, i) in Params.Output.Select((p, i) => (p, i))) p.Write(writer.CreateChunk("param_output", i));
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            for (int i = 0; i < Params.Input.Count; i++) { var c = reader.FindChunk("param_input", i); if (c != null) Params.Input[i].Read(c); }
            for (int i = 0; i < Params.Output.Count; i++) { var c = reader.FindChunk("param_output", i); if (c != null) Params.Output[i].Read(c); }
            return base.Read(reader);
        }

        public abstract partial class GH_ParamManager
        {
            protected readonly GH_Component owner;
            protected GH_ParamManager(GH_Component owner) { this.owner = owner; }
            protected abstract List<IGH_Param> List { get; }
            public IGH_Param this[int index] => List[index];

            public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
            {
                param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
                List.Add(param);
                return List.Count - 1;
            }
            public void AddParameter(IGH_Param param) => List.Add(param);

            protected int Add<P, G>(string name, string nickname, string description, GH_ParamAccess access, object[] defaults)
                where P : GH_PersistentParam<G>, new() where G : class, IGH_Goo
            {
                var param = new P();
                if (defaults != null && defaults.Length > 0) param.SetPersistentData(defaults);
                return AddParameter(param, name, nickname, description, access);
            }
            public int AddTextParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_String, GH_String>(n, k, d, a, null);
            public int AddTextParameter(string n, string k, string d, GH_ParamAccess a, string v) => Add<Param_String, GH_String>(n, k, d, a, new object[] { v });
            public int AddIntegerParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_Integer, GH_Integer>(n, k, d, a, null);
            public int AddIntegerParameter(string n, string k, string d, GH_ParamAccess a, int v) => Add<Param_Integer, GH_Integer>(n, k, d, a, new object[] { v });
            public int AddBooleanParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_Boolean, GH_Boolean>(n, k, d, a, null);
            public int AddBooleanParameter(string n, string k, string d, GH_ParamAccess a, bool v) => Add<Param_Boolean, GH_Boolean>(n, k, d, a, new object[] { v });
            public int AddPointParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_Point, GH_Point>(n, k, d, a, null);
            public int AddCurveParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_Curve, GH_Curve>(n, k, d, a, null);
            public int AddBrepParameter(string n, string k, string d, GH_ParamAccess a) => Add<Param_Brep, GH_Brep>(n, k, d, a, null);
            public int AddGenericParameter(string n, string k, string d, GH_ParamAccess a) => AddParameter(new Param_GenericObject(), n, k, d, a);
        }

        public partial class GH_InputParamManager : GH_ParamManager
        {
            public GH_InputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => owner.Params.Input;
        }

        public partial class GH_OutputParamManager : GH_ParamManager
        {
            public GH_OutputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => owner.Params.Output;
        }
    }

    public partial class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        public GH_ComponentParamServer(IGH_Component owner) { Owner = owner; }

        public IGH_Component Owner { get; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        public event EventHandler<GH_ParamServerEventArgs> ParameterChanged;

        public int IndexOfInputParam(string name) => Input.FindIndex(p => p.Name == name);
        public int IndexOfOutputParam(string name) => Output.FindIndex(p => p.Name == name);

        internal void Attach(IGH_Param param)
        {
            param.Attributes = new GH_LinkedParamAttributes(param, Owner.Attributes);
            param.ObjectChanged -= OnParamChanged;
            param.ObjectChanged += OnParamChanged;
        }
        void OnParamChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            var param = (IGH_Param)sender;
            ParameterChanged?.Invoke(this, new GH_ParamServerEventArgs(param, Input.Contains(param) ? GH_ParameterSide.Input : GH_ParameterSide.Output, e));
        }

        public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);
        public bool RegisterInputParam(IGH_Param param, int index) { Input.Insert(Math.Min(index, Input.Count), param); Attach(param); return true; }
        public bool RegisterOutputParam(IGH_Param param) => RegisterOutputParam(param, Output.Count);
        public bool RegisterOutputParam(IGH_Param param, int index) { Output.Insert(Math.Min(index, Output.Count), param); Attach(param); return true; }
        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);
        public bool UnregisterInputParameter(IGH_Param param, bool isolate)
        {
            if (isolate) param.RemoveAllSources();
            param.ObjectChanged -= OnParamChanged;
            return Input.Remove(param);
        }
        public bool UnregisterOutputParameter(IGH_Param param) => UnregisterOutputParameter(param, true);
        public bool UnregisterOutputParameter(IGH_Param param, bool isolate)
        {
            if (isolate) foreach (var r in param.Recipients.ToList()) r.RemoveSource(param);
            param.ObjectChanged -= OnParamChanged;
            return Output.Remove(param);
        }
        public void OnParametersChanged() { }

        /// <summary>The first character of the candidates that no parameter has as its nickname.</summary>
        public static string InventUniqueNickname(string candidates, IList<IGH_Param> existing)
        {
            foreach (var c in candidates)
                if (!existing.Any(p => p.NickName == c.ToString())) return c.ToString();
            for (int i = 1; ; i++)
                foreach (var c in candidates)
                    if (!existing.Any(p => p.NickName == c.ToString() + i)) return c.ToString() + i;
        }

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>An object that takes the text a user types after its name in the editor's search box.</summary>
    public interface IGH_InitCodeAware
    {
        void SetInitCode(string code);
    }
}
