// Stand-in for the CAD host's SDK: enumerations of document objects and their attributes.
namespace Rhino.DocObjects
{
    public enum ActiveSpace
    {
        None = 0,
        ModelSpace = 1,
        PageSpace = 2,
    }

    public enum ObjectMode
    {
        Normal = 0,
        Hidden = 1,
        Locked = 2,
    }

    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1,
        ColorFromMaterial = 2,
        ColorFromParent = 3,
    }

    public enum ObjectLinetypeSource
    {
        LinetypeFromLayer = 0,
        LinetypeFromObject = 1,
        LinetypeFromParent = 2,
    }

    public enum ObjectPlotColorSource
    {
        PlotColorFromLayer = 0,
        PlotColorFromObject = 1,
        PlotColorFromDisplay = 2,
        PlotColorFromParent = 3,
    }

    public enum ObjectPlotWeightSource
    {
        PlotWeightFromLayer = 0,
        PlotWeightFromObject = 1,
        PlotWeightFromParent = 2,
    }

    public enum ObjectMaterialSource
    {
        MaterialFromLayer = 0,
        MaterialFromObject = 1,
        MaterialFromParent = 2,
    }

    public enum EarthCoordinateSystem
    {
        Unset = 0,
        GroundLevel = 1,
        MeanSeaLevel = 2,
        CenterOfEarth = 3,
        Wgs84 = 4,
        Egm2008 = 5,
    }

    // Ordered from most to least self-contained: the plug-in compares these with < and >.
    public enum InstanceDefinitionUpdateType
    {
        /// <summary>
        /// Numbered from 0 here, unlike RhinoCommon, where an obsolete Static is 0 and Embedded is
        /// 1; the order, and so any comparison with &lt; and &gt;, is the same, but the integer
        /// values differ.
        /// </summary>
        Embedded = 0,
        LinkedAndEmbedded = 1,
        Linked = 2,
    }
}
