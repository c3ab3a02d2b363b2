// Stand-in for the node editor's wrapper of any geometry that has no goo of its own.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_GeometricGooWrapper : GH_GeometricGoo<GeometryBase>
    {
        public GH_GeometricGooWrapper() { }

        public override string TypeName => m_value?.ObjectType.ToString() ?? "Geometry";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_GeometricGooWrapper { m_value = m_value?.Duplicate(), ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Geometry";

        /// <summary>Takes geometry, the geometry of another goo, or anything GH_Convert turns into geometry.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is GeometryBase geometry) { m_value = geometry; return true; }
            if (source is Point3d point) { m_value = new Point(point); return true; }
            return GH_Convert.TryConvert(source, out m_value);
        }
    }
}
