/*
 * Builds a fixed registry of text-field presets, each pairing an id, a category, a display name, a
 * set of input parameters and a solve delegate that turns the inputs into a Rhino text-field
 * formula string wrapped in %<...>%. A static constructor fills the list once, and the Solvers
 * property turns it into a dictionary keyed by Id on every read. A calling component is expected
 * to expose a preset's Params as its inputs in the same order, because each delegate reads inputs
 * by index, and to have at least one output, because every delegate writes its single result to
 * output 0. When an input is missing or fails a check, the delegate returns without setting
 * output, in some cases after adding a warning or error to the owning component.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.UserText
{
    /// <summary>
    /// Immutable description of one text-field preset; instances are only built inside the static
    /// constructor, because every property setter is private.
    /// </summary>
    internal class TextFieldSolver
    {
        /// <summary>
        /// Backing list filled once by the static constructor; its entry order is the order the
        /// presets are declared below.
        /// </summary>
        static readonly List<TextFieldSolver> _Solvers;

        /// <summary>
        /// Lookup key for the Solvers dictionary; two entries with the same Id would make
        /// ToDictionary throw an ArgumentException on every read of Solvers.
        /// </summary>
        public string Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Grouping label; several presets share one category, such as "Object" or "Layout".
        /// </summary>
        public string Category
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Input parameters in the order the Solve delegate reads them, so position i here must
        /// match DA.GetData(i, ...) in the matching solver; an empty array means the solver reads
        /// no input.
        /// </summary>
        public IGH_Param[] Params
        {
            get;
            private set;
        }

        /// <summary>
        /// Delegate that reads inputs from DA and writes the formula string to output 0, reporting
        /// problems through Owner.
        /// </summary>
        public SolvePreset Solve
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new dictionary from _Solvers on each access, so callers that look up repeatedly
        /// pay the copy cost each time; the values are the same shared TextFieldSolver instances
        /// every time.
        /// </summary>
        public static IReadOnlyDictionary<string, TextFieldSolver> Solvers
        {
            get => _Solvers.ToDictionary(x => x.Id);
        }

        /// <summary>
        /// Signature every solver method below matches: the owner receives runtime messages, and DA
        /// supplies inputs and takes the output.
        /// </summary>
        public delegate void SolvePreset(IGH_Component Owner, IGH_DataAccess DA);

        #region Method(Solver)

        /// <summary>
        /// Emits an object-name field bound to the object's Id, for example
        /// %&lt;ObjectName("&lt;id&gt;")&gt;%.
        /// </summary>
        static void Object_Name(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            // GetData returns false when input 0 has no usable value; the solver then leaves the
            // output unset without a message.
            if (!DA.GetData(0, ref model))
                return;
            // An object with no Id cannot be named in a formula, so this is reported as an error
            // rather than producing an incomplete field.
            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }
            DA.SetData(0, $"%<ObjectName(\"{model.Id}\")>%");
        }

        /// <summary>
        /// Same flow as Object_Name but emits an ObjectLayer field for the object's Id.
        /// </summary>
        static void Object_Layer(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            if (!DA.GetData(0, ref model))
                return;
            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }
            DA.SetData(0, $"%<ObjectLayer(\"{model.Id}\")>%");
        }

        /// <summary>
        /// Emits a UserText field that pairs the object's Id with a key read from input 1.
        /// </summary>
        static void Object_UserText(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            string key = "";
            if (!DA.GetData(0, ref model))
                return;
            if (!DA.GetData(1, ref key))
                return;
            // A key made only of whitespace is rejected with a warning, because it would otherwise
            // be written into the formula verbatim.
            if (string.IsNullOrWhiteSpace(key))
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key cannot be empty or null");
                return;
            }

            // The key is inserted between quotes as given, so for key "Mark" the output is
            // %<UserText("<id>","Mark")>%.
            DA.SetData(0, $"%<UserText(\"{model.Id}\",\"{key}\")>%");
        }

        /// <summary>
        /// Emits a PointCoordinate field whose second argument lists the axes to show, built from
        /// three boolean inputs.
        /// </summary>
        static void Object_PointCoordinate(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            bool x = true;
            bool y = true;
            bool z = true;
            // All four inputs are required; if any is missing the solver stops before any check on
            // the object.
            if (!DA.GetData(0, ref model))
                return;
            if (!DA.GetData(1, ref x))
                return;
            if (!DA.GetData(2, ref y))
                return;
            if (!DA.GetData(3, ref z))
                return;

            // Axis letters are appended in X, Y, Z order; for example x = true, y = false, z =
            // true gives flags "XZ".
            var flags = "";
            if (x)
                flags += "X";
            if (y)
                flags += "Y";
            if (z)
                flags += "Z";

            // The Id check runs before the type check, so an unreferenced object gets the error,
            // not the point warning.
            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }

            // Only objects whose ObjectType is exactly Point are accepted.
            if (model.ObjectType != ObjectType.Point)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{model.TypeName}' is not a valid point");
                return;
            }

            DA.SetData(0, $"%<PointCoordinate(\"{model.Id}\",\"{flags}\")>%");
        }

        /// <summary>
        /// Emits a CurveLength field, with a unit name as second argument when a concrete unit
        /// system is given.
        /// </summary>
        static void Object_CurveLength(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            ModelUnitSystem units = null;
            if (!DA.GetData(0, ref model))
                return;
            // Units are optional, so the result of GetData is ignored and units stays null when
            // nothing is connected.
            DA.GetData(1, ref units);

            // IsEnumDefined rejects BaseSystem values that are not named members of UnitSystem,
            // which could not be written as a valid unit name.
            if (units != null && !typeof(UnitSystem).IsEnumDefined(units.BaseSystem))
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{units.BaseSystem}' is not a valid unit value");
                return;
            }

            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }

            // Only objects whose ObjectType is Curve are accepted; other geometry gets a warning
            // and no output.
            if (model.ObjectType != ObjectType.Curve)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{model.TypeName}' is not a valid curve type");
                return;
            }

            // None and Unset carry no real unit, so they produce the same one-argument form as a
            // missing input; any other value is written by its enum name, for example
            // %<CurveLength("<id>","Millimeters")>% for Millimeters.
            if (units != null)
            {
                if (units.BaseSystem == UnitSystem.None || units.BaseSystem == UnitSystem.Unset)
                    DA.SetData(0, $"%<CurveLength(\"{model.Id}\")>%");
                else
                    DA.SetData(0, $"%<CurveLength(\"{model.Id}\",\"{units.BaseSystem}\")>%");
            }
            else
                DA.SetData(0, $"%<CurveLength(\"{model.Id}\")>%");
        }

        /// <summary>
        /// Emits an Area field, following the same units handling as Object_CurveLength but
        /// accepting a wider set of object types.
        /// </summary>
        static void Object_SurfaceArea(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            ModelUnitSystem units = null;
            if (!DA.GetData(0, ref model))
                return;
            // Units input is optional; a failed read leaves units null and the unit argument is
            // then omitted.
            DA.GetData(1, ref units);

            if (units != null && !typeof(UnitSystem).IsEnumDefined(units.BaseSystem))
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{units.BaseSystem}' is not a valid unit value");
                return;
            }

            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }

            // Curves, surfaces, hatches, meshes, mesh faces, SubDs and Breps are accepted; any
            // other ObjectType falls to the default branch and only raises a warning.
            switch (model.ObjectType)
            {
                case ObjectType.Curve:
                case ObjectType.Surface:
                case ObjectType.Hatch:
                case ObjectType.Mesh:
                case ObjectType.MeshFace:
                case ObjectType.SubD:
                case ObjectType.Brep:
                    if (units != null)
                    {
                        // With None or Unset the field has only the Id argument; otherwise the
                        // unit name follows as a second quoted argument.
                        if (units.BaseSystem == UnitSystem.None || units.BaseSystem == UnitSystem.Unset)
                            DA.SetData(0, $"%<Area(\"{model.Id}\")>%");
                        else
                            DA.SetData(0, $"%<Area(\"{model.Id}\",\"{units.BaseSystem}\")>%");
                    }
                    else
                        DA.SetData(0, $"%<Area(\"{model.Id}\")>%");
                    break;

                default:
                    Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{model.TypeName}' is not a valid object type to perform area calculation");
                    break;
            }
        }

        /// <summary>
        /// Emits a Volume field whose last argument states whether open objects are allowed.
        /// </summary>
        static void Object_SolidVolume(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject model = null;
            ModelUnitSystem units = null;
            bool open = false;
            if (!DA.GetData(0, ref model))
                return;
            // Units are optional, but the Open flag on input 2 is required and stops the solver
            // when missing.
            DA.GetData(1, ref units);
            if (!DA.GetData(2, ref open))
                return;

            if (units != null && !typeof(UnitSystem).IsEnumDefined(units.BaseSystem))
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{units.BaseSystem}' is not a valid unit value");
                return;
            }

            if (model.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{model.TypeName}' is not a referenced instance.");
                return;
            }

            // Extrusions, surfaces, meshes, SubDs and Breps are accepted; other types get a
            // warning and no output.
            switch (model.ObjectType)
            {
                case ObjectType.Extrusion:
                case ObjectType.Surface:
                case ObjectType.Mesh:
                case ObjectType.SubD:
                case ObjectType.Brep:
                    if (units != null)
                    {
                        // The open flag is written as the literal "True" or "False"; when a unit
                        // is present it sits between the Id and that flag, for example
                        // %<Volume("<id>","Meters","False")>%.
                        if (units.BaseSystem == UnitSystem.None || units.BaseSystem == UnitSystem.Unset)
                            DA.SetData(0, $"%<Volume(\"{model.Id}\",\"{(open ? "True" : "False")}\")>%");
                        else
                            DA.SetData(0, $"%<Volume(\"{model.Id}\",\"{units.BaseSystem}\",\"{(open ? "True" : "False")}\")>%");
                    }
                    else
                        DA.SetData(0, $"%<Volume(\"{model.Id}\",\"{(open ? "True" : "False")}\")>%");
                    break;

                default:
                    Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{model.TypeName}' is not a valid object type to perform volume calculation");
                    break;
            }
        }

        /// <summary>
        /// Emits a LayerName field bound to the layer's Id; a layer with no Id is reported as an
        /// error.
        /// </summary>
        static void Layer_LayerName(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelLayer layer = null;
            if (!DA.GetData(0, ref layer))
                return;
            if (layer.Id == null)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input object is not a referenced layer.");
                return;
            }
            DA.SetData(0, $"%<LayerName(\"{layer.Id}\")>%");
        }

        /// <summary>
        /// Emits a BlockName field for a referenced block instance.
        /// </summary>
        static void Block_BlockName(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject instance = null;
            if (!DA.GetData(0, ref instance))
                return;
            // Both conditions share one error: the object must have an Id and its ObjectType must
            // be InstanceReference.
            if (instance.Id == null || instance.ObjectType != ObjectType.InstanceReference)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input object is not a referenced block instance reference.");
                return;
            }
            DA.SetData(0, $"%<BlockName(\"{instance.Id}\")>%");
        }

        /// <summary>
        /// Same checks as Block_BlockName, but the field reads the block definition's description.
        /// </summary>
        static void Block_BlockDescription(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelObject instance = null;
            if (!DA.GetData(0, ref instance))
                return;
            if (instance.Id == null || instance.ObjectType != ObjectType.InstanceReference)
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input object is not a referenced block instance reference.");
                return;
            }
            DA.SetData(0, $"%<BlockDescription(\"{instance.Id}\")>%");
        }

        /// <summary>
        /// Emits a block attribute field that takes the literal "block" as first argument instead
        /// of an object Id, followed by key, prompt and default value.
        /// </summary>
        static void Block_AttributeText(IGH_Component Owner, IGH_DataAccess DA)
        {
            string key = null;
            string prompt = null;
            string value = null;
            // A missing or whitespace-only key stops the solver silently, with no runtime message.
            if (!DA.GetData(0, ref key) || string.IsNullOrWhiteSpace(key))
                return;

            // Prompt and value are optional, so the results of both reads are discarded and the
            // variables stay null when nothing is connected.
            _ = DA.GetData(1, ref prompt);
            _ = DA.GetData(2, ref value);

            // A missing prompt falls back to the key and a missing value to an empty string; for
            // key "Rev" with no other input the output is %<UserText("block","Rev","Rev","")>%.
            DA.SetData(0, $"%<UserText(\"block\",\"{key}\",\"{prompt ?? key}\",\"{value ?? string.Empty}\")>%");
        }

        /// <summary>
        /// Emits a BlockInstanceCount field for a block definition, identified by its Path rather
        /// than by an Id.
        /// </summary>
        static void Block_InstanceCount(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelInstanceDefinition instance = null;
            if (!DA.GetData(0, ref instance))
                return;
            DA.SetData(0, $"%<BlockInstanceCount(\"{instance.Path}\")>%");
        }

        /// <summary>
        /// Constant field with no inputs; the current page name is resolved by Rhino when the text
        /// is displayed.
        /// </summary>
        static void Layout_Name(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<PageName()>%");
        }

        /// <summary>
        /// Emits a LayoutUserText field, bound to a specific layout when one is given and left
        /// unbound otherwise.
        /// </summary>
        static void Layout_UserText(IGH_Component Owner, IGH_DataAccess DA)
        {
            ModelPageViewport layout = null;
            string key = "";
            // The layout input is optional, so a failed read is not treated as an error and layout
            // stays null.
            DA.GetData(0, ref layout);
            // The key is required; a missing or whitespace-only key stops the solver without a
            // message.
            if (!DA.GetData(1, ref key) || string.IsNullOrWhiteSpace(key))
                return;

            // Without a layout only the key is written, for example %<LayoutUserText("Sheet")>%;
            // with a layout its Id comes first.
            if (layout == null)
                DA.SetData(0, $"%<LayoutUserText(\"{key}\")>%");
            else
                DA.SetData(0, $"%<LayoutUserText(\"{layout.Id}\",\"{key}\")>%");
        }

        /// <summary>
        /// Constant field for the paper size name of the current layout.
        /// </summary>
        static void Layout_SizeName(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<PaperName()>%");
        }

        /// <summary>
        /// Constant field for the page width.
        /// </summary>
        static void Layout_Width(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<PageWidth()>%");
        }

        /// <summary>
        /// Constant field for the page height.
        /// </summary>
        static void Layout_Height(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<PageHeight()>%");
        }

        /// <summary>
        /// Emits a PageNumber field, adding an integer offset inside the formula when it is not
        /// zero.
        /// </summary>
        static void Layout_PageNumber(IGH_Component Owner, IGH_DataAccess DA)
        {
            int offset = 0;
            if (!DA.GetData(0, ref offset))
                return;

            // An offset of 0 gives the bare %<PageNumber()>%; an offset of 2 gives %<PageNumber()
            // + 2>%, and a negative offset such as -1 is written as "+ -1".
            if (offset == 0)
                DA.SetData(0, $"%<PageNumber()>%");
            else
                DA.SetData(0, $"%<PageNumber() + {offset}>%");
        }

        /// <summary>
        /// Constant field for the total number of pages.
        /// </summary>
        static void Layout_NumPages(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<NumPages()>%");
        }

        /// <summary>
        /// Emits a FileName field whose numeric argument encodes which parts of the file name to
        /// leave out.
        /// </summary>
        static void Document_FileName(IGH_Component Owner, IGH_DataAccess DA)
        {
            // The true initial values are only used if reading fails, and in that case the solver
            // returns before using them.
            bool full = true;
            bool extension = true;
            if (!DA.GetData(0, ref full))
                return;
            if (!DA.GetData(1, ref extension))
                return;

            // Bit 1 is set when the full path is not wanted and bit 2 when the extension is not
            // wanted, so the code ranges from 0 to 3.
            var value = 0;
            if (!full)
                value += 1;
            if (!extension)
                value += 2;

            // Code 0 uses the argument-less form; for example full = false and extension = true
            // gives %<FileName("1")>%.
            if (value == 0)
                DA.SetData(0, "%<FileName>%");
            else
                DA.SetData(0, $"%<FileName(\"{value}\")>%");
        }

        /// <summary>
        /// Constant field for the document notes.
        /// </summary>
        static void Document_Notes(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<Notes()>%");
        }

        /// <summary>
        /// Emits a DocumentText field for the given key.
        /// </summary>
        static void Document_UserText(IGH_Component Owner, IGH_DataAccess DA)
        {
            string key = "";
            if (!DA.GetData(0, ref key))
                return;
            // Empty or whitespace-only keys get a warning and no output.
            if (string.IsNullOrWhiteSpace(key))
            {
                Owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Key cannot be empty or null");
                return;
            }
            DA.SetData(0, $"%<DocumentText(\"{key}\")>%");
        }

        /// <summary>
        /// Constant field for the document's model units.
        /// </summary>
        static void Document_ModelUnits(IGH_Component Owner, IGH_DataAccess DA)
        {
            DA.SetData(0, "%<ModelUnits()>%");
        }

        /// <summary>
        /// Emits a DateModified field using a format string and, when valid, a culture name.
        /// </summary>
        static void Document_DateModified(IGH_Component Owner, IGH_DataAccess DA)
        {
            AnnotationDateTimeFormat format = null;
            GH_Culture culture = null;
            // The format input is required; without it nothing is written.
            if (!DA.GetData(0, ref format))
                return;
            // The culture input is optional, so its read result is ignored and culture stays null
            // when nothing is supplied.
            DA.GetData(1, ref culture);

            // A null or invalid culture drops the second argument, leaving only the format;
            // otherwise the culture's Name is appended as a second quoted argument.
            if (culture == null || !culture.IsValid)
                DA.SetData(0, $"%<DateModified(\"{format.Value}\")>%");
            else
                DA.SetData(0, $"%<DateModified(\"{format.Value}\", \"{culture.Value.Name}\")>%");
        }

        /// <summary>
        /// Same flow as Document_DateModified, but emits a Date field for the current date instead
        /// of the modification date.
        /// </summary>
        static void Generic_CurrentDate(IGH_Component Owner, IGH_DataAccess DA)
        {
            AnnotationDateTimeFormat format = null;
            GH_Culture culture = null;
            if (!DA.GetData(0, ref format))
                return;
            DA.GetData(1, ref culture);

            // Culture handling matches Document_DateModified: missing or invalid culture drops the
            // second argument.
            if (culture == null || !culture.IsValid)
                DA.SetData(0, $"%<Date(\"{format.Value}\")>%");
            else
                DA.SetData(0, $"%<Date(\"{format.Value}\", \"{culture.Value.Name}\")>%");
        }

        #endregion Method(Solver)

        /// <summary>
        /// Runs once before the type is first used and fills the registry; each entry's Params
        /// order must match the input indices its Solve method reads.
        /// </summary>
        static TextFieldSolver()
        {
            // These parameter objects are created once here, so every lookup of a preset returns
            // the same IGH_Param instances.
            _Solvers = new List<TextFieldSolver>
            {
                new TextFieldSolver
                {
                    // Ids combine category and field and must stay unique across all entries for
                    // Solvers to build its dictionary.
                    Id = "Object-Name",
                    Category = "Object",
                    Name = "Name",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Single model-object input read at index 0 by Object_Name.
                            Name = "Object",
                            NickName = "O",
                            Description = "Object to extract its name"
                        }
                    },
                    Solve = Object_Name,
                },

                new TextFieldSolver
                {
                    Id = "Object-Layer",
                    Category = "Object",
                    Name = "Layer",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Input 0 for Object_Layer, which requires the object to have an Id.
                            Name = "Object",
                            NickName = "O",
                            Description = "Object to extract its layer"
                        }
                    },
                    Solve = Object_Layer,
                },

                new TextFieldSolver
                {
                    Id = "Object-UserText",
                    Category = "Object",
                    Name = "User Text",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Input 0 of two; the key parameter that follows is read at index 1.
                            Name = "Object",
                            NickName = "O",
                            Description = "Object to extract its user text"
                        },
                        new Param_String
                        {
                            Name = "Key",
                            NickName = "K",
                            Description = "User Text Key"
                        },
                    },
                    Solve = Object_UserText,
                },

                new TextFieldSolver
                {
                    Id = "Object-PointCoordinate",
                    Category = "Object",
                    Name = "Point Coordinate",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Inputs 1 to 3 default to true, so all three axes are included in the
                            // flags unless a toggle is set to false.
                            Name = "Object",
                            NickName = "O",
                            Description = "Point to extract the World XYZ coordinates"
                        },
                        new Param_Boolean
                        {
                            Name = "X-coordinate",
                            NickName = "X",
                            Description = "Include X-coordinate"
                        }.SetDefaultValue(true),
                        new Param_Boolean
                        {
                            Name = "Y-coordinate",
                            NickName = "Y",
                            Description = "Include Y-coordinate"
                        }.SetDefaultValue(true),
                        new Param_Boolean
                        {
                            Name = "Z-coordinate",
                            NickName = "Z",
                            Description = "Include Z-coordinate"
                        }.SetDefaultValue(true),
                    },
                    Solve = Object_PointCoordinate,
                },

                new TextFieldSolver
                {
                    Id = "Object-CurveLength",
                    Category = "Object",
                    Name = "Curve Length",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Units are marked optional, which matches Object_CurveLength ignoring
                            // the result of reading index 1.
                            Name = "Object",
                            NickName = "O",
                            Description = "Curve to calculate length"
                        },
                        new Param_ModelUnitSystem
                        {
                            Name = "Units",
                            NickName = "U",
                            Description = "Units",
                            Optional = true
                        },
                    },
                    Solve = Object_CurveLength,
                },

                new TextFieldSolver
                {
                    Id = "Object-SurfaceArea",
                    Category = "Object",
                    Name = "Surface Area",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Object at index 0 and optional units at index 1, matching
                            // Object_SurfaceArea.
                            Name = "Object",
                            NickName = "O",
                            Description = "Object to calculate surface area"
                        },
                        new Param_ModelUnitSystem
                        {
                            Name = "Units",
                            NickName = "U",
                            Description = "Units",
                            Optional = true
                        },
                    },
                    Solve = Object_SurfaceArea,
                },

                new TextFieldSolver
                {
                    Id = "Object-SolidVolume",
                    Category = "Object",
                    Name = "Solid Volume",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // The third input, the Open flag, defaults to false, so open objects
                            // are disallowed unless set otherwise.
                            Name = "Object",
                            NickName = "O",
                            Description = "Object to calculate solid volume"
                        },
                        new Param_ModelUnitSystem
                        {
                            Name = "Units",
                            NickName = "U",
                            Description = "Units",
                            Optional = true
                        },
                        new Param_Boolean
                        {
                            Name = "Open",
                            NickName = "O",
                            Description = "Allow Open Objects"
                        }.SetDefaultValue(false),
                    },
                    Solve = Object_SolidVolume
                },

                new TextFieldSolver
                {
                    Id = "Layer-LayerName",
                    Category = "Layer",
                    Name = "Name",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelLayer
                        {
                            // Layer input read at index 0 by Layer_LayerName.
                            Name = "Layer",
                            NickName = "L",
                            Description = "Layer to retreive its name"
                        },
                    },
                    Solve = Layer_LayerName,
                },

                new TextFieldSolver
                {
                    Id = "Block-BlockName",
                    Category = "Block",
                    Name = "Name",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Must be a referenced object whose ObjectType is InstanceReference,
                            // or Block_BlockName reports an error.
                            Name = "Block Instance",
                            NickName = "Bi",
                            Description = "Block Instance to retreive definition name"
                        },
                    },
                    Solve = Block_BlockName,
                },

                new TextFieldSolver
                {
                    Id = "Block-BlockDescription",
                    Category = "Block",
                    Name = "Description",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelObject
                        {
                            // Same requirement as for the block name preset.
                            Name = "Block Instance",
                            NickName = "Bi",
                            Description = "Block Instance to retreive definition description"
                        },
                    },
                    Solve = Block_BlockDescription,
                },

                new TextFieldSolver
                {
                    Id = "Block-AttributeText",
                    Category = "Block",
                    Name = "Attribute Text",
                    Params = new IGH_Param[]
                    {
                        new Param_String
                        {
                            // Key is required, while the prompt and value that follow are optional
                            // and have fallbacks in Block_AttributeText.
                            Name = "Key",
                            NickName = "K",
                            Description = "Key"
                        },
                        new Param_String
                        {
                            Name = "Prompt",
                            NickName = "P",
                            Description = "Prompt",
                            Optional = true
                        },
                        new Param_String
                        {
                            Name = "Value",
                            NickName = "V",
                            Description = "Default Value",
                            Optional = true
                        },
                    },
                    Solve = Block_AttributeText
                },

                new TextFieldSolver
                {
                    Id = "Block-InstanceCount",
                    Category = "Block",
                    Name = "Instance Count",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelInstanceDefinition
                        {
                            // Block definition input whose Path is written into the count field.
                            Name = "Block Definition",
                            NickName = "Bd",
                            Description = "Block Definition to count"
                        },
                    },
                    Solve = Block_InstanceCount
                },

                new TextFieldSolver
                {
                    Id = "Layout-Name",
                    Category = "Layout",
                    Name = "Name",
                    Params = new IGH_Param[0],
                    Solve = Layout_Name,
                },

                new TextFieldSolver
                {
                    Id = "Layout-UserText",
                    Category = "Layout",
                    Name = "User Text",
                    Params = new IGH_Param[]
                    {
                        new Param_ModelPageViewport
                        {
                            // Layout is optional at index 0; without it the field is emitted with
                            // only the key.
                            Name = "Layout",
                            NickName = "L",
                            Description = "Layout",
                            Optional = true
                        },
                        new Param_String
                        {
                            Name = "Key",
                            NickName = "K",
                            Description = "Key"
                        }
                    },
                    Solve = Layout_UserText
                },

                new TextFieldSolver
                {
                    Id = "Layout-SizeName",
                    Category = "Layout",
                    Name = "Size Name",
                    Params = new IGH_Param[0],
                    Solve = Layout_SizeName
                },

                new TextFieldSolver
                {
                    Id = "Layout-Width",
                    Category = "Layout",
                    Name = "Width",
                    Params = new IGH_Param[0],
                    Solve = Layout_Width
                },

                new TextFieldSolver
                {
                    Id = "Layout-Height",
                    Category = "Layout",
                    Name = "Height",
                    Params = new IGH_Param[0],
                    Solve = Layout_Height
                },

                new TextFieldSolver
                {
                    Id = "Layout-PageNumber",
                    Category = "Layout",
                    Name = "Page Number",
                    Params = new IGH_Param[]
                    {
                        new Param_Integer
                        {
                            // Default offset of 0 produces the plain page-number field.
                            Name = "Offset",
                            NickName = "O",
                            Description = "Offset value to be added or subtracted from the Layout page number"
                        }.SetDefaultValue(0)
                    },
                    Solve = Layout_PageNumber
                },

                new TextFieldSolver
                {
                    Id = "Layout-NumPages",
                    Category = "Layout",
                    Name = "Number of Pages",
                    Params = new IGH_Param[0],
                    Solve = Layout_NumPages
                },

                new TextFieldSolver
                {
                    Id = "Document-FileName",
                    Category = "Document",
                    Name = "Name",
                    Params = new IGH_Param[]
                    {
                        new Param_Boolean
                        {
                            // Both flags default to false, so with no input changes
                            // Document_FileName computes 1 + 2 = 3 and emits %<FileName("3")>%.
                            Name = "Full Path",
                            NickName = "P",
                            Description = "Include full path"
                        }.SetDefaultValue(false),
                        new Param_Boolean
                        {
                            Name = "Extension",
                            NickName = "E",
                            Description = "Include file extension"
                        }.SetDefaultValue(false)
                    },
                    Solve = Document_FileName
                },
                new TextFieldSolver
                {
                    Id = "Document-Notes",
                    Category = "Document",
                    Name = "Notes",
                    Params = new IGH_Param[0],
                    Solve = Document_Notes,
                },
                new TextFieldSolver
                {
                    Id = "Document-UserText",
                    Category = "Document",
                    Name = "User Text",
                    Params = new IGH_Param[]
                    {
                        new Param_String
                        {
                            // Key read at index 0 by Document_UserText.
                            Name = "Key",
                            NickName = "K",
                            Description = "Document Key"
                        }
                    },
                    Solve = Document_UserText,
                },
                new TextFieldSolver
                {
                    Id = "Document-ModelUnits",
                    Category = "Document",
                    Name = "Model Units",
                    Params = new IGH_Param[0],
                    Solve = Document_ModelUnits,
                },
                new TextFieldSolver()
                {
                    Id = "Document-Date",
                    Category = "Document",
                    Name = "Date Modified",
                    Params = new IGH_Param[]
                    {
                        new Param_DateTimeFormat
                        {
                            // The default format string is copied verbatim into the formula, and
                            // the invariant culture is the default for the optional culture input.
                            Name = "Format",
                            NickName = "F",
                            Description = "Date Time Format"
                        }.SetDefaultValue("yyyy/MM/ddTHH:mm:ss"),
                        new Param_Culture()
                        {
                            Name = "Culture",
                            NickName = "C",
                            Description = "Culture",
                            Optional = true
                        }.SetDefaultValue(CultureInfo.InvariantCulture),
                    },
                    Solve = Document_DateModified
                },
                new TextFieldSolver()
                {
                    Id = "Generic-CurrentDate",
                    Category = "Document",
                    Name = "Current Date",
                    Params = new IGH_Param[]
                    {
                        new Param_DateTimeFormat
                        {
                            // Same inputs and defaults as the Date Modified preset; this entry is
                            // listed under the Document category even though its Id starts with
                            // "Generic".
                            Name = "Format",
                            NickName = "F",
                            Description = "Date Time Format"
                        }.SetDefaultValue("yyyy/MM/ddTHH:mm:ss"),
                        new Param_Culture()
                        {
                            Name = "Culture",
                            NickName = "C",
                            Description = "Culture",
                            Optional = true
                        }.SetDefaultValue(CultureInfo.InvariantCulture),
                    },
                    Solve = Generic_CurrentDate
                },
            };
        }
    }
}
