/*
 * Tests the coordinate and shapefile importers through TestHost, using input files written into a
 * temporary folder. ImportTests writes those files, runs the import steps and compares the text of
 * their outputs and messages. ShapefileWriter produces the .shp, .shx and .dbf files the shapefile
 * test reads, laying out headers and records byte by byte. Point, MultiPoint and Parts build a
 * record's content through Record, and Write wraps each content in a record header and fills the
 * index and attribute files to match.
 */
using IOComponents.ImporterSHP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;
using Xunit;

namespace IOComponents.Tests
{
  public class ImportTests
  {
    [Fact]
    public void ImportCoordinatesReadsPointsFromTheChosenColumns()
    {
      var file = Path.Combine(TestHost.TempFolder(), "points.txt");
      // The lines cover a header comment, an indented comment, an empty middle value, a short row,
      // a row without the separator and an empty line.
      File.WriteAllLines(file, new[] { "# x;y;z", "1;2;3", "  # indented comment", "4;;6", "7;8", "single", "" });
      var host = TestHost.Create();
      // Columns count from 0: X reads column 2, Z column 0 and Y column 1, so 1;2;3 gives {3,2,1},
      // 4;;6 gives {6,0,4}, and 7;8, lacking column 2, gives {0,8,7}.
      var step = host.RunStep("Import Coordinates", "F=" + file, "S=;", "C=#", "X=2", "Z=0");
      // Swapped columns, an empty Y that reads 0, a short row that reads 0, and the row without
      // the separator dropped.
      Assert.Equal(new[] { "{3,2,1}", "{6,0,4}", "{0,8,7}" }, TestHost.Items(step, "Points"));
    }

    [Fact]
    public void ImportCoordinatesReportsAMissingFileAndAnEmptySeparator()
    {
      var host = TestHost.Create();
      // Coords reaches the same component by another name; the missing file is reported as a
      // parsing error and no points come out.
      var missing = host.RunStep("Coords", "F=" + Path.Combine(TestHost.TempFolder(), "none.txt"));
      Assert.Contains(TestHost.Messages(missing, GH_RuntimeMessageLevel.Error), m => m.StartsWith("Error while parsing file:"));
      Assert.Empty(TestHost.Items(missing, "P"));

      var file = Path.Combine(TestHost.TempFolder(), "points.txt");
      File.WriteAllText(file, "1,2,3");
      // An empty S gives a zero-length separator, which is an error.
      var empty = host.RunStep("Coords", "F=" + file, "S=");
      Assert.Contains("Separator may not be zero-length", TestHost.Messages(empty, GH_RuntimeMessageLevel.Error));
    }

    [Fact]
    public void ImportShpGivesPointsAndCurvesAndNamesAMissingCompanion()
    {
      var folder = TestHost.TempFolder();
      // Four records: a point, a one-part three-point polyline, a closed four-point polygon and a
      // two-point multipoint.
      var shp = ShapefileWriter.Write(folder, "sample",
        ShapefileWriter.Point(IOComponents.ImporterSHP.ShapeType.Point, 1.5, -2),
        ShapefileWriter.Parts(IOComponents.ImporterSHP.ShapeType.PolyLine, new[] { new[] { 0d, 0, 10, 0, 10, 5 } }),
        ShapefileWriter.Parts(IOComponents.ImporterSHP.ShapeType.Polygon, new[] { new[] { 0d, 0, 0, 1, 1, 1, 0, 0 } }),
        ShapefileWriter.MultiPoint(IOComponents.ImporterSHP.ShapeType.MultiPoint, new[] { 7d, 8, -9, 1 }));
      var host = TestHost.Create();
      var step = host.RunStep("SHP", "F=" + shp);
      // Points come from both the point and the multipoint records in record order; the polyline
      // and the polygon become curves, and only the polygon yields a region.
      Assert.Equal(new[] { "{1.5,-2,0}", "{7,8,0}", "{-9,1,0}" }, TestHost.Items(step, "Points"));
      Assert.Equal(new[] { "Polyline {0,0,0} {10,0,0} {10,5,0}", "Polyline {0,0,0} {0,1,0} {1,1,0} {0,0,0}" }, TestHost.Items(step, "Curves"));
      Assert.Single(TestHost.Items(step, "Regions"));

      // With the attribute file gone the import fails, naming the project by the file name without
      // its extension.
      File.Delete(Path.ChangeExtension(shp, ".dbf"));
      var missing = host.RunStep("SHP", "F=" + shp);
      Assert.Contains("The *.DBF file for the sample project is missing", TestHost.Messages(missing, GH_RuntimeMessageLevel.Error));
    }
  }

