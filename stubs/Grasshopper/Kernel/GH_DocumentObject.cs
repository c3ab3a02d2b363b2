// Stand-in for the node editor's document objects: identity, menus, runtime messages, expiry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public partial class GH_ObjectChangedEventArgs : EventArgs
    {
        public GH_ObjectChangedEventArgs(GH_ObjectEventType type) { Type = type; }
        public GH_ObjectEventType Type { get; }
    }

    public delegate void ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

    public partial interface IGH_DocumentObject : IGH_InstanceDescription, GH_ISerializable
    {
        Guid ComponentGuid { get; }
        Bitmap Icon_24x24 { get; }
        IGH_Attributes Attributes { get; set; }
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        void AddedToDocument(GH_Document document);
        bool AppendMenuItems(ToolStripDropDown menu);
        event ObjectChangedEventHandler ObjectChanged;
    }

    public abstract partial class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document document;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
            InstanceGuid = Guid.NewGuid();
        }

        public string Name { get; set; }
        public virtual string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; internal set; }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        protected virtual Bitmap Internal_Icon_24x24 => Icon;
        public Bitmap Icon_24x24 => Internal_Icon_24x24;
        /// <summary>
        /// This does nothing in this stub, unlike Grasshopper, which drops the cached icon so that
        /// it is drawn again.
        /// </summary>
        public void DestroyIconCache() { }

        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set => m_attributes = value;
        }
        public abstract void CreateAttributes();

        public virtual GH_Document OnPingDocument() => document ?? (Attributes?.Parent?.DocObject as GH_DocumentObject)?.OnPingDocument();
        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void RemovedFromDocument(GH_Document document) { }
        public virtual void DocumentContextChanged(GH_Document document, GH_DocumentContext context) { }
        public abstract void ExpireSolution(bool recompute);
        public virtual void ExpirePreview(bool redraw) { }

        public event ObjectChangedEventHandler ObjectChanged;
        public void OnObjectChanged(GH_ObjectEventType type) => OnObjectChanged(new GH_ObjectChangedEventArgs(type));
        public virtual void OnObjectChanged(GH_ObjectChangedEventArgs e) => ObjectChanged?.Invoke(this, e);

        public void RecordUndoEvent(string name) => OnPingDocument()?.UndoServer.RecordEvent(name);
        /// <summary>
        /// This does nothing here, so no canvas redraw is requested, unlike Grasshopper, where this
        /// marks the object's display as needing a redraw.
        /// </summary>
        public void OnDisplayExpired(bool redraw) { }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }
        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("Name")) Name = reader.GetString("Name");
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            return true;
        }

        // Menus: the host builds the object's context menu from these, then the user clicks an item.
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, null, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text, icon) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu?.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var item = new ToolStripSeparator();
            menu?.Items.Add(item);
            return item;
        }

        public override string ToString() => $"{Name} ({NickName})";
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        GH_SolutionPhase Phase { get; set; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearData();
        void CollectData();
        void ComputeData();
    }

    public abstract partial class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        /// <summary>
        /// This is only stored in this stub: the document's solution still computes a locked
        /// object, whereas Grasshopper leaves a locked (disabled) object unsolved.
        /// </summary>
        public virtual bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;
        public IEnumerable<KeyValuePair<GH_RuntimeMessageLevel, string>> AllRuntimeMessages => messages;
        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!messages.Any(m => m.Key == level && m.Value == text)) messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }
        public void ClearRuntimeMessages() => messages.Clear();

        public virtual void ClearData()
        {
            ClearRuntimeMessages();
            Phase = GH_SolutionPhase.Blank;
        }
        public virtual void CollectData() { }
        public virtual void ComputeData() { }

        public override void ExpireSolution(bool recompute)
        {
            if (Phase != GH_SolutionPhase.Blank)
            {
                ClearData();
                ExpireDownStreamObjects();
            }
            if (recompute) OnPingDocument()?.NewSolution(false);
        }
        protected virtual void ExpireDownStreamObjects() { }

        public virtual bool IsPreviewCapable => false;
        public virtual bool IsBakeCapable => false;
        /// <summary>
        /// This is only stored here; nothing in this stub reads it to leave the object out of the
        /// viewport preview, as Grasshopper does for a hidden object.
        /// </summary>
        public bool Hidden { get; set; }
    }
}
