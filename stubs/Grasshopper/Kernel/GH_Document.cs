// Stand-in for the node editor's document: its objects, the solution, scheduled solutions, undo.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial class GH_SolutionEventArgs : EventArgs
    {
        public GH_SolutionEventArgs(GH_Document document) { Document = document; }
        public GH_Document Document { get; }
    }

    public partial class GH_UndoServer
    {
        readonly List<string> records = new List<string>();
        public bool IsUndoing { get; internal set; }
        public bool IsRedoing { get; internal set; }
        /// <summary>
        /// Only the name is kept in this stub, so nothing recorded here can be undone, unlike
        /// Grasshopper, whose undo server stores records with the actions that reverse a change.
        /// </summary>
        public void RecordEvent(string name) => records.Add(name);
        public void MergeRecords(int count) { }
    }

    public partial class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document document);

        readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();
        readonly List<GH_ScheduleDelegate> scheduled = new List<GH_ScheduleDelegate>();
        bool solving, pending;

        public Guid DocumentID { get; } = Guid.NewGuid();
        public string FilePath { get; set; }
        public bool Enabled { get; set; } = true;
        public GH_UndoServer UndoServer { get; } = new GH_UndoServer();
        public GH_ProcessStep SolutionState { get; private set; }
        public Rhino.RhinoDoc RhinoDocument { get; set; }

        public event EventHandler<GH_SolutionEventArgs> SolutionStart;
        public event EventHandler<GH_SolutionEventArgs> SolutionEnd;

        /// <summary>
        /// This always gives false in this stub, whereas Grasshopper checks whether the Escape key
        /// is held so that a long solution can be stopped.
        /// </summary>
        public static bool IsEscapeKeyDown() => false;
        /// <summary>
        /// This does nothing here, so a running solution always goes on to the end, unlike
        /// Grasshopper, where this request aborts the solution in progress.
        /// </summary>
        public void RequestAbortSolution() { }

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (obj is GH_DocumentObject o) o.document = this;
            objects.Add(obj);
            (obj as IGH_VariableParameterComponent)?.VariableParameterMaintenance();
            obj.AddedToDocument(this);
            if (update) NewSolution(false);
            return true;
        }

        public void NewSolution(bool expireAllObjects) => NewSolution(expireAllObjects, GH_SolutionMode.Default);

        /// <summary>
        /// Solves every expired object in the order they were added (wires only run from earlier to
        /// later objects), then runs the solutions scheduled meanwhile, as the editor's timer would.
        /// </summary>
        public void NewSolution(bool expireAllObjects, GH_SolutionMode mode)
        {
            if (expireAllObjects)
                foreach (var obj in objects.OfType<IGH_ActiveObject>()) obj.ClearData();
            if (solving) { pending = true; return; }
            var rounds = 0;
            do
            {
                pending = false;
                solving = true;
                SolutionState = GH_ProcessStep.Process;
                try
                {
                    SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
                    foreach (var obj in objects.OfType<IGH_ActiveObject>().ToList())
                        if (obj.Phase != GH_SolutionPhase.Computed) obj.ComputeData();
                }
                finally
                {
                    solving = false;
                    SolutionState = GH_ProcessStep.Idle;
                }
                SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
                var due = scheduled.ToList();
                scheduled.Clear();
                foreach (var callback in due) callback?.Invoke(this);
                if (due.Count > 0) pending = true;
            }
            while (pending && ++rounds < 20);
        }

        /// <summary>Schedules a solution; a delay of int.MaxValue milliseconds means never.</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            if (delay == int.MaxValue) return;
            // Apart from int.MaxValue, the delay is ignored in this stub: the callback is queued
            // and, outside a solution, solved at once, whereas Grasshopper waits out the delay on
            // a timer before solving.
            scheduled.Add(callback);
            if (!solving) NewSolution(false);
        }
    }

    public abstract partial class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string Version => null;
        public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
    }

    /// <summary>Watches one file and calls back when it changes.</summary>
    public sealed partial class GH_FileWatcher : IDisposable
    {
        public delegate void FileChangedSimple(GH_FileWatcher sender, string filename, WatcherChangeTypes change);

        FileSystemWatcher watcher;
        readonly FileChangedSimple callback;

        GH_FileWatcher(string path, GH_FileWatcherEvents events, FileChangedSimple callback)
        {
            Path = path;
            this.callback = callback;
            var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            watcher = new FileSystemWatcher(folder, System.IO.Path.GetFileName(path));
            if ((events & GH_FileWatcherEvents.Changed) != 0) watcher.Changed += (s, e) => Raise(e);
            if ((events & GH_FileWatcherEvents.Created) != 0) watcher.Created += (s, e) => Raise(e);
            if ((events & GH_FileWatcherEvents.Deleted) != 0) watcher.Deleted += (s, e) => Raise(e);
            if ((events & GH_FileWatcherEvents.Renamed) != 0) watcher.Renamed += (s, e) => Raise(e);
        }

        public static GH_FileWatcher CreateFileWatcher(string path, GH_FileWatcherEvents events, FileChangedSimple callback)
            => new GH_FileWatcher(path, events, callback);

        public string Path { get; }
        /// <summary>
        /// This is only stored: Raise calls back on whichever thread the FileSystemWatcher uses,
        /// unlike Grasshopper, which moves the callback to the UI thread when this is set.
        /// </summary>
        public bool InvokeOnDefaultThread { get; set; }
        public bool Active { get => watcher?.EnableRaisingEvents ?? false; set { if (watcher != null) watcher.EnableRaisingEvents = value; } }

        void Raise(FileSystemEventArgs e) => callback?.Invoke(this, e.FullPath, e.ChangeType);

        public void Dispose()
        {
            watcher?.Dispose();
            watcher = null;
        }
    }

    public static partial class GH_FilePathUtils
    {
        public static IEqualityComparer<string> PathComparer => StringComparer.Ordinal;
        public static bool IsFullyQualifiedPath(string path) => !string.IsNullOrEmpty(path) && System.IO.Path.IsPathRooted(path);
    }
}