  // Writes a small shape file set (*.shp, *.shx and a *.dbf with one ID field) for the tests.
  internal static class ShapefileWriter
  {
    /// <summary>
    /// Record numbers start at 1 and lengths are stored in 16-bit words, so byte counts are halved.
    /// A Point record's content is 20 bytes, so its record takes 28 bytes in the .shp and the next
    /// one starts 28 bytes later.
    /// </summary>
    public static string Write(string folder, string name, params byte[][] records)
    {
      var shp = Path.Combine(folder, name + ".shp");
      // Lengths in bytes: the 100-byte header, then each content plus its 8-byte record header in
      // the .shp, or one 8-byte index entry per record in the .shx.
      var shpLength = 100 + records.Sum(r => 8 + r.Length);
      var shxLength = 100 + 8 * records.Length;

      using (var s = new BinaryWriter(File.Create(shp)))
      using (var x = new BinaryWriter(File.Create(Path.ChangeExtension(shp, ".shx"))))
      {
        WriteHeader(s, shpLength);
        WriteHeader(x, shxLength);
        // Byte position of the current record in the .shp, starting just past the header; the .shx
        // stores it halved.
        var offset = 100;
        for (int i = 0; i < records.Length; i++)
        {
          // Record header: the number, then the content length in words, both big-endian.
          WriteBigEndian(s, i + 1);
          WriteBigEndian(s, records[i].Length / 2);
          s.Write(records[i]);
          WriteBigEndian(x, offset / 2);
          WriteBigEndian(x, records[i].Length / 2);
          offset += 8 + records[i].Length;
        }
      }

      using (var d = new BinaryWriter(File.Create(Path.ChangeExtension(shp, ".dbf"))))
      {
        d.Write(new byte[] { 3, 126, 1, 1 });
        d.Write(records.Length);
        // Header length 65: the 32-byte file header, one 32-byte field descriptor and the
        // terminator byte written below.
        d.Write((short) 65);
        // Record length 11: one deletion-flag byte plus the 10-character ID field.
        d.Write((short) 11);
        d.Write(new byte[20]);
        // Field descriptor: name padded to 11 bytes, type N, a width of 10 and no decimals, filled
        // to 32 bytes.
        d.Write(Encoding.ASCII.GetBytes("ID".PadRight(11, '\0')));
        d.Write((byte) 'N');
        d.Write(new byte[4]);
        d.Write(new byte[] { 10, 0 });
        d.Write(new byte[14]);
        d.Write((byte) 0x0D);
        // Each record is a blank deletion flag and its 1-based number right-aligned in 10
        // characters, matching the field width.
        for (int i = 0; i < records.Length; i++) { d.Write(Encoding.ASCII.GetBytes(" " + (i + 1).ToString().PadLeft(10))); }
        d.Write((byte) 0x1A);
      }

      return shp;
    }

    // A record's content: the shape type followed by the given doubles.
    public static byte[] Record(int type, params double[] values)
    {
      // The type takes the first 4 bytes and each double 8 more, so Point(type, 1.5, -2) is 20
      // bytes.
      var bytes = new byte[4 + 8 * values.Length];
      BitConverter.GetBytes(type).CopyTo(bytes, 0);
      for (int i = 0; i < values.Length; i++) { BitConverter.GetBytes(values[i]).CopyTo(bytes, 4 + 8 * i); }
      return bytes;
    }

    public static byte[] Point(ShapeType type, double x, double y)
    {
      return Record((int) type, x, y);
    }

    // xy holds the points as x0, y0, x1, y1...
    public static byte[] MultiPoint(ShapeType type, double[] xy)
    {
      // The four zero doubles fill the bounding-box slot; the point count, half of xy's length,
      // follows, then the coordinates.
      var bytes = new List<byte>(Record((int) type, 0, 0, 0, 0));
      bytes.AddRange(BitConverter.GetBytes(xy.Length / 2));
      bytes.AddRange(xy.SelectMany(BitConverter.GetBytes));
      return bytes.ToArray();
    }

    // Each part holds its points as x0, y0, x1, y1...
    public static byte[] Parts(ShapeType type, double[][] parts)
    {
      // After the zero box come the number of parts, the total point count, each part's
      // first-point index, then all coordinates. One part of six numbers gives 1, 3, start 0 and
      // three points.
      var bytes = new List<byte>(Record((int) type, 0, 0, 0, 0));
      bytes.AddRange(BitConverter.GetBytes(parts.Length));
      bytes.AddRange(BitConverter.GetBytes(parts.Sum(p => p.Length / 2)));
      var start = 0;
      foreach (var part in parts) { bytes.AddRange(BitConverter.GetBytes(start)); start += part.Length / 2; }
      bytes.AddRange(parts.SelectMany(p => p).SelectMany(BitConverter.GetBytes));
      return bytes.ToArray();
    }

    /// <summary>
    /// Writes the 100-byte header: 4 + 20 + 4 + 4 + 4 + 64 bytes, with the leading code and the
    /// word length big-endian and the rest little-endian as BinaryWriter writes them; the shape
    /// type slot stays 0.
    /// </summary>
    static void WriteHeader(BinaryWriter w, int length)
    {
      WriteBigEndian(w, 9994);
      w.Write(new byte[20]);
      WriteBigEndian(w, length / 2);
      w.Write(1000);
      w.Write(0);
      w.Write(new byte[64]);
    }

    /// <summary>
    /// Reverses the bytes BitConverter gives before writing, producing the big-endian fields the
    /// header and record headers use.
    /// </summary>
    static void WriteBigEndian(BinaryWriter w, int value)
    {
      var bytes = BitConverter.GetBytes(value);
      Array.Reverse(bytes);
      w.Write(bytes);
    }
  }
}
