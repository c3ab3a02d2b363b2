// Stand-in for the node editor's application settings.
using System;

namespace Grasshopper
{
    public static partial class CentralSettings
    {
        static bool canvasFullNames;

        /// <summary>Whether the canvas shows parameters by their full names rather than nicknames.</summary>
        public static bool CanvasFullNames
        {
            get => canvasFullNames;
            set { if (canvasFullNames == value) return; canvasFullNames = value; CanvasFullNamesChanged?.Invoke(); }
        }
        public static event Action CanvasFullNamesChanged;
    }
}
