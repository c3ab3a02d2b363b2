/*
 * Maps file extensions to a file-dialog filter string and preset export options, and creates an
 * exporter that writes a whole RhinoDoc to a path. TryGetExporter looks up an extension and picks
 * a subclass: .3dm saves the document itself, .obj uses FileObj with fixed settings, .stl first
 * converts the model to millimeters, and every other listed format goes through RhinoDoc.Export
 * with its preset options. FileFilters builds the combined filter for a save dialog. Callers get
 * an exporter, then call Export and check the returned flag.
 */
using Rhino;
using Rhino.Collections;
using Rhino.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOComponents.Rhinoceros.FileIO
{
    abstract class ModelExporter
    {
        /// <summary>
        /// Keys compare without regard to case, so ".STL" finds the ".stl" entry. Each value pairs
        /// a "description|pattern" filter with an options dictionary built once here. The entries
        /// for .3dm and .obj hold null because their exporters do not use it. The .dwg/.dxf,
        /// .igs/.iges and .stp/.step pairs use identical settings.
        /// </summary>
        public static readonly Dictionary<string, (string, ArchivableDictionary)> ExportFormats = new Dictionary<string, (string, ArchivableDictionary)>(StringComparer.OrdinalIgnoreCase)
        {
            { @".3dm", (@"Rhino 3D Model (*.3dm)|*.3dm", null) },
            { @".fbx", (@"MotionBuilder (*.fbx)|*.fbx", new FileFbxWriteOptions {
                SaveFileAs = FileFbxWriteOptions.FileType.FBX,
                SaveObjectsAs = FileFbxWriteOptions.ObjectType.Mesh,
                SaveMaterialsAs = FileFbxWriteOptions.MaterialType.Standard,
            }.ToDictionary()) },
            { @".dwg", (@"AutoCAD (*.dwg)|*.dwg", new FileDwgWriteOptions {
                Version = FileDwgWriteOptions.AutocadVersion.Acad2018,
                ExportLinesAs = FileDwgWriteOptions.ExportLineMode.SmallLinesAsPointsOtherwiseAsLines,
                ExportPolylinesAs = FileDwgWriteOptions.ExportPolylineMode.LWPolyline,
                ExportArcsAs = FileDwgWriteOptions.ExportArcMode.Arc,
                ExportPolycurvesAs = FileDwgWriteOptions.ExportPolycurveMode.LWPolyline,
                ExportSplinesAs = FileDwgWriteOptions.ExportSplineMode.Spline,
                ExportMeshesAs = FileDwgWriteOptions.ExportMeshMode.Meshes,
                ExportSurfacesAs = FileDwgWriteOptions.ExportSurfaceMode.NurbsSurfaces,
                ColorMethod = FileDwgWriteOptions.ColorMethodType.LayerColorAndMaterial,
            }.ToDictionary()) },
            { @".dxf", (@"AutoCAD (*.dxf)|*.dxf", new FileDwgWriteOptions {
                Version = FileDwgWriteOptions.AutocadVersion.Acad2018,
                ExportLinesAs = FileDwgWriteOptions.ExportLineMode.SmallLinesAsPointsOtherwiseAsLines,
                ExportPolylinesAs = FileDwgWriteOptions.ExportPolylineMode.LWPolyline,
                ExportArcsAs = FileDwgWriteOptions.ExportArcMode.Arc,
                ExportPolycurvesAs = FileDwgWriteOptions.ExportPolycurveMode.LWPolyline,
                ExportSplinesAs = FileDwgWriteOptions.ExportSplineMode.Spline,
                ExportMeshesAs = FileDwgWriteOptions.ExportMeshMode.Meshes,
                ExportSurfacesAs = FileDwgWriteOptions.ExportSurfaceMode.NurbsSurfaces,
                ColorMethod = FileDwgWriteOptions.ColorMethodType.LayerColorAndMaterial,
            }.ToDictionary()) },
            { @".obj", (@"OBJ (*.obj)|*.obj", null) },
            { @".sat", (@"ACIS SAT (*.sat)|*.sat", new FileSatWriteOptions { Type = FileSatWriteOptions.SatTypes.SAT1989 }.ToDictionary()) },
            { @".igs", (@"IGES (*.igs)|*.igs", new FileIgsWriteOptions {
                SolidType = FileIgsWriteOptions.SolidsMode.BrepSurfSurf,
                MeshType = FileIgsWriteOptions.MeshesMode.BrepSurfOriginalMesher,
            }.ToDictionary()) },
            { @".iges", (@"IGES (*.iges)|*.iges", new FileIgsWriteOptions {
                SolidType = FileIgsWriteOptions.SolidsMode.BrepSurfSurf,
                MeshType = FileIgsWriteOptions.MeshesMode.BrepSurfOriginalMesher,
            }.ToDictionary()) },
            { @".stl", (@"STL (Stereolithography) (*.stl)|*.stl", new FileStlWriteOptions {
                BinaryFile = true,
                ExportOpenObjects = true,
            }.ToDictionary()) },
            { @".stp", (@"STEP (*.stp)|*.stp", new FileStpWriteOptions {
                Schema = FileStpWriteOptions.StepSchema.AP203,
                Export2dCurves = true,
                ExportBlack = true,
                SplitClosedSurfaces = false,
            }.ToDictionary()) },
            { @".step", (@"STEP (*.step)|*.step", new FileStpWriteOptions {
                Schema = FileStpWriteOptions.StepSchema.AP203,
                Export2dCurves = true,
                ExportBlack = true,
                SplitClosedSurfaces = false,
            }.ToDictionary()) },
            { @".skp", (@"SketchUp (*.skp)|*.skp", new FileSkpWriteOptions {
                Version = FileSkpWriteOptions.SketchUpVersion.V2021,
                ExportPlanarRegionsAsPolygons = true,
            }.ToDictionary()) },
        };

        /// <summary>
        /// Example: ".Step" is found, is none of the three special cases, and yields a
        /// PlugInModelExporter holding the STEP options. An unlisted ".xyz" returns false with
        /// exporter left null.
        /// </summary>
        public static bool TryGetExporter(string extension, out ModelExporter exporter)
        {
            exporter = null;

            if (ExportFormats.TryGetValue(extension, out var format))
            {
                // These checks ignore case, matching the dictionary lookup, so any casing of a
                // listed extension reaches the right branch.
                if (string.Equals(extension, @".3dm", StringComparison.OrdinalIgnoreCase))
                    exporter = new RhinoModelExporter();

                else if (string.Equals(extension, @".obj", StringComparison.OrdinalIgnoreCase))
                    exporter = new OBJModelExporter();

                else if (string.Equals(extension, @".stl", StringComparison.OrdinalIgnoreCase))
                    exporter = new STLModelExporter(format.Item2);

                else
                    exporter = new PlugInModelExporter(format.Item2);
            }

            return exporter != null;
        }

        public static string FileFilters
        {
            // Each Item1 already holds a "description|pattern" pair, so joining with "|" yields
            // the alternating list a file dialog expects, such as "Rhino 3D Model
            // (*.3dm)|*.3dm|MotionBuilder (*.fbx)|*.fbx|...".
            get => string.Join(@"|", ExportFormats.Select(x => x.Value.Item1));
        }

        /// <summary>
        /// Returns true when the file was written.
        /// </summary>
        public abstract bool Export(RhinoDoc document, string filePath);
    }

    class RhinoModelExporter : ModelExporter
    {
        public override bool Export(RhinoDoc document, string filePath)
        {
            // Writes a .3dm through SaveAs instead of the Export path the other subclasses use.
            return document.SaveAs(filePath, 0, false, true, false, true);
        }
    }

    class OBJModelExporter : ModelExporter
    {
        public override bool Export(RhinoDoc document, string filePath)
        {
            // Turns off prompts and dialog boxes so the write runs unattended. Writes every object
            // rather than only the selection, and leaves the document's own path unchanged.
            var write_opt = new FileWriteOptions
            {
                UpdateDocumentPath = false,
                SuppressAllInput = true,
                SuppressDialogBoxes = true,
                WriteSelectedObjectsOnly = false,
            };

            // Disposes the write options once the write completes or throws.
            using (write_opt)
            {
                var obj_opt = new FileObjWriteOptions(write_opt)
                {
                    EolType = FileObjWriteOptions.AsciiEol.RhinoDefinedEndLine,
                    ObjectType = FileObjWriteOptions.GeometryType.WriteMeshesAsFaces,
                    TrimCurveType = FileObjWriteOptions.CurveType.WriteAsPolyLine,
                    PolylineType = FileObjWriteOptions.PolylineExportType.Segments,
                    NgonMode = FileObjWriteOptions.NGons.Faces,
                    SubDMeshType = FileObjWriteOptions.SubDMeshing.QuadMesh,
                    UseDisplayColorForMaterial = false,
                    ExportVcs = true,
                    ExportObjectNames = FileObjWriteOptions.ObjObjectNames.DoNotExport,
                    ExportGroupNameLayerNames = FileObjWriteOptions.ObjGroupNames.ExportLayerNames,
                    SortObjGroups = false,
                };
                // Any result other than Success is reported as failure.
                return FileObj.Write(filePath, document, obj_opt) == Rhino.PlugIns.WriteFileResult.Success;
            }
        }
    }

    class STLModelExporter : ModelExporter
    {
        /// <summary>
        /// Stores the result of Clone instead of the dictionary held in ExportFormats. A null
        /// argument stays null.
        /// </summary>
        readonly ArchivableDictionary Options;

        public STLModelExporter(ArchivableDictionary options = null)
        {
            Options = options?.Clone();
        }

        public override bool Export(RhinoDoc document, string filePath)
        {
            // Converts the document being exported to millimeters and scales its geometry with it.
            // This changes the caller's document, not a copy.
            document.AdjustModelUnitSystem(UnitSystem.Millimeters, true);
            return document.Export(filePath, Options);
        }
    }

    class PlugInModelExporter : ModelExporter
    {
        readonly ArchivableDictionary Options;

        public PlugInModelExporter(ArchivableDictionary options = null)
        {
            Options = options?.Clone();
        }

        public override bool Export(RhinoDoc document, string filePath)
        {
            // Options come from the ExportFormats entry for the extension. TryGetExporter passes a
            // non-null dictionary for every extension that reaches this class.
            return document.Export(filePath, Options);
        }
    }
}
