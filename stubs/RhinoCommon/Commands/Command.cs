// Stand-in for the CAD host's SDK: commands, which never run here, so no command's undo record ends either.
using System;

namespace Rhino.Commands
{
    public partial class UndoRedoEventArgs : EventArgs
    {
        public bool IsBeforeEndRecording { get; }
        public bool IsEndRecording { get; }
    }

    public abstract partial class Command
    {
        public virtual Guid Id => GetType().GUID;

        /// <summary>The ids of the commands running, innermost last; null when none runs, as always here.</summary>
        public static Guid[] GetCommandStack() => null;

        /// <summary>Raised around the end of a command's undo record; no command runs here.</summary>
        public static event EventHandler<UndoRedoEventArgs> UndoRedo;
    }
}
