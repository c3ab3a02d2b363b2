// Stand-in for the CAD host's SDK: the attributes of a document object (name, layer, colours, groups, user text).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.DocObjects
{
    public partial class ObjectAttributes : Rhino.Runtime.UserStringHolder
    {
        List<int> groups = new List<int>();

        public Guid ObjectId { get; set; }
        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public Guid ViewportId { get; set; }
        public ActiveSpace Space { get; set; } = ActiveSpace.ModelSpace;
        public bool Visible { get; set; } = true;
        public ObjectMode Mode { get; set; } = ObjectMode.Normal;

        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public Color ObjectColor { get; set; } = Color.Black;

        public ObjectPlotColorSource PlotColorSource { get; set; } = ObjectPlotColorSource.PlotColorFromLayer;
        public Color PlotColor { get; set; } = Color.Black;
        public ObjectPlotWeightSource PlotWeightSource { get; set; } = ObjectPlotWeightSource.PlotWeightFromLayer;
        public double PlotWeight { get; set; }

        public ObjectLinetypeSource LinetypeSource { get; set; } = ObjectLinetypeSource.LinetypeFromLayer;
        public int LinetypeIndex { get; set; } = -1;
        public double LinetypePatternScale { get; set; } = 1.0;

        public ObjectMaterialSource MaterialSource { get; set; } = ObjectMaterialSource.MaterialFromLayer;
        public int MaterialIndex { get; set; } = -1;

        public int DisplayOrder { get; set; }
        public int WireDensity { get; set; } = 1;
        public bool CastsShadows { get; set; } = true;
        public bool ReceivesShadows { get; set; } = true;

        /// <summary>The display mode the object is drawn in, by name; null for the viewport's own.</summary>
        public string DisplayModeName { get; set; }
        /// <summary>The object's own render meshing: a preset name and a density from 0 to 1; both null for the document's.</summary>
        public string CustomMeshingName { get; set; }
        public double? CustomMeshingDensity { get; set; }

        public ObjectAttributes Duplicate()
        {
            var copy = CloneWithUserStrings<ObjectAttributes>();
            copy.groups = new List<int>(groups);
            return copy;
        }

        #region groups
        // Null when the object is in no group.
        public int[] GetGroupList() => groups.Count == 0 ? null : groups.ToArray();

        public void AddToGroup(int groupIndex)
        {
            if (groupIndex >= 0 && !groups.Contains(groupIndex))
                groups.Add(groupIndex);
        }
        #endregion
    }
}
