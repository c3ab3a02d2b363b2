// Stand-in for the node editor's components and objects: search keywords, baking without attributes, a colour input with a default.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_DocumentObject
    {
        /// <summary>Extra words the editor's search finds the object by.</summary>
        public virtual IEnumerable<string> Keywords => Enumerable.Empty<string>();
    }

    public abstract partial class GH_Component
    {
        /// <summary>Bakes with the document's default attributes.</summary>
        public virtual void BakeGeometry(Rhino.RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        public abstract partial class GH_ParamManager
        {
            public int AddColourParameter(string n, string k, string d, GH_ParamAccess a, Color v) => Add<Param_Colour, GH_Colour>(n, k, d, a, new object[] { v });
        }
    }

    /// <summary>The editor's geometry bakes with its id passed by reference; here that forwards to the out form.</summary>
    public static partial class GH_BakeAwareDataExtensions
    {
        public static bool BakeGeometry(this IGH_BakeAwareData data, Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, ref Guid obj_guid)
        {
            var ok = data.BakeGeometry(doc, att, out var id);
            obj_guid = id;
            return ok;
        }
    }
}
