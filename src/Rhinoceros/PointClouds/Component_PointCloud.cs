/*
 * Builds or edits a Rhino point cloud from an optional source cloud plus optional per-point lists
 * of locations, normals, colours, extra values and hidden flags, then outputs the cloud and its
 * attribute lists. SolveInstance reads inputs with a running index into the static input table, so
 * the order of that table must match the order of the reads. When no list arrives, the incoming
 * cloud is passed through unchanged and only decomposed. When any list arrives, a new cloud is
 * built, with missing lists taken from the source cloud and short lists stretched by repeating
 * their last value.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Linq;

namespace IOComponents.Rhinoceros.PointClouds
{
    public class Component_PointCloud : ZuiComponent
    {
        #region Parameters

        /// <summary>
        /// Inputs are looked up by the name at a running index, so reordering entries changes which
        /// value each read receives. Every entry is optional, so the component can solve from only
        /// a cloud or only from lists.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition(
                new Param_PointCloud()
                {
                    Name = "Cloud",
                    NickName = "Pc",
                    Description = "Point Cloud",
                    Optional = true,
                },
                ParamRelevance.Binding
            ),
            new ParamDefinition(
                new Param_Point()
                {
                    Name = "Locations",
                    NickName = "L",
                    Description = "The locations of the points in the point cloud",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Vector()
                {
                    Name = "Normals",
                    NickName = "N",
                    Description = "The normal vectors for the point cloud",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Colour()
                {
                    Name = "Colours",
                    NickName = "C",
                    Description = "The colours for the point cloud",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Number()
                {
                    Name = "Extra",
                    NickName = "E",
                    Description = "The extra value can be used to store a user-defined numeric value, such as intensity, with each point in the point cloud",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Boolean()
                {
                    Name = "Hidden",
                    NickName = "H",
                    Description = "The visibility flags for the point cloud.",
                    Access = GH_ParamAccess.list,
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
        };

        /// <summary>
        /// Outputs mirror the inputs so a cloud can be decomposed into the same attribute lists it
        /// was built from. The Locations output is hidden from preview.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition(
                new Param_PointCloud()
                {
                    Name = "Cloud",
                    NickName = "Pc",
                    Description = "Point Cloud",
                },
                ParamRelevance.Binding
            ),
            new ParamDefinition(
                new Param_Point()
                {
                    Name = "Locations",
                    NickName = "L",
                    Description = "The locations of the points in the point cloud",
                    Access = GH_ParamAccess.list,
                    Hidden = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Vector()
                {
                    Name = "Normals",
                    NickName = "N",
                    Description = "The normal vectors for the point cloud",
                    Access = GH_ParamAccess.list,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Colour()
                {
                    Name = "Colours",
                    NickName = "C",
                    Description = "The colours for the point cloud",
                    Access = GH_ParamAccess.list,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Number()
                {
                    Name = "Extra",
                    NickName = "E",
                    Description = "The extra value can be used to store a user-defined numeric value, such as intensity, with each point in the point cloud",
                    Access = GH_ParamAccess.list,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Boolean()
                {
                    Name = "Hidden",
                    NickName = "H",
                    Description = "The visibility flags for the point cloud.",
                    Access = GH_ParamAccess.list,
                },
                ParamRelevance.Primary
            ),
        };

        #endregion

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{2835454d-dc77-459d-a4d4-8f66078d88ca}");

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("PointCloudAttributes");

        /// <summary>
        /// nameof(Point) evaluates to "Point", so the name becomes "Point Cloud Attributes" and the
        /// subcategory "Point".
        /// </summary>
        public Component_PointCloud() : base
        (
            nameof(Point) + " " + "Cloud" + " " + "Attributes", // Name
            nameof(Point) + " " + "Cloud", // NickName
            "Point Cloud Attributes", // Description
            // Category > SubCategory
            "Vector", // Category
            nameof(Point) // SubCategory
        )
        { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var idx = 0;
            // A failed read of the cloud stops the solve. A successful read with no cloud leaves
            // ghPointCloud null, and the list inputs alone can still build a cloud.
            if (!TryGetData(DA, inputs[idx++].Param.Name, out GH_PointCloud ghPointCloud))
            {
                // Cancel if reading data failed
                return;
            }

            // Grab all inputs
            TryGetDataList(DA, inputs[idx++].Param.Name, out Point3d[] locationsInput);
            TryGetDataList(DA, inputs[idx++].Param.Name, out Vector3d[] normalsInput);
            TryGetDataList(DA, inputs[idx++].Param.Name, out System.Drawing.Color[] coloursInput);
            TryGetDataList(DA, inputs[idx++].Param.Name, out double[] extraInput);
            TryGetDataList(DA, inputs[idx++].Param.Name, out bool[] hiddenInput);

            // Holds the source cloud, or null when none was supplied. It is replaced by the
            // rebuilt cloud when lists arrive, and both paths feed the outputs from this variable.
            var pointCloud = ghPointCloud?.Value;

            // grab the point cloud to use
            if (locationsInput != null || normalsInput != null || coloursInput != null || extraInput != null || hiddenInput != null)
            {
                // Any list input triggers a rebuild. Each list left null is filled from the source
                // cloud only if that cloud carries the attribute, so absent attributes stay null
                // and are never written to the new points.
                locationsInput ??= pointCloud?.GetPoints();
                normalsInput ??= pointCloud?.ContainsNormals == true ? pointCloud.GetNormals() : null;
                // A single-element list is exempt because it is applied to every point. A longer
                // list of the wrong length only warns, and the rebuild continues. For example, 5
                // locations with 3 normals warns, while 1 normal does not.
                if (normalsInput?.Length > 1 && normalsInput.Length != locationsInput?.Length)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Number of normal vectors and point locations do not match");
                }

                coloursInput ??= pointCloud?.ContainsColors == true ? pointCloud.GetColors() : null;
                if (coloursInput?.Length > 1 && coloursInput.Length != locationsInput?.Length)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Number of colours and point locations do not match");
                }

                extraInput ??= pointCloud?.ContainsPointValues == true ? pointCloud.GetPointValues() : null;
                if (extraInput?.Length > 1 && extraInput.Length != locationsInput?.Length)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Number of extra values and point locations do not match");
                }

                hiddenInput ??= pointCloud?.ContainsHiddenFlags == true ? pointCloud.Select(x => x.Hidden).ToArray() : null;
                if (hiddenInput?.Length > 1 && hiddenInput.Length != locationsInput?.Length)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Number of hidden values and point locations do not match");
                }

                // The new cloud takes its positions from the locations list, so that list's length
                // fixes how many points read from the attribute lists.
                pointCloud = new PointCloud(locationsInput);

                var count = 0;
                // Each point takes the entry at its own index, or the last entry once the list
                // runs out. With 5 points and colours [red, blue], points 0 and 1 get red and
                // blue, and points 2 to 4 get blue. Entries beyond the point count are ignored.
                foreach (var item in pointCloud)
                {
                    // A null or empty list leaves that attribute unset on the new points, so the
                    // rebuilt cloud only reports attributes that were supplied or inherited.
                    if (normalsInput?.Length > 0)
                    {
                        item.Normal = count < normalsInput.Length ? normalsInput[count] : normalsInput[normalsInput.Length - 1];
                    }

                    if (coloursInput?.Length > 0)
                    {
                        item.Color = count < coloursInput.Length ? coloursInput[count] : coloursInput[coloursInput.Length - 1];
                    }

                    if (extraInput?.Length > 0)
                    {
                        item.PointValue = extraInput.Length == 0 ? 0 : count < extraInput.Length ? extraInput[count] : extraInput[extraInput.Length - 1];
                    }

                    if (hiddenInput?.Length > 0)
                    {
                        // Hidden flags follow the same index-or-last-value rule as the other
                        // attributes.
                        item.Hidden = hiddenInput.Length != 0 && (count < hiddenInput.Length ? hiddenInput[count] : hiddenInput[hiddenInput.Length - 1]);
                    }

                    // The counter advances in step with the enumeration, so it always equals the
                    // index of the current point in the new cloud.
                    count++;
                }

                // Store new point cloud
                ghPointCloud = new GH_PointCloud(pointCloud);
            }

            // Reset index
            idx = 0;

            // Outputs are passed as delegates. Each attribute list is empty rather than null when
            // the cloud lacks that attribute, while Locations gives null when there is no cloud at
            // all.
            TrySetData(DA, outputs[idx++].Param.Name, () => ghPointCloud);
            TrySetDataList(DA, outputs[idx++].Param.Name, () => pointCloud?.GetPoints());
            TrySetDataList(DA, outputs[idx++].Param.Name, () => pointCloud?.ContainsNormals == true ? pointCloud.GetNormals() : Array.Empty<Vector3d>());
            TrySetDataList(DA, outputs[idx++].Param.Name, () => pointCloud?.ContainsColors == true ? pointCloud.GetColors() : Array.Empty<System.Drawing.Color>());
            TrySetDataList(DA, outputs[idx++].Param.Name, () => pointCloud?.ContainsPointValues == true ? pointCloud.GetPointValues() : Array.Empty<double>());
            // Hidden flags are read by enumerating the cloud's items, since they are gathered per
            // point here rather than through a bulk array getter.
            TrySetDataList(DA, outputs[idx++].Param.Name, () => pointCloud?.ContainsHiddenFlags != true ? Array.Empty<bool>() : pointCloud.Select(x => x.Hidden));
        }
    }
}
