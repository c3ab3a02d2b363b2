// Stand-in for the CAD host's SDK: the document's object table, which raises the document's object events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable : IEnumerable<RhinoObject>
    {
        static uint serialNumbers;
        readonly List<RhinoObject> objects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc document) { Document = document; }

        public RhinoDoc Document { get; }

        internal IEnumerable<RhinoObject> All => objects;

        #region add
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry is null)
                return Guid.Empty;
            var obj = RhinoObject.Create(geometry.Duplicate());
            return AddObject(obj, attributes);
        }

        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => AddObject(new PointObject(new Point(point)), attributes);

        public Guid AddPointCloud(IEnumerable<Point3d> points, ObjectAttributes attributes) => AddObject(new PointCloudObject(new PointCloud(points)), attributes);

        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddLine(Line line, ObjectAttributes attributes) => AddObject(new CurveObject(new LineCurve(line)), attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => AddObject(new CurveObject(new PolylineCurve(new Polyline(points))), attributes);

        public Guid AddMesh(Mesh mesh) => Add(mesh, null);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var definition = Document.InstanceDefinitions[instanceDefinitionIndex];
            if (definition is null || definition.IsDeleted)
                return Guid.Empty;
            return AddObject(new InstanceObject(definition, instanceXform), attributes);
        }

        // Gives the object its id, attributes and document, then raises AddRhinoObject.
        Guid AddObject(RhinoObject obj, ObjectAttributes attributes)
        {
            Register(obj, attributes);
            RhinoDoc.RaiseAddRhinoObject(obj);
            return obj.Id;
        }

        void Register(RhinoObject obj, ObjectAttributes attributes)
        {
            var a = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = Document.Layers.CurrentLayerIndex };
            var id = a.ObjectId;
            if (id == Guid.Empty || objects.Any(x => x.Id == id))
                id = Guid.NewGuid();
            if (Document.Layers.Live(a.LayerIndex) is null)
                a.LayerIndex = Document.Layers.CurrentLayerIndex;
            a.ObjectId = id;
            obj.Id = id;
            obj.Attributes = a;
            obj.CommittedAttributes = a.Duplicate();
            obj.Document = Document;
            obj.RuntimeSerialNumber = ++serialNumbers;
            obj.Index = objects.Count;
            objects.Add(obj);
        }

        // Block definition geometry: stored and owned by the definition, without object events.
        internal RhinoObject AddDefinitionObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            var obj = RhinoObject.Create(geometry.Duplicate());
            Register(obj, attributes);
            obj.IsInstanceDefinitionGeometry = true;
            return obj;
        }

        internal RhinoObject AddDefinitionInstance(InstanceDefinition definition, Transform xform, ObjectAttributes attributes)
        {
            var obj = new InstanceObject(definition, xform);
            Register(obj, attributes);
            obj.IsInstanceDefinitionGeometry = true;
            return obj;
        }

        internal void RemoveDefinitionObjects(IEnumerable<RhinoObject> definitionObjects)
        {
            foreach (var obj in definitionObjects.ToList())
                objects.Remove(obj);
        }
        #endregion

        #region find
        // Live objects only; a deleted object is not found.
        public RhinoObject FindId(Guid id) => objects.FirstOrDefault(x => x.Id == id && !x.IsDeleted);

        public RhinoObject Find(Guid id) => FindId(id);

        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) => objects.Where(settings.Accepts).ToList();

        // Every live model object, hidden and locked ones included.
        public IEnumerator<RhinoObject> GetEnumerator() => GetObjectList(new ObjectEnumeratorSettings { HiddenObjects = true }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion

        #region delete
        public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false);

        // A locked object is kept unless ignoreModes is true.
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
        {
            // The quiet argument is ignored here. In Rhino it only stops error messages from being
            // shown, and this stub shows none.
            if (obj is null || obj.Document != Document || obj.IsDeleted || obj.IsInstanceDefinitionGeometry)
                return false;
            if (!ignoreModes && obj.IsLocked)
                return false;
            obj.Select(false);
            obj.IsDeleted = true;
            RhinoDoc.RaiseDeleteRhinoObject(obj);
            return true;
        }
        #endregion

        #region modify
        // A new object with the same id takes the old one's place; the events come as
        // ReplaceRhinoObject, then DeleteRhinoObject of the old, then AddRhinoObject of the new.
        public bool Replace(Guid objectId, GeometryBase geometry)
        {
            var old = FindId(objectId);
            if (old is null || geometry is null || old.IsInstanceDefinitionGeometry || old is InstanceObject)
                return false;
            var obj = RhinoObject.Create(geometry.Duplicate());
            obj.Id = old.Id;
            obj.Attributes = old.Attributes;
            obj.CommittedAttributes = old.Attributes.Duplicate();
            obj.Document = Document;
            obj.RuntimeSerialNumber = ++serialNumbers;
            obj.Index = old.Index;
            objects[objects.IndexOf(old)] = obj;
            old.IsDeleted = true;
            RhinoDoc.RaiseReplaceRhinoObject(old, obj);
            RhinoDoc.RaiseDeleteRhinoObject(old);
            RhinoDoc.RaiseAddRhinoObject(obj);
            return true;
        }

        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(FindId(objectId), newAttributes, quiet);

        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj is null || newAttributes is null || obj.Document != Document || obj.IsDeleted)
                return false;
            var attributes = newAttributes.Duplicate();
            attributes.ObjectId = obj.Id;
            if (Document.Layers.Live(attributes.LayerIndex) is null)
                return false;
            var old = obj.CommittedAttributes ?? obj.Attributes.Duplicate();
            obj.Attributes = attributes;
            obj.CommittedAttributes = attributes.Duplicate();
            RhinoDoc.RaiseModifyObjectAttributes(obj, old, obj.Attributes);
            return true;
        }
        #endregion

        #region bounds
        public BoundingBox BoundingBoxVisible => Bounds(this.Where(x => x.Visible && !(Document.Layers[x.Attributes.LayerIndex]?.IsVisible == false)).ToList());

        static BoundingBox Bounds(IEnumerable<RhinoObject> items)
        {
            var box = BoundingBox.Empty;
            foreach (var item in items)
                box.Union(GetBoundingBox(item, Transform.Identity));
            return box;
        }

        // An instance has no geometry of its own: its box is the box of its definition's objects, placed.
        static BoundingBox GetBoundingBox(RhinoObject obj, Transform xform)
        {
            if (obj is InstanceObject instance)
            {
                var box = BoundingBox.Empty;
                foreach (var item in instance.InstanceDefinition.GetObjects())
                    box.Union(GetBoundingBox(item, xform * instance.InstanceXform));
                return box;
            }
            return obj.Geometry?.GetBoundingBox(xform) ?? BoundingBox.Empty;
        }
        #endregion
    }
}
