/*
 * Registers a primary-exposure model-objects query in the Objects subcategory and takes all its
 * querying behavior from QueryObjects. Its only addition renames an input named "Page" to _Layout_
 * when the component is added to a document.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryModelObjects : QueryObjects
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{3ED98048-ED09-41EF-B378-74C60C8D3E9A}");
        protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryGeometry");

        public QueryModelObjects() : base("Query Model Objects", "M-Objects", "Query a Rhino document for all available model objects", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectsSubcategory)
        {
        }

        public override void AddedToDocument(GH_Document document)
        {
            // Don't forget we need to call the base
            if (Input<IGH_Param>(Params, "Page") is IGH_Param pageParam)
                pageParam.Name = _Layout_;

            base.AddedToDocument(document);
        }
    }
}
