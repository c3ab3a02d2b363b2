// Stand-in for the node editor's active objects and document: the top-level object, expiry triggers, the model reference table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_ActiveObject
    {
        readonly HashSet<IGH_DocumentObject> expirationTriggers = new HashSet<IGH_DocumentObject>();

        /// <summary>The object on the canvas this one belongs to: a component for its parameters, else itself.</summary>
        public GH_ActiveObject TopLevelObject => Attributes?.GetTopLevel?.DocObject as GH_ActiveObject ?? this;

        public void ExpireTopSolution(bool recompute) => TopLevelObject.ExpireSolution(recompute);

        /// <summary>Notes an object that expired this one during a solution; false when it was noted already.</summary>
        public bool AddRuntimeExpirationTrigger(IGH_DocumentObject trigger) => trigger != null && expirationTriggers.Add(trigger);

        /// <summary>Tells the document which model ids this object's data comes from.</summary>
        public virtual void RegisterRemoteIDs(GH_GuidTable table) { }
    }

    /// <summary>Model ids and the objects whose data refers to them.</summary>
    public partial class GH_GuidTable
    {
        readonly Dictionary<Guid, List<IGH_DocumentObject>> table = new Dictionary<Guid, List<IGH_DocumentObject>>();

        public void Add(Guid id, IGH_DocumentObject obj)
        {
            if (!table.TryGetValue(id, out var list)) table[id] = list = new List<IGH_DocumentObject>();
            if (!list.Contains(obj)) list.Add(obj);
        }
    }

    public partial class GH_Document
    {
        GH_GuidTable referenceTable;

        /// <summary>1 while a solution runs, else 0 (solutions here do not nest).</summary>
        public int SolutionDepth => solving ? 1 : 0;

        public void ClearReferenceTable() => referenceTable = null;
    }
}
