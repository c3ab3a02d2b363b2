// Stand-in for the node editor's application state: the object icons it serves, its stock icons
// and its main window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static partial class Instances
    {
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();

        /// <summary>The stock bake icon: blank, as icons are here.</summary>
        public static Bitmap BakeIcon24 => new Bitmap(24, 24);

        /// <summary>The editor's main window, owner of its dialogs; none here.</summary>
        public static IWin32Window DocumentEditor { get; set; }
    }

    /// <summary>The editor's own objects, served by component id.</summary>
    public partial class GH_ComponentServer
    {
        readonly Dictionary<Guid, Bitmap> icons = new Dictionary<Guid, Bitmap>();

        /// <summary>The icon of the object with that component id, or null when no loaded object has it.</summary>
        public Bitmap EmitObjectIcon(Guid id)
        {
            lock (icons)
            {
                if (icons.TryGetValue(id, out var known)) return known;
                Bitmap icon = null;
                foreach (var type in typeof(GH_ComponentServer).Assembly.GetExportedTypes().Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    IGH_DocumentObject obj;
                    try { obj = (IGH_DocumentObject)Activator.CreateInstance(type); } catch { continue; }
                    if (obj.ComponentGuid != id) continue;
                    icon = obj.Icon_24x24;
                    break;
                }
                icons[id] = icon;
                return icon;
            }
        }
    }
}
