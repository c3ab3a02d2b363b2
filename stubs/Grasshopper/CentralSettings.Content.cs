// Stand-in for the node editor's application settings: how prudish icons are, and whether a solution records undo.
using System;

namespace Grasshopper
{
    /// <summary>How much the editor hides icons some users may find offensive; ordered from none to the most.</summary>
    public enum GH_PruderyFilter { None, Light, Heavy }

    public static partial class CentralSettings
    {
        static GH_PruderyFilter pruderyLevel = GH_PruderyFilter.None;

        public static GH_PruderyFilter PruderyLevel
        {
            get => pruderyLevel;
            set { if (pruderyLevel == value) return; pruderyLevel = value; PruderyLevelChanged?.Invoke(); }
        }
        public static event Action PruderyLevelChanged;

        /// <summary>Whether document changes made during a solution are wrapped in an undo record.</summary>
        public static bool CreateSolutionUndoRecord { get; set; } = true;
    }
}
