// Stand-in for the CAD host's SDK: the settings of the file writers and readers, each kept as a dictionary.
using System;
using System.Linq;
using Rhino.Collections;

namespace Rhino.FileIO
{
    static partial class OptionsDictionary
    {
        // One entry per public property, named as the property.
        public static ArchivableDictionary From(object options)
        {
            var dictionary = new ArchivableDictionary { Name = options.GetType().Name };
            foreach (var property in options.GetType().GetProperties().Where(x => x.CanRead && x.GetIndexParameters().Length == 0))
                dictionary.Set(property.Name, property.GetValue(options));
            return dictionary;
        }
    }

    public partial class FileWriteOptions : IDisposable
    {
        public bool UpdateDocumentPath { get; set; }
        public bool SuppressAllInput { get; set; }
        public bool SuppressDialogBoxes { get; set; }
        public bool WriteSelectedObjectsOnly { get; set; }

        /// <summary>
        /// Dispose has an empty body in this stub, unlike RhinoCommon, where FileWriteOptions owns
        /// a native options object that Dispose releases.
        /// </summary>
        public void Dispose() { }
    }

    public partial class FileObjWriteOptions
    {
        public enum AsciiEol { Crlf, Lf, RhinoDefinedEndLine }
        public enum GeometryType { WriteMeshesAsFaces }
        public enum CurveType { WriteAsPolyLine }
        public enum PolylineExportType { Segments, Polyline }
        public enum NGons { Faces }
        public enum SubDMeshing { QuadMesh }
        public enum ObjObjectNames { DoNotExport, ExportAsObjects }
        public enum ObjGroupNames { DoNotExport, ExportLayerNames }

        public FileObjWriteOptions(FileWriteOptions writeOptions) { WriteOptions = writeOptions; }

        public FileWriteOptions WriteOptions { get; }
        public AsciiEol EolType { get; set; } = AsciiEol.RhinoDefinedEndLine;
        public GeometryType ObjectType { get; set; } = GeometryType.WriteMeshesAsFaces;
        public CurveType TrimCurveType { get; set; }
        public PolylineExportType PolylineType { get; set; } = PolylineExportType.Polyline;
        public NGons NgonMode { get; set; }
        public SubDMeshing SubDMeshType { get; set; }
        public bool UseDisplayColorForMaterial { get; set; }
        public bool ExportVcs { get; set; }
        public ObjObjectNames ExportObjectNames { get; set; } = ObjObjectNames.ExportAsObjects;
        public ObjGroupNames ExportGroupNameLayerNames { get; set; }
        public bool SortObjGroups { get; set; }
    }

    public partial class FileFbxWriteOptions
    {
        public enum FileType { FBX }
        public enum ObjectType { Mesh }
        public enum MaterialType { Standard }

        public FileType SaveFileAs { get; set; }
        public ObjectType SaveObjectsAs { get; set; }
        public MaterialType SaveMaterialsAs { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileDwgWriteOptions
    {
        public enum AutocadVersion { Acad2018 }
        public enum ExportLineMode { SmallLinesAsPointsOtherwiseAsLines }
        public enum ExportPolylineMode { LWPolyline }
        public enum ExportArcMode { Arc }
        public enum ExportPolycurveMode { LWPolyline }
        public enum ExportSplineMode { Spline }
        public enum ExportMeshMode { Meshes }
        public enum ExportSurfaceMode { NurbsSurfaces }
        public enum ColorMethodType { LayerColorAndMaterial }

        public AutocadVersion Version { get; set; }
        public ExportLineMode ExportLinesAs { get; set; }
        public ExportPolylineMode ExportPolylinesAs { get; set; }
        public ExportArcMode ExportArcsAs { get; set; }
        public ExportPolycurveMode ExportPolycurvesAs { get; set; }
        public ExportSplineMode ExportSplinesAs { get; set; }
        public ExportMeshMode ExportMeshesAs { get; set; }
        public ExportSurfaceMode ExportSurfacesAs { get; set; }
        public ColorMethodType ColorMethod { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileDwgReadOptions
    {
        public UnitSystem ModelUnits { get; set; }
        public UnitSystem LayoutUnits { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileSatWriteOptions
    {
        public enum SatTypes { SAT1989 }

        public SatTypes Type { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileIgsWriteOptions
    {
        public enum SolidsMode { BrepSurfSurf }
        public enum MeshesMode { BrepSurfOriginalMesher }

        public SolidsMode SolidType { get; set; }
        public MeshesMode MeshType { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileStlWriteOptions
    {
        public bool BinaryFile { get; set; }
        public bool ExportOpenObjects { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileStpWriteOptions
    {
        public enum StepSchema { AP203 }

        public StepSchema Schema { get; set; }
        public bool Export2dCurves { get; set; }
        public bool ExportBlack { get; set; }
        public bool SplitClosedSurfaces { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }

    public partial class FileSkpWriteOptions
    {
        public enum SketchUpVersion { V2021 }

        public SketchUpVersion Version { get; set; }
        public bool ExportPlanarRegionsAsPolygons { get; set; }

        public ArchivableDictionary ToDictionary() => OptionsDictionary.From(this);
    }
}
