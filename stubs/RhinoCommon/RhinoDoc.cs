// Stand-in for the CAD host's SDK: the document, held in memory, with its tables, settings, undo records and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public partial class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc document) { Document = document; }

        public RhinoDoc Document { get; }
    }

    public sealed partial class RhinoDoc : Rhino.Runtime.UserStringHolder, IDisposable
    {
        static uint serialNumbers;
        static readonly List<RhinoDoc> openDocuments = new List<RhinoDoc>();
        readonly List<uint> openUndoRecords = new List<uint>();
        uint undoSerialNumbers;
        UnitSystem modelUnitSystem = UnitSystem.Millimeters;

        // A new model: one layer "Default", current.
        RhinoDoc(bool headless)
        {
            IsHeadless = headless;
            RuntimeSerialNumber = ++serialNumbers;
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Materials = new MaterialTable(this);
            Linetypes = new LinetypeTable(this);
            Groups = new GroupTable(this);
            Manifest = new ManifestTable(this);
            CreateViewTables();
            Layers.AddItem(new Layer { Name = "Default" });
            AddDraftingDefaults();
            openDocuments.Add(this);
        }

        #region documents
        public static RhinoDoc ActiveDoc { get; set; }

        // A document from a template is a new model here; the first one made becomes active.
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            // The template file name is ignored in this stub, so every document starts as the same
            // blank model, unlike Rhino, which builds the new document from that template.
            var doc = new RhinoDoc(false);
            if (ActiveDoc is null)
                ActiveDoc = doc;
            return doc;
        }

        /// <summary>
        /// The template file name is ignored here too, unlike Rhino, which starts the headless
        /// document from that template.
        /// </summary>
        public static RhinoDoc CreateHeadless(string modelTemplateFileName) => new RhinoDoc(true);

        // Reads what SaveAs, Export and FileObj.Write wrote; null when the file is missing or unreadable.
        public static RhinoDoc OpenHeadless(string filePath, ArchivableDictionary options)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;
            var doc = new RhinoDoc(true);
            try
            {
                ModelFile.Read(doc, filePath);
            }
            catch (Exception)
            {
                doc.Dispose();
                return null;
            }
            doc.Path = filePath;
            return doc;
        }

        public void Dispose()
        {
            openDocuments.Remove(this);
            if (ActiveDoc == this)
                ActiveDoc = null;
        }

        public uint RuntimeSerialNumber { get; }

        public bool IsHeadless { get; }

        public string Path { get; internal set; }

        // The file name without its folder; empty for a document never saved.
        public string Name => string.IsNullOrEmpty(Path) ? string.Empty : System.IO.Path.GetFileName(Path);

        public string Notes { get; set; }

        public override string ToString() => string.IsNullOrEmpty(Name) ? $"Untitled {RuntimeSerialNumber}" : Name;
        #endregion

        #region tables
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public MaterialTable Materials { get; }
        public LinetypeTable Linetypes { get; }
        public GroupTable Groups { get; }
        public ManifestTable Manifest { get; }
        #endregion

        #region units and tolerances
        // Setting the units does not scale the model; AdjustModelUnitSystem can.
        public UnitSystem ModelUnitSystem
        {
            get => modelUnitSystem;
            set => AdjustModelUnitSystem(value, false);
        }

        public UnitSystem PageUnitSystem { get; set; } = UnitSystem.Millimeters;

        public void AdjustModelUnitSystem(UnitSystem newUnitSystem, bool scale)
        {
            if (newUnitSystem == modelUnitSystem)
                return;
            var factor = RhinoMath.UnitScale(modelUnitSystem, newUnitSystem);
            modelUnitSystem = newUnitSystem;
            if (scale && factor > 0 && factor != 1)
                ScaleModel(factor);
            DocumentPropertiesChanged?.Invoke(this, new DocumentEventArgs(this));
        }

        public void AdjustPageUnitSystem(UnitSystem newUnitSystem, bool scale)
        {
            // The scale flag is ignored in this stub, so nothing on layouts is rescaled, unlike
            // Rhino, which scales page space objects when the flag is true.
            PageUnitSystem = newUnitSystem;
            DocumentPropertiesChanged?.Invoke(this, new DocumentEventArgs(this));
        }

        // Scales every object and definition about the origin; instances keep their definitions'
        // scale and only move.
        void ScaleModel(double factor)
        {
            var scale = Transform.Scale(Point3d.Origin, factor);
            var unscale = Transform.Scale(Point3d.Origin, 1 / factor);
            foreach (var obj in Objects.All)
            {
                if (obj is InstanceObject instance)
                    instance.InstanceXform = scale * instance.InstanceXform * unscale;
                else
                    obj.Geometry?.Transform(scale);
            }
            ModelAbsoluteTolerance *= factor;
        }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelRelativeTolerance { get; set; }
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public double ModelAngleToleranceDegrees
        {
            get => ModelAngleToleranceRadians * 180.0 / Math.PI;
            set => ModelAngleToleranceRadians = value * Math.PI / 180.0;
        }
        public int ModelDistanceDisplayPrecision { get; set; } = 3;

        public double PageAbsoluteTolerance { get; set; } = 0.001;
        public double PageRelativeTolerance { get; set; }
        public double PageAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public int PageDistanceDisplayPrecision { get; set; } = 3;

        public double ModelSpaceTextScale { get; set; } = 1.0;
        #endregion

        #region user strings
        public void SetUserStrings(IEnumerable<KeyValuePair<string, string>> strings)
        {
            foreach (var item in strings ?? Enumerable.Empty<KeyValuePair<string, string>>())
                SetUserString(item.Key, item.Value);
        }
        #endregion

        #region undo
        public bool UndoRecordingIsActive => openUndoRecords.Count > 0;

        // Records nest; each Begin returns the serial number its End takes.
        public uint BeginUndoRecord(string description)
        {
            // The description is not kept in this stub, unlike Rhino, which shows it in the list
            // of steps that can be undone.
            var serialNumber = ++undoSerialNumbers;
            openUndoRecords.Add(serialNumber);
            return serialNumber;
        }

        public bool EndUndoRecord(uint undoRecordSerialNumber) => openUndoRecords.Remove(undoRecordSerialNumber);
        #endregion

        #region files
        // Writes the document in the stand-in's own readable form (XML); the document takes the path.
        public bool SaveAs(string file3dmPath, int version, bool saveSmall, bool saveTextures, bool saveGeometryOnly, bool savePluginData)
        {
            // The version and the four save flags are ignored in this stub, unlike Rhino, which
            // writes a .3dm file of the version asked for with those options.
            if (!ModelFile.Write3dm(this, file3dmPath))
                return false;
            Path = file3dmPath;
            return true;
        }

        // Writes by extension: .3dm as SaveAs does, .obj as OBJ, .stl as ASCII STL, any other as plain text.
        public bool Export(string filePath, ArchivableDictionary options) => ModelFile.Export(this, filePath, options);
        #endregion

        #region events
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
        public static event EventHandler<LayerTableEventArgs> LayerTableEvent;
        public static event EventHandler<LinetypeTableEventArgs> LinetypeTableEvent;
        public static event EventHandler<GroupTableEventArgs> GroupTableEvent;
        public static event EventHandler<InstanceDefinitionTableEventArgs> InstanceDefinitionTableEvent;
        public static event EventHandler<MaterialTableEventArgs> MaterialTableEvent;
        public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged;

        internal static void RaiseAddRhinoObject(RhinoObject obj) => AddRhinoObject?.Invoke(obj.Document, new RhinoObjectEventArgs(obj));
        internal static void RaiseDeleteRhinoObject(RhinoObject obj) => DeleteRhinoObject?.Invoke(obj.Document, new RhinoObjectEventArgs(obj));
        internal static void RaiseReplaceRhinoObject(RhinoObject oldObject, RhinoObject newObject) => ReplaceRhinoObject?.Invoke(newObject.Document, new RhinoReplaceObjectEventArgs(oldObject, newObject));
        internal static void RaiseModifyObjectAttributes(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes) => ModifyObjectAttributes?.Invoke(obj.Document, new RhinoModifyObjectAttributesEventArgs(obj, oldAttributes, newAttributes));
        internal static void RaiseLayerTableEvent(LayerTableEventArgs e) => LayerTableEvent?.Invoke(e.Document, e);
        internal static void RaiseLinetypeTableEvent(LinetypeTableEventArgs e) => LinetypeTableEvent?.Invoke(e.Document, e);
        internal static void RaiseGroupTableEvent(GroupTableEventArgs e) => GroupTableEvent?.Invoke(e.Document, e);
        internal static void RaiseInstanceDefinitionTableEvent(InstanceDefinitionTableEventArgs e) => InstanceDefinitionTableEvent?.Invoke(e.Document, e);
        internal static void RaiseMaterialTableEvent(MaterialTableEventArgs e) => MaterialTableEvent?.Invoke(e.Document, e);
        #endregion
    }
}
