// Stand-in for the CAD host's SDK: the arguments of the document's table events.
using System;

namespace Rhino.DocObjects.Tables
{
    public enum LayerTableEventType { Added, Deleted, Undeleted, Modified, Sorted, Current }

    public enum LinetypeTableEventType { Added, Deleted, Undeleted, Modified }

    public enum GroupTableEventType { Added, Deleted, Undeleted, Modified }

    public enum InstanceDefinitionTableEventType { Added, Deleted, Undeleted, Modified }

    public enum MaterialTableEventType { Added, Deleted, Undeleted, Modified }

    public partial class LayerTableEventArgs : EventArgs
    {
        internal LayerTableEventArgs(RhinoDoc document, LayerTableEventType type, int index, Layer oldState, Layer newState)
        {
            Document = document; EventType = type; LayerIndex = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public LayerTableEventType EventType { get; }
        public int LayerIndex { get; }
        public Layer OldState { get; }
        public Layer NewState { get; }
    }

    public partial class LinetypeTableEventArgs : EventArgs
    {
        internal LinetypeTableEventArgs(RhinoDoc document, LinetypeTableEventType type, int index, Linetype oldState, Linetype newState)
        {
            Document = document; EventType = type; LinetypeIndex = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public LinetypeTableEventType EventType { get; }
        public int LinetypeIndex { get; }
        public Linetype OldState { get; }
        public Linetype NewState { get; }
    }

    public partial class GroupTableEventArgs : EventArgs
    {
        internal GroupTableEventArgs(RhinoDoc document, GroupTableEventType type, int index, Group oldState, Group newState)
        {
            Document = document; EventType = type; GroupIndex = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public GroupTableEventType EventType { get; }
        public int GroupIndex { get; }
        public Group OldState { get; }
        public Group NewState { get; }
    }

    public partial class InstanceDefinitionTableEventArgs : EventArgs
    {
        internal InstanceDefinitionTableEventArgs(RhinoDoc document, InstanceDefinitionTableEventType type, int index, InstanceDefinition oldState, InstanceDefinition newState)
        {
            Document = document; EventType = type; InstanceDefinitionIndex = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public InstanceDefinitionTableEventType EventType { get; }
        public int InstanceDefinitionIndex { get; }
        public InstanceDefinition OldState { get; }
        public InstanceDefinition NewState { get; }
    }

    public partial class MaterialTableEventArgs : EventArgs
    {
        internal MaterialTableEventArgs(RhinoDoc document, MaterialTableEventType type, int index, Material oldState)
        {
            Document = document; EventType = type; Index = index; OldSettings = oldState;
        }

        public RhinoDoc Document { get; }
        public MaterialTableEventType EventType { get; }
        public int Index { get; }
        public Material OldSettings { get; }
    }
}
