// Stand-in for the CAD host's SDK: the arguments of the document's object events.
using System;

namespace Rhino.DocObjects
{
    public partial class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }

        public RhinoObject TheObject { get; }
        public Guid ObjectId => TheObject.Id;
    }

    public partial class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(RhinoObject oldObject, RhinoObject newObject)
        {
            OldRhinoObject = oldObject;
            NewRhinoObject = newObject;
        }

        public RhinoObject OldRhinoObject { get; }
        public RhinoObject NewRhinoObject { get; }
        public Guid ObjectId => NewRhinoObject.Id;
    }

    public partial class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        internal RhinoModifyObjectAttributesEventArgs(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes)
        {
            RhinoObject = obj;
            OldAttributes = oldAttributes;
            NewAttributes = newAttributes;
        }

        public RhinoObject RhinoObject { get; }
        public ObjectAttributes OldAttributes { get; }
        public ObjectAttributes NewAttributes { get; }
        public RhinoDoc Document => RhinoObject.Document;
    }
}
