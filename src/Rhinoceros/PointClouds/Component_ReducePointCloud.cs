/*
 * Reduces a Rhino point cloud to a requested number of points by taking a random subsample with
 * RhinoCommon. The solve stops without output when either input cannot be read, the cloud is
 * missing, invalid or empty, or the sample count is zero or negative.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;

namespace IOComponents.Rhinoceros.PointClouds
{
    public class Component_ReducePointCloud : ZuiComponent
    {
        #region Parameters

        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition
            (
                new Param_PointCloud()
                {
                    Name = "Cloud",
                    NickName = "Pc",
                    Description = "Point Cloud to reduce",
                }
            ),
            new ParamDefinition
            (
                new Param_Integer()
                {
                    Name = "Samples",
                    NickName = "S",
                    Description = "The number of points the new point cloud should contain",
                }
            )
        };

        /// <summary>
        /// Single output holding the subsample, written by name at index zero.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition
            (
                new Param_PointCloud()
                {
                    Name = "Cloud",
                    NickName = "Pc",
                    Description = "A subsample of the original point cloud",
                }
            ),
        };

        #endregion

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        public override Guid ComponentGuid => new Guid("{c64901d0-c4ad-4d2a-b389-6f7c6fbe318d}");

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("PointCloudReducePoints");

        public Component_ReducePointCloud() : base
        (
            "Reduce " + "Point" + " " + "Cloud", // Name
            "Reduce", // NickName
            "Reduce the number of points in a point cloud", // Description
            // Category > SubCategory
            "Vector", // Category
            "Point" // SubCategory
        )
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var idx = 0;

            if (!TryGetData(DA, inputs[idx++].Param.Name, out GH_PointCloud cloud))
            {
                // Cancel if reading data failed
                return;
            }

            if (!TryGetData(DA, inputs[idx++].Param.Name, out GH_Integer count))
            {
                // Cancel if reading data failed
                return;
            }

            // An invalid or empty cloud is rejected before sampling, so a subsample is only
            // requested from a cloud that has points.
            if (cloud is null || !cloud.Value.IsValid || cloud.Value.Count <= 0)
            {
                return;
            }

            // Rejecting zero and negative counts also keeps the later cast to uint from wrapping.
            // Without this check, -1 would become 4294967295.
            if (count is null || count.Value <= 0)
            {
                return;
            }

            idx = 0;

            // The index is not advanced because there is only one output. The count has already
            // been checked as positive, so the cast keeps its value.
            TrySetData(DA, outputs[idx].Param.Name, () => cloud.Value.GetRandomSubsample((uint)count.Value));
        }
    }
}
