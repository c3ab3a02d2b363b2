// Stand-in for the CAD host's SDK: an object in the document's object table, and its kinds by geometry.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public partial class RhinoObject : ModelComponent
    {
        ObjectAttributes attributes = new ObjectAttributes();
        bool selected;

        internal RhinoObject(GeometryBase geometry) { Geometry = geometry; }

        // Picks the object kind of a piece of geometry.
        internal static RhinoObject Create(GeometryBase geometry)
        {
            switch (geometry)
            {
                case Point _: return new PointObject(geometry);
                case Curve _: return new CurveObject(geometry);
                case Brep _: return new BrepObject(geometry);
                case Mesh _: return new MeshObject(geometry);
                case PointCloud _: return new PointCloudObject(geometry);
                default: return new RhinoObject(geometry);
            }
        }

        public GeometryBase Geometry { get; internal set; }

        public virtual ObjectType ObjectType => Geometry?.ObjectType ?? ObjectType.None;

        public override string Name
        {
            get => attributes.Name;
            set => attributes.Name = value;
        }

        // The live attributes; CommitChanges stores edits made to them in the document.
        public ObjectAttributes Attributes
        {
            get => attributes;
            set => attributes = value?.Duplicate() ?? new ObjectAttributes();
        }

        internal ObjectAttributes CommittedAttributes { get; set; }

        public bool IsInstanceDefinitionGeometry { get; internal set; }

        public bool IsHidden => !attributes.Visible || attributes.Mode == ObjectMode.Hidden;

        public bool IsLocked => attributes.Mode == ObjectMode.Locked;

        public bool IsNormal => attributes.Mode == ObjectMode.Normal && attributes.Visible;

        public bool Visible => !IsHidden;

        public uint RuntimeSerialNumber { get; internal set; }

        // 0 when not selected, 2 when the whole object is selected.
        public int IsSelected(bool checkSubObjects) => selected ? 2 : 0;

        public int Select(bool on)
        {
            if (IsDeleted || (on && (IsHidden || IsLocked)))
                return 0;
            selected = on;
            return on ? 1 : 0;
        }

        // Stores edits to Attributes in the document, raising its attribute event.
        public bool CommitChanges() => Document?.Objects.ModifyAttributes(this, attributes, false) ?? false;

        public override string ToString() => $"{ObjectType} {Id}";
    }

    public partial class PointObject : RhinoObject
    {
        internal PointObject(GeometryBase geometry) : base(geometry) { }
    }

    public partial class CurveObject : RhinoObject
    {
        internal CurveObject(GeometryBase geometry) : base(geometry) { }
    }

    public partial class BrepObject : RhinoObject
    {
        internal BrepObject(GeometryBase geometry) : base(geometry) { }
    }

    public partial class MeshObject : RhinoObject
    {
        internal MeshObject(GeometryBase geometry) : base(geometry) { }
    }

    public partial class PointCloudObject : RhinoObject
    {
        internal PointCloudObject(GeometryBase geometry) : base(geometry) { }
    }

    // A block instance: a definition placed by a transform; it has no geometry of its own.
    public partial class InstanceObject : RhinoObject
    {
        internal InstanceObject(InstanceDefinition definition, Transform xform) : base(null)
        {
            InstanceDefinition = definition;
            InstanceXform = xform;
        }

        public InstanceDefinition InstanceDefinition { get; internal set; }

        public Transform InstanceXform { get; internal set; }

        public override ObjectType ObjectType => ObjectType.InstanceReference;

        public override string ToString() => $"{ObjectType} {InstanceDefinition?.Name} {Id}";
    }
}
