/*
 * Reads a delimited text file and turns each data line into a Grasshopper point. SolveInstance
 * collects the file path, separator, optional comment prefix and three column indices from the
 * inputs. It reads the whole file, skips blank lines, comment lines and lines without the
 * separator, and splits the rest into fragments. The fragments at the chosen indices are parsed as
 * X, Y and Z, and the resulting points are output as one list in file order.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Globalization;
using Grasshopper.Kernel.Parameters;

namespace IOComponents.ImporterPoints
{
    public class PointImporter : GH_Component
    {

        #region ctor

        public PointImporter()
            : base("Import Coordinates", "Coords", "Import point coordinates from generic text files.", "Params", "Input")
        {

        }


        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.ImportXYZ_24x24; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }
        public override Guid ComponentGuid { get { return new Guid("{B8A66384-FC66-4574-A8A9-AD18E610D623}"); } }

        #endregion

        #region I/O

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Param_FilePath pFile = new Param_FilePath();
            pFile.FileFilter = "All files|*.*|Text files (*.txt)|*.txt";
            // The component re-solves when the chosen file changes on disk.
            pFile.ExpireOnFileEvent = true;
            pManager.AddParameter(pFile, "File", "F", "Location of point text file", GH_ParamAccess.item);
            pManager.AddTextParameter("Separator", "S", "Coordinate fragment separator", GH_ParamAccess.item, ",");
            pManager.AddTextParameter("Comment", "C", "Optional comment line start", GH_ParamAccess.item);

            pManager.AddIntegerParameter("X Index", "X", "Index of point X coordinate", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Y Index", "Y", "Index of point Y coordinate", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Z Index", "Z", "Index of point Z coordinate", GH_ParamAccess.item, 2);

            // Index 2 is the comment input, so leaving it empty does not stop the solution, and
            // its GetData result is ignored.
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Imported points", GH_ParamAccess.list);
        }

        #endregion

        #region Solver

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sFileName = null;
            string sSeparator = string.Empty;
            string sComment = string.Empty;


            int iXFrom = -1;
            int iYFrom = -1;
            int iZFrom = -1;

            // Access the input parameter
            if (!DA.GetData<string>(0, ref sFileName)) return;
            if (!DA.GetData<string>(1, ref sSeparator)) return;
            DA.GetData<string>(2, ref sComment);

            if (!DA.GetData<int>(3, ref iXFrom)) return;
            if (!DA.GetData<int>(4, ref iYFrom)) return;
            if (!DA.GetData<int>(5, ref iZFrom)) return;

            // A zero-length separator cannot delimit fields, so the solution stops with an error.
            if (string.IsNullOrEmpty(sSeparator))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Separator may not be zero-length");
                return;
            }

            // Keeps the comment non-null so the Length check in the loop cannot throw.
            if (string.IsNullOrEmpty(sComment))
            {
                sComment = string.Empty;
            }

            string[] sLines = null;

            // A read failure is reported as an error and leaves sLines null, so the check below
            // returns with no output.
            try
            {
                sLines = System.IO.File.ReadAllLines(sFileName);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error while parsing file: " + e.Message);
            }

            if (sLines == null) return;

            List<GH_Point> values = new List<GH_Point>();
            string[] sLinebreaks = new string[] { sSeparator };

            foreach (string line in sLines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // The prefix is tested after trimming, with ordinal comparison. With "#" as
                    // the prefix, "  # header" is skipped.
                    if (sComment.Length > 0 && line.Trim().StartsWith(sComment, StringComparison.Ordinal)) continue;

                    // A line lacking the separator produces no point at all, not a zero point.
                    if (line.Contains(sSeparator))
                    {
                        // StringSplitOptions.None keeps empty fragments so indices match column
                        // positions. For example, "1,,3" gives ["1","","3"].
                        string[] sFragments = line.Split(sLinebreaks, StringSplitOptions.None);

                        if (sFragments != null && sFragments.Length > 0)
                        {
                            // A negative or out-of-range index keeps the "0.0" default. A
                            // two-column line "1,2" with Z index 2 yields z = 0.
                            string X = "0.0";
                            string Y = "0.0";
                            string Z = "0.0";

                            if (iXFrom >= 0 && iXFrom < sFragments.Length)
                            {
                                X = sFragments[iXFrom];
                            }

                            if (iYFrom >= 0 && iYFrom < sFragments.Length)
                            {
                                Y = sFragments[iYFrom];
                            }

                            if (iZFrom >= 0 && iZFrom < sFragments.Length)
                            {
                                Z = sFragments[iZFrom];
                            }

                            double x, y, z;

                            // The TryParse results are ignored, so an unparseable fragment, such
                            // as the "" above, becomes 0. The invariant culture fixes '.' as the
                            // decimal mark. NumberStyles.Float tolerates surrounding whitespace.
                            double.TryParse(X, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                            double.TryParse(Y, NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                            double.TryParse(Z, NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                            values.Add(new GH_Point(new Point3d(x, y, z)));
                        }
                    }
                }
            }

            // If no line qualifies, an empty list is output.
            DA.SetDataList(0, values);
        }

        #endregion
    }
}
