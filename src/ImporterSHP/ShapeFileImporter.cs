/*
 * A Grasshopper component that reads a shapefile and outputs its geometry as points, curves and
 * planar regions. It first checks that the .shp, .shx and .dbf siblings of the given path exist.
 * It then picks an OLE DB connection string by process bitness and hands both to Shapefile, whose
 * enumerated shapes are converted by type. Coordinates are flattened to the XY plane with Z set to
 * zero, and failures become runtime error messages.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace IOComponents.ImporterSHP
{
  public class ShapeFileImporter : GH_Component
  {
    public ShapeFileImporter() : base("Import SHP", "SHP", "Import data from GIS *.shp files.", "Params", "Input") { }

    protected override Bitmap Icon => IOComponents.Properties.Resources.ImportSHP_24x24;
    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{aa538b89-3df8-436f-9ae4-bc44525984de}");

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // ExpireOnFileEvent re-solves the component when the chosen file changes on disk.
      var param = new Param_FilePath
      {
        FileFilter = "ESRI Shape files (*.shp)|*.shp",
        ExpireOnFileEvent = true,
      };

      pManager.AddParameter(param, "File", "F", "Location of *.shp file", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points in file", GH_ParamAccess.list);
      pManager.AddCurveParameter("Curves", "C", "Curves in file", GH_ParamAccess.list);
      pManager.AddBrepParameter("Regions", "R", "Regions in file", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string path = null;
      // Nothing is output when the input has no data or is blank.
      if (!DA.GetData(0, ref path)) { return; }
      if (string.IsNullOrWhiteSpace(path)) { return; }

      // Declared outside the try so the parsing error message further down can still name the
      // file.
      var name = string.Empty;

      // FileEvents should make this check redundant
      try
      {
        name = Path.GetFileNameWithoutExtension(path);
        // All three paths are built by swapping the extension, so an input ending in .dbf still
        // resolves to its .shp and .shx siblings.
        var shp = Path.ChangeExtension(path, ".shp");
        var shx = Path.ChangeExtension(path, ".shx");
        var dbf = Path.ChangeExtension(path, ".dbf");

        if (!File.Exists(shp)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The *.SHP file for the {name} project is missing"); return; }
        if (!File.Exists(shx)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The *.SHX file for the {name} project is missing"); return; }
        if (!File.Exists(dbf)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The *.DBF file for the {name} project is missing"); return; }
      }
      catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Unhandled error during file validation: {e.Message}"); return; }

      // Now try operating on the file
      try
      {
        // Open File
        string cs = string.Empty;
        // IntPtr.Size gives the process bitness: 4 selects the Jet 4.0 provider and 8 the ACE 12.0
        // provider. {0} is left as the data source placeholder, and any other size leaves the
        // string empty.
        if (IntPtr.Size == 4) { cs = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=dBase IV"; }
        else if (IntPtr.Size == 8) { cs = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=dBase IV"; }

        // Shapefile receives the input path as given, not the .shp path built above.
        var shapefile = new Shapefile(path, cs);

        // Read Contents
        var pts = new List<GH_Point>();
        var crx = new List<GH_Curve>();
        var bps = new List<GH_Brep>();

        foreach (var shape in shapefile)
        {
          switch (shape.Type)
          {
            // Null shapes carry no geometry and are skipped.
            case ShapeType.Null: break;

            case ShapeType.Point:
            case ShapeType.PointZ:
            case ShapeType.PointM: {
                // The Z and M variants share this branch and are cast to ShapePoint; only X and Y
                // are kept.
                var point = (shape as ShapePoint).Point;
                pts.Add(new GH_Point(new Point3d(point.X, point.Y, 0)));
                break;
              }

            case ShapeType.PolyLine:
            case ShapeType.PolyLineZ:
            case ShapeType.PolyLineM: {
                var line = (shape as ShapePolyLine);
                foreach (var part in line.Parts)
                {
                  // Each part becomes its own polyline curve, with capacity preset to the part's
                  // point count.
                  var lrx = new Polyline(part.Length);
                  foreach (var p in part) { lrx.Add(p.X, p.Y, 0d); }
                  crx.Add(new GH_Curve(new PolylineCurve(lrx)));
                }
                break;
              }

            case ShapeType.Polygon:
            case ShapeType.PolygonZ:
            case ShapeType.PolygonM: {
                var polygon = (shape as ShapePolygon);
                // Every ring is output as a curve and also collected, so CreatePlanarBreps can
                // build the polygon's regions from all its rings at once at document tolerance.
                var rings = new List<Curve>();
                foreach (var part in polygon.Parts)
                {
                  var lrx = new Polyline(part.Length);
                  foreach (var p in part) { lrx.Add(p.X, p.Y, 0d); }
                  var ring = new PolylineCurve(lrx);
                  rings.Add(ring);
                  crx.Add(new GH_Curve(ring));
                }
                var regions = Brep.CreatePlanarBreps(rings, DocumentTolerance());
                // CreatePlanarBreps can return null, and then only the ring curves are output for
                // this polygon.
                if (regions != null)
                {
                  foreach (var region in regions) { bps.Add(new GH_Brep(region)); }
                }
                break;
              }

            case ShapeType.MultiPoint:
            case ShapeType.MultiPointZ:
            case ShapeType.MultiPointM: {
                var points = (shape as ShapeMultiPoint);
                foreach (var p in points.Points)
                {
                  pts.Add(new GH_Point(new Point3d(p.X, p.Y, 0)));
                }
                break;
              }
          }
        }

        // The shapefile is released once every shape has been read, before any output is set.
        shapefile.Dispose();

        // Outputs are set only after the whole file has been read; an exception leaves all three
        // empty.
        DA.SetDataList(0, pts);
        DA.SetDataList(1, crx);
        DA.SetDataList(2, bps);
      }
      catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error while parsing {name}: {e.Message}"); return; }
    }
  }
}
