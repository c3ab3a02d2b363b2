// Stand-in for the CAD host's SDK: a document layer.
using System;
using System.Drawing;

namespace Rhino.DocObjects
{
    public partial class Layer : ModelComponent
    {
        public const string PathSeparator = "::";

        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Color PlotColor { get; set; } = Color.Black;
        public double PlotWeight { get; set; }
        public int LinetypeIndex { get; set; } = -1;
        public int RenderMaterialIndex { get; set; } = -1;
        public bool IsVisible { get; set; } = true;
        public bool IsLocked { get; set; }
        public bool IsExpanded { get; set; } = true;
        public bool ModelIsVisible { get; set; } = true;
        public bool PerViewportIsVisibleInNewDetails { get; set; } = true;
        public bool IsReferenceParentLayer { get; internal set; }

        // The names of the parent layers and this one, joined by "::".
        public string FullPath
        {
            get
            {
                var parent = ParentLayerId == Guid.Empty ? null : Document?.Layers.FindId(ParentLayerId);
                return parent is null ? Name : parent.FullPath + PathSeparator + Name;
            }
        }

        public Layer Duplicate() => DuplicateComponent<Layer>();

        // Copies every setting but identity (id, index, document) from another layer.
        internal void CopySettingsFrom(Layer other)
        {
            Name = other.Name;
            ParentLayerId = other.ParentLayerId;
            Color = other.Color;
            PlotColor = other.PlotColor;
            PlotWeight = other.PlotWeight;
            LinetypeIndex = other.LinetypeIndex;
            RenderMaterialIndex = other.RenderMaterialIndex;
            IsVisible = other.IsVisible;
            IsLocked = other.IsLocked;
            IsExpanded = other.IsExpanded;
            ModelIsVisible = other.ModelIsVisible;
            PerViewportIsVisibleInNewDetails = other.PerViewportIsVisibleInNewDetails;
        }

        public override string ToString() => FullPath ?? base.ToString();
    }
}
