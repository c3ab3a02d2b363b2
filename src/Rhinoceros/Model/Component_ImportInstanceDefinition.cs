/*
 * Imports a model file from disk as a block definition and outputs it as model data. SolveInstance
 * reads and checks the path, update type, name and import flag, then builds the block attributes
 * and hands them to TryLoadContent. TryLoadContent either reuses content loaded earlier or opens
 * the file headless. Loaded blocks live in two path-keyed dictionaries: BeforeSolveInstance starts
 * an empty current set, TryLoadContent moves reused entries from the previous set into it, and
 * AfterSolveInstance makes the current set the new cache. When the Import input is absent, a
 * canvas button supplies the import request.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino;

namespace IOComponents.Rhinoceros.Model
{
    /// <summary>
    /// Import file as block definition.
    /// </summary>
    public class Component_ImportInstanceDefinition : ZuiComponent
    {
        #region Attributes
        /// <summary>
        /// Canvas button labelled "Import"; its Pressed state is read in SolveInstance whenever the
        /// Import input gives no value.
        /// </summary>
        class CustomAttributes : ExpireButtonAttributes
        {
            public CustomAttributes(ZuiComponent owner)
              : base(owner) { }

            protected override string DisplayText => "Import";

            /// <summary>
            /// IndexOfInputParam gives a negative index when no "Import" input is shown, so the
            /// button appears only while that secondary input is hidden.
            /// </summary>
            protected override bool Visible => Owner.Params.IndexOfInputParam("Import") < 0;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Label|pattern pairs for the file dialog of the File Path input; "All files" comes first.
        /// </summary>
        const string FileFilter =
          "All files|*.*|" +
          "Rhino 3D Model (*.3dm)|*.3dm|" +
          "3D Studio (*.3ds)|*.3ds|" +
          "3MF (*.3mf)|*.3mf|" +
          "Adobe Illustrator (*.ai)|*.ai|" +
          "AMF (*.amf)|*.amf|" +
          "AutoCAD Drawing (*.dwg)|*.dwg|" +
          "AutoCAD Drawing Exchange (*.dxf)|*.dxf|" +
          "DirectX (*.x)|*.x|" +
          "E57 (*.e57)|*.e57|" +
          "Encapsulated PostScript (*.eps)|*.eps|" +
          "Geometry OFF (*.off)|*.off|" +
          "glTF binary file (*.glb)|*.glb|" +
          "glTF text file (*.gltf)|*.gltf|" +
          "GTS (*.gts)|*.gts|" +
          "IGES (*.igs)|*.igs|" +
          "Lightwave (*.lwo)|*.lwo|" +
          "MicroStation (*.dgn)|*.dgn|" +
          "MotionBuilder (*.fbx)|*.fbx|" +
          "Open Inventor (*.iv)|*.iv|" +
          "Recon M (*.m)|*.m|" +
          "OBJ (*.obj)|*.obj|" +
          "PDF (*.pdf)|*.pdf|" +
          "Points (*.pts)|*.pts|" +
          "Polygon (*.ply)|*.ply|" +
          "Raw triangles (*.raw)|*.raw|" +
          "NextEngine Scan (*.scn)|*.scn|" +
          "Scalable Vector Graphics (*.svg)|*.svg|" +
          "SketchUp (*.skp)|*.skp|" +
          "SLC  (*.slc)|*.slc|" +
          "SolidWorks (*.sldprt)|*.sldprt|" +
          "SolidWorks (*.sldasm)|*.sldasm|" +
          "STEP (*.stp)|*.stp|" +
          "STEP (*.step)|*.step|" +
          "STL (*.stl)|*.stl|" +
          "VDA (*.vda)|*.vda|" +
          "VRML (*.vrml)|*.vrml|" +
          "WAMIT (*.gdf)|*.gdf";

        /// <summary>
        /// SolveInstance reads these by position (path, update type, name, import), so reordering
        /// the array changes which name each read uses.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition
            (
                new Grasshopper.Kernel.Parameters.Param_FilePath
                {
                    Name = "File Path",
                    NickName = "F",
                    Description = "Location of the file to use for the block definition.",
                    FileFilter = FileFilter,
                }
            ),
            new ParamDefinition
            (
                new Grasshopper.Kernel.Parameters.Param_Integer
                {
                    Name = "Update Type",
                    NickName = "T",
                    Description =
                        "Block Definition Update Type: \r\n" +
                        $"{InstanceDefinitionUpdateType.Embedded:D}) Embedded\r\n" +
                        $"{InstanceDefinitionUpdateType.LinkedAndEmbedded:D}) Linked and Embedded\r\n" +
                        $"{InstanceDefinitionUpdateType.Linked:D}) Linked",
                }.SetDefaultValue(InstanceDefinitionUpdateType.Embedded),
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Grasshopper.Kernel.Parameters.Param_String
                {
                    Name = "Name",
                    NickName = "N",
                    Description = "The name of the block definition.",
                    Optional = true
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new  Grasshopper.Kernel.Parameters.Param_Boolean
                {
                    Name = "Import",
                    NickName = "I",
                    Description = "Import",
                }.SetDefaultValue(false),
                ParamRelevance.Secondary
            )
        };

        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition
            (
                new Param_ModelInstanceDefinition
                {
                    Name = "Block Definition",
                    NickName = "Bd",
                    Description = "Block Definition",
                },
                ParamRelevance.Primary
            )
        };

        /// <summary>
        /// Pairs a loaded block with the file's last write time at load, so a later solution can
        /// tell whether the file changed.
        /// </summary>
        struct FileReference
        {
            public DateTime LastWriteTime;
            public ModelInstanceDefinition Block;
        }

        /// <summary>
        /// Blocks kept from the previous solution; keys are compared with
        /// GH_FilePathUtils.PathComparer rather than plain string equality.
        /// </summary>
        Dictionary<string, FileReference> _cachedBlocks = new Dictionary<string, FileReference>(GH_FilePathUtils.PathComparer);
        /// <summary>
        /// Null outside a solution; TryLoadContent uses it without a null check, so it may only run
        /// between BeforeSolveInstance and AfterSolveInstance.
        /// </summary>
        Dictionary<string, FileReference> _currentBlocks;
        #endregion

        #region Overrides
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{c4e64c79-9e77-410c-96f5-877928c65850}");

        protected override Bitmap Icon => BitmapExtension.LoadSVG("ImportInstanceDefinition");

        public Component_ImportInstanceDefinition()
          : base
            (
              "Import Model Block Definition",
              "I-Block",
              "Import a file and create a new block definition.",
              ModuleOptions.ComponentsCategory,
              ModuleOptions.ModelSubcategory
            ) { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        public override void VariableParameterMaintenance()
        {
            base.VariableParameterMaintenance();

            var index = Params.IndexOfInputParam("Update Type");
            if (index >= 0 && Params.Input[index] is Grasshopper.Kernel.Parameters.Param_Integer p)
            {
                // This runs on every parameter maintenance, so the old named values are cleared
                // first to keep the list from growing with duplicates.
                p.ClearNamedValues();
                p.AddNamedValue("Embedded", (int)InstanceDefinitionUpdateType.Embedded);
                p.AddNamedValue("Linked and Embedded", (int)InstanceDefinitionUpdateType.LinkedAndEmbedded);
                p.AddNamedValue("Linked", (int)InstanceDefinitionUpdateType.Linked);
            }
        }

        protected override void BeforeSolveInstance()
        {
            // A fresh set per solution, so only files touched in this solution are carried into
            // the cache afterwards.
            _currentBlocks = new Dictionary<string, FileReference>(GH_FilePathUtils.PathComparer);
            base.BeforeSolveInstance();
        }

        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();

            // Entries not reused during this solution are dropped here; e.g. if the last solution
            // loaded A and B and this one only used A, the cache now holds only A.
            _cachedBlocks.Clear();
            _cachedBlocks = _currentBlocks;
            _currentBlocks = null;
        }

        /// <summary>
        /// Tri-state import: false never loads, not even from cache; null reuses a cached block
        /// (stale ones with a warning) but never reads the file; true reuses an unchanged cached
        /// block and otherwise reopens the file. Returns true only when content was copied into the
        /// attributes.
        /// </summary>
        bool TryLoadContent(ModelInstanceDefinition.Attributes attributes, bool? import)
        {
            if (import == false)
                return false;

            // Check file presence
            if (!File.Exists(attributes.FilePath))
            {
                // File.Exists is also false for null or empty paths, so those end here too.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File '{Path.GetFileName(attributes.FilePath)}' does not exist");
                return false;
            }

            // Get from current blocks
            FileReference r;
            // A path that appears more than once in one solution shares the block already loaded,
            // with no second read or timestamp check.
            if (_currentBlocks.TryGetValue(attributes.FilePath, out r))
            {
                attributes.CopyContent(r.Block);
                return true;
            }

            // Get cached block
            if (_cachedBlocks.TryGetValue(attributes.FilePath, out r))
            {
                // Remove block from cache
                _cachedBlocks.Remove(attributes.FilePath);

                // Load cached block if no changes in file
                if (File.GetLastWriteTime(attributes.FilePath) == r.LastWriteTime)
                {
                    // Re-add block to loaded
                    _currentBlocks.Add(attributes.FilePath, r);

                    // Copy block content to attributes
                    attributes.CopyContent(r.Block);
                    return true;
                }

                // The cached entry was already removed; with a null import a stale block is kept
                // with a warning, while with true control falls through to reimport and the entry
                // returns only if that succeeds.
                if (!import.HasValue)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"File '{attributes.FilePath}' has changed since last time it was imported.");
                    _currentBlocks.Add(attributes.FilePath, r);
                    attributes.CopyContent(r.Block);
                    return true;
                }
            }
            else if (!import.HasValue)
            {
                // Nothing cached and no import requested: a blank-level hint is shown and, since
                // import is not true, the method returns false.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, $"File '{attributes.FilePath}' is still not imported.{Environment.NewLine}Use the 'Import' button to effectively import a file");
            }

            // Import
            if (import == true)
            {
                // Read options
                try
                {
                    // Only DWG and DXF files get explicit read options, with both unit fields set
                    // to Unset; other formats are opened with null options.
                    ArchivableDictionary options = null;
                    var ext = Path.GetExtension(attributes.FilePath);
                    if (string.Equals(ext, ".dwg", StringComparison.OrdinalIgnoreCase) ||
                      string.Equals(ext, ".dxf", StringComparison.OrdinalIgnoreCase))
                    {
                        options = new FileDwgReadOptions
                        {
                            ModelUnits = UnitSystem.Unset,
                            LayoutUnits = UnitSystem.Unset,
                        }.ToDictionary();
                    }

                    // Open file
                    var doc = RhinoDoc.OpenHeadless(attributes.FilePath, options);
                    // A null document is reported as an error instead of throwing; thrown
                    // exceptions are handled by the catch below.
                    if (doc != null)
                    {
                        // The headless document is disposed once the block attributes have been
                        // built from it.
                        using (doc)
                        {
                            var a = ModelInstanceDefinition.Attributes.From(doc);
                            // The block path becomes the bare file name, e.g.
                            // "C:\models\chair.3dm" gives "chair".
                            a.Path = Path.GetFileNameWithoutExtension(attributes.FilePath);
                            a.FilePath = attributes.FilePath;

                            // The timestamp stored here is compared with the file's current write
                            // time in later solutions to decide whether the cache is still valid.
                            r = new FileReference
                            {
                                LastWriteTime = File.GetLastWriteTime(attributes.FilePath),
                                Block = a
                            };

                            // The key is the path as given, as every lookup uses it.
                            _currentBlocks.Add(attributes.FilePath, r);
                            attributes.CopyContent(r.Block);
                        }
                        return true;
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to open '{attributes.FilePath}'");
                    }
                }
                catch (Exception e)
                {
                    // Any exception during options, open or copy becomes an error message, and the
                    // method returns false.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error during file reading: {e.Message}");
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the four inputs, stops with a message on a blank path, undefined update type or
        /// invalid name, then loads content for absolute paths and outputs the block definition
        /// even when no content was loaded.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Retrieve input parameters.
            int index = 0;
            // Block Definition File Path
            if (!TryGetData(DA, inputs[index++].Param.Name, out string filePath))
                return;
            // Block Definition Update Type
            TryGetData(DA, inputs[index++].Param.Name, out InstanceDefinitionUpdateType? updateType);
            // Block Definition Name
            TryGetData(DA, inputs[index++].Param.Name, out string name);
            // Import
            TryGetData(DA, inputs[index++].Param.Name, out bool? import);

            // Validate path.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                // Whitespace-only paths are rejected before any file access.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' is not a valid file path.");
                return;
            }

            // Validate update type
            if (updateType != null && !Enum.IsDefined(typeof(InstanceDefinitionUpdateType), updateType))
            {
                // An integer not defined by the enum, e.g. 7 when it defines no such value, stops
                // the solution with a warning.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{updateType}' is not a valid block definition update type value");
                return;
            }

            // Derive and validate block definition name.
            name = name ?? Path.GetFileNameWithoutExtension(filePath.TrimEnd('.'));
            // Without a Name input, the name comes from the file name with trailing dots trimmed
            // first, e.g. "C:\m\chair.3dm" gives "chair"; either way it must pass the model name
            // check.
            if (name != null && !ModelComponent.IsValidComponentName(name))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid block definition name.");
                return;
            }

            // Create attributes
            var attributes = new ModelInstanceDefinition.Attributes
            {
                Name = name,
                UpdateType = updateType,
                FilePath = filePath,
            };

            // Import
            import = import.HasValue
                ? import
                : (Attributes as CustomAttributes).Pressed ? true : null as bool?;

            // Load content if required
            if (!GH_FilePathUtils.IsFullyQualifiedPath(filePath))
            {
                // Relative paths are not loaded, so the attributes keep no objects and the block
                // is output without content.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, $"'{filePath}' is not an absolute file path, and will not be resolved until the block is on the model.");
            }
            else
            {
                // The import flag was resolved above: an explicit input wins; otherwise a pressed
                // button gives true, else null, meaning reuse from cache only.
                TryLoadContent(attributes, import);
            }

            // Validate content
            if (attributes.Objects == null && updateType < InstanceDefinitionUpdateType.LinkedAndEmbedded)
            {
                // The lifted comparison is false when updateType is null, so this warning appears
                // only for a set type ordered below LinkedAndEmbedded with no loaded objects.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Block '{attributes.Name}' is not loaded");
            }

            // Set output parameters
            index = 0;
            // Output is produced lazily from the attributes, whether or not content was loaded.
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.ToModelData());
        }

        public override void CreateAttributes()
        {
            // SolveInstance casts Attributes to CustomAttributes to read Pressed, so these must
            // stay the attributes used by this component.
            m_attributes = new CustomAttributes(this);
        }
        #endregion
    }
}
