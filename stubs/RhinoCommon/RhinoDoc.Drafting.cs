// Stand-in for the CAD host's SDK: the document's drafting part: its hatch pattern table, the standard linetypes and
// patterns of a new model, and the drafting scale settings, each change kept in an undo record.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        readonly List<KeyValuePair<uint, Action>> undoSteps = new List<KeyValuePair<uint, Action>>();
        bool modelSpaceAnnotationScaling = true, layoutSpaceAnnotationScaling = true, modelSpaceHatchScaling;
        double modelSpaceHatchScale = 1.0;

        public HatchPatternTable HatchPatterns { get; private set; }

        // A new model's linetypes after the built-in Continuous, and its hatch patterns.
        void AddDraftingDefaults()
        {
            HatchPatterns = new HatchPatternTable(this);
            foreach (var pattern in HatchPattern.Defaults.All) HatchPatterns.AddItem(pattern);
            foreach (var linetype in Linetype.Defaults.All) Linetypes.AddItem(linetype);
        }

        public bool ModelSpaceAnnotationScalingEnabled { get => modelSpaceAnnotationScaling; set => SetSetting(modelSpaceAnnotationScaling, value, v => modelSpaceAnnotationScaling = v); }
        public bool LayoutSpaceAnnotationScalingEnabled { get => layoutSpaceAnnotationScaling; set => SetSetting(layoutSpaceAnnotationScaling, value, v => layoutSpaceAnnotationScaling = v); }
        public bool ModelSpaceHatchScalingEnabled { get => modelSpaceHatchScaling; set => SetSetting(modelSpaceHatchScaling, value, v => modelSpaceHatchScaling = v); }
        public double ModelSpaceHatchScale { get => modelSpaceHatchScale; set => SetSetting(modelSpaceHatchScale, value, v => modelSpaceHatchScale = v); }

        // A changed setting is kept, with what restores it, in the open undo record, or in a record of its own.
        internal void SetSetting<T>(T old, T value, Action<T> set)
        {
            if (EqualityComparer<T>.Default.Equals(old, value)) return;
            undoSteps.Add(new KeyValuePair<uint, Action>(openUndoRecords.Count > 0 ? openUndoRecords[openUndoRecords.Count - 1] : ++undoSerialNumbers, () => set(old)));
            set(value);
        }

        /// <summary>Restores what the last undo record changed; false when there is nothing to undo.</summary>
        public bool Undo()
        {
            if (undoSteps.Count == 0) return false;
            var record = undoSteps[undoSteps.Count - 1].Key;
            UndoActive = true;
            try
            {
                for (int i = undoSteps.Count - 1; i >= 0 && undoSteps[i].Key == record; i--)
                {
                    var step = undoSteps[i].Value;
                    undoSteps.RemoveAt(i);
                    step();
                }
            }
            finally { UndoActive = false; }
            return true;
        }

        public static event EventHandler<HatchPatternTableEventArgs> HatchPatternTableEvent;
        internal static void RaiseHatchPatternTableEvent(HatchPatternTableEventArgs e) => HatchPatternTableEvent?.Invoke(e.Document, e);
    }
}
