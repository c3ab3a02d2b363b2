/*
 * Finds the point of a Rhino point cloud nearest to a given point and outputs its location, its
 * index in the cloud and the distance between them. A missing or invalid input, or a search that
 * returns no index, ends the solve silently, without setting outputs or adding a runtime message.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;

namespace IOComponents.Rhinoceros.PointClouds
{
    public class Component_PointCloudClosestPoint : ZuiComponent
    {
        #region Parameters

        /// <summary>
        /// Both inputs are required, and they are read in this order by a running counter in
        /// SolveInstance.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition
            (
                new Param_Point()
                {
                    Name = nameof(Point),
                    NickName = "P",
                    Description = "The point to search from",
                }
            ),
            new ParamDefinition
            (
                new Param_PointCloud()
                {
                    Name = "Cloud",
                    NickName = "Pc",
                    Description = "Point Cloud to search",
                }
            )
        };

        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition
            (
                new Param_Point()
                {
                    Name = "Closest " + nameof(Point),
                    NickName = "P",
                    Description = "The point in the cloud that is closest to the input point",
                }
            ),
            new ParamDefinition
            (
                new Param_Integer()
                {
                    Name = "Index",
                    NickName = "I",
                    Description = "The index of the closest point in the cloud",
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_Number()
                {
                    Name = "Distance",
                    NickName = "D",
                    Description = "The distance between the closest point in the cloud and the input point",
                },
                ParamRelevance.Primary
            )
        };

        #endregion

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        public override Guid ComponentGuid => new Guid("{6e7f413c-7d1a-45bb-b337-90c3376f6a0b}");

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("PointCloudClosestPoint");

        public Component_PointCloudClosestPoint() : base
        (
            nameof(Point) + " " + "Cloud" + " " + "Closest" + " " + nameof(Point), // Name
            nameof(Point) + " " + "Cloud" + " " + "CP", // NickName
            "Find the closest point in a point cloud", // Description
            // Category > SubCategory
            "Vector", // Category
            nameof(Point) // SubCategory
        )
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reset count
            var count = 0;

            // The point is read as a nullable value, so the check below treats a missing point and
            // an invalid point the same way.
            TryGetData(DA, inputs[count++].Param.Name, out Point3d? point);
            TryGetData(DA, inputs[count++].Param.Name, out GH_PointCloud CloudPtr);

            // Exit if input is null
            if (point?.IsValid != true)
            {
                return;
            }

            if (CloudPtr?.IsValid != true)
            {
                return;
            }

            // ClosestPoint returns the index of the nearest cloud point, and a negative index
            // means no point was found, which is handled below.
            var index = CloudPtr.Value.ClosestPoint(point.Value);

            if (index < 0)
            {
                return;
            }

            // The counter is reused to address the outputs, so it must restart at zero before
            // writing.
            count = 0;

            // All three outputs read the cloud at the same index, so the location and distance
            // always agree with the reported index. The distance is measured from that cloud point
            // to the input point.
            TrySetData(DA, outputs[count++].Param.Name, () => CloudPtr.Value[index].Location);
            TrySetData(DA, outputs[count++].Param.Name, () => index);
            TrySetData(DA, outputs[count++].Param.Name, () => CloudPtr.Value[index].Location.DistanceTo(point.Value));
        }
    }
}
