// Stand-in for the CAD host's SDK: the document's light table and its event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public enum LightTableEventType { Added }

    public partial class LightTableEventArgs : EventArgs
    {
        internal LightTableEventArgs(RhinoDoc document, LightTableEventType type, LightObject newState) { Document = document; EventType = type; NewState = newState; }

        public RhinoDoc Document { get; }
        public LightTableEventType EventType { get; }
        public LightObject NewState { get; }
    }

    /// <summary>The document's lights, deleted ones included (indices never move).</summary>
    public partial class LightTable : IEnumerable<LightObject>
    {
        readonly List<LightObject> lights = new List<LightObject>();

        internal LightTable(RhinoDoc document) { Document = document; }

        public RhinoDoc Document { get; }
        public LightObject this[int index] => index >= 0 && index < lights.Count ? lights[index] : null;

        /// <summary>Adds a copy of the light as a light object; its index, or -1.</summary>
        public int Add(Light light, ObjectAttributes attributes)
        {
            if (light is null || !light.IsValid) return -1;
            var obj = new LightObject((Light)light.Duplicate());
            Document.Objects.AddLight(obj, attributes);
            lights.Add(obj);
            RhinoDoc.RaiseLightTableEvent(new LightTableEventArgs(Document, LightTableEventType.Added, obj));
            return lights.Count - 1;
        }

        public IEnumerator<LightObject> GetEnumerator() => lights.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
