// Stand-in for the CAD host's SDK: commands, which never run here, and the undo events of the document.
using System;

namespace Rhino.Commands
{
    public partial class UndoRedoEventArgs : EventArgs
    {
        public UndoRedoEventArgs(uint undoSerialNumber, bool isBeforeEndRecording, bool isEndRecording)
        {
            UndoSerialNumber = undoSerialNumber; IsBeforeEndRecording = isBeforeEndRecording; IsEndRecording = isEndRecording;
        }

        public uint UndoSerialNumber { get; }
        public bool IsBeforeEndRecording { get; }
        public bool IsEndRecording { get; }
    }

    public abstract partial class Command
    {
        public virtual Guid Id => GetType().GUID;
        public abstract string EnglishName { get; }

        /// <summary>The ids of the commands running, innermost last; null when none runs, as always here.</summary>
        public static Guid[] GetCommandStack() => null;

        public static event EventHandler<UndoRedoEventArgs> UndoRedo;

        internal static void OnUndoRedo(RhinoDoc doc, UndoRedoEventArgs e) => UndoRedo?.Invoke(doc, e);
    }
}
