// Stand-in for the node editor's model content: GH_InstanceReference, a block instance (a definition placed by a transform).
using System;
using System.Linq;
using Grasshopper.Rhinoceros.Model;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A block instance: its value is the transform that places the definition.</summary>
    public partial class GH_InstanceReference : GH_GeometricGoo<Transform>
    {
        public GH_InstanceReference() : base(Rhino.Geometry.Transform.Identity) { }
        public GH_InstanceReference(Transform xform) : base(xform) { }
        public GH_InstanceReference(Transform xform, ModelInstanceDefinition definition) : base(xform) { InstanceDefinition = definition; }

        public ModelInstanceDefinition InstanceDefinition { get; set; }
        public Transform ModelTransform { get => m_value; set => m_value = value; }

        public override bool IsValid => InstanceDefinition != null && m_value.IsValid;
        public override string IsValidWhyNot => InstanceDefinition is null ? "Block Instance has no definition" : m_value.IsValid ? string.Empty : "Block Instance transform is not valid";
        public override string TypeName => "Block Instance";

        public GH_InstanceReference DuplicateInstanceReference() => new GH_InstanceReference(m_value, InstanceDefinition) { ReferenceID = ReferenceID };
        public override IGH_GeometricGoo DuplicateGeometry() => DuplicateInstanceReference();

        public override IGH_GeometricGoo Transform(Transform xform) => new GH_InstanceReference(xform * m_value, InstanceDefinition);

        /// <summary>The box of the definition's objects, placed by this instance and the given transform.</summary>
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            var box = BoundingBox.Empty;
            foreach (var obj in InstanceDefinition?.Objects ?? Array.Empty<ModelObject>())
                if (obj?.Geometry != null) box.Union(obj.Geometry.GetBoundingBox(xform * m_value));
            return box;
        }

        /// <summary>Adds the definition to the document where missing, then an instance of it.</summary>
        public override bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            var index = InstanceDefinition?.ToInstanceDefinitionIndex(doc) ?? -1;
            if (index < 0) return false;
            obj_guid = doc.Objects.AddInstanceObject(index, m_value, att);
            return obj_guid != Guid.Empty;
        }

        /// <summary>Draws the definition's objects where this instance places them.</summary>
        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            foreach (var obj in InstanceDefinition?.Objects ?? Array.Empty<ModelObject>())
                (obj?.Geometry?.Transform(m_value) as IGH_PreviewData)?.DrawViewportWires(args);
        }

        public override bool CastFrom(object source)
        {
            if (source is GH_InstanceReference other) { m_value = other.m_value; InstanceDefinition = other.InstanceDefinition; return true; }
            if (source is ModelInstanceDefinition definition) { m_value = Rhino.Geometry.Transform.Identity; InstanceDefinition = definition; return true; }
            return base.CastFrom(source);
        }

        public override string ToString()
        {
            var origin = Point3d.Origin;
            origin.Transform(m_value);
            return $"Block Instance of {InstanceDefinition?.Name.ToString() ?? "<none>"} at {origin}";
        }
    }
}
