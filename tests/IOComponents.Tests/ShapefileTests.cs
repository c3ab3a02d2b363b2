using IOComponents.ImporterSHP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace IOComponents.Tests
{
  public class ShapefileTests : IDisposable
  {
    readonly string folder = Path.Combine(Path.GetTempPath(), "ShapefileTests_" + Guid.NewGuid().ToString("N"));

    public ShapefileTests() { Directory.CreateDirectory(folder); }
    public void Dispose() { Directory.Delete(folder, true); }

    static List<Shape> ReadAll(string path)
    {
      using (var shapefile = new Shapefile(path, "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=dBase IV"))
      {
        return shapefile.ToList();
      }
    }

    static void AssertXY(double x, double y, ShapeCoordinate p)
    {
      Assert.Equal(x, p.X);
      Assert.Equal(y, p.Y);
    }

    [Fact]
    public void ReadsEachRecordTypeWithItsCoordinatesAndParts()
    {
      var path = ShapefileWriter.Write(folder, "all",
        ShapefileWriter.Point(ShapeType.Point, 1.5, -2.25),
        ShapefileWriter.Parts(ShapeType.PolyLine, new[] { new[] { 0d, 0, 10, 0, 10, 5 }, new[] { 20d, 20, 30, 40 } }),
        ShapefileWriter.Parts(ShapeType.Polygon, new[] { new[] { 0d, 0, 0, 1, 1, 1, 0, 0 } }),
        ShapefileWriter.MultiPoint(ShapeType.MultiPoint, new[] { 7d, 8, -9, 1e6 }));

      var shapes = ReadAll(path);
      Assert.Equal(4, shapes.Count);

      var point = Assert.IsType<ShapePoint>(shapes[0]);
      Assert.Equal(ShapeType.Point, point.Type);
      AssertXY(1.5, -2.25, point.Point);

      var line = Assert.IsType<ShapePolyLine>(shapes[1]);
      var lineParts = line.Parts.ToArray();
      Assert.Equal(2, lineParts.Length);
      Assert.Equal(3, lineParts[0].Length);
      AssertXY(10, 5, lineParts[0][2]);
      Assert.Equal(2, lineParts[1].Length);
      AssertXY(20, 20, lineParts[1][0]);
      AssertXY(30, 40, lineParts[1][1]);

      var polygon = Assert.IsType<ShapePolygon>(shapes[2]);
      var ring = Assert.Single(polygon.Parts);
      Assert.Equal(4, ring.Length);
      AssertXY(1, 1, ring[2]);

      var multi = Assert.IsType<ShapeMultiPoint>(shapes[3]);
      var points = multi.Points.ToArray();
      Assert.Equal(2, points.Length);
      AssertXY(7, 8, points[0]);
      AssertXY(-9, 1e6, points[1]);
    }

    [Fact]
    public void ReadsZAndMVariantsAsTheir2DKind()
    {
      // The trailing doubles stand for the Z and M data, which the reader skips by content length.
      var path = ShapefileWriter.Write(folder, "zm",
        ShapefileWriter.Point(ShapeType.PointZ, 3, 4, 99, 98),
        ShapefileWriter.Point(ShapeType.PointM, 5, 6, 97),
        ShapefileWriter.Parts(ShapeType.PolyLineZ, new[] { new[] { 1d, 2, 3, 4 } }, 0, 1, 50, 51),
        ShapefileWriter.Parts(ShapeType.PolygonM, new[] { new[] { 0d, 0, 2, 0, 2, 2, 0, 0 } }, 0, 1, 2, 3, 4, 5),
        ShapefileWriter.MultiPoint(ShapeType.MultiPointZ, new[] { 8d, 9 }, 0, 0, 12),
        ShapefileWriter.Point(ShapeType.Point, 10, 11));

      var shapes = ReadAll(path);
      Assert.Equal(new[] { ShapeType.PointZ, ShapeType.PointM, ShapeType.PolyLineZ, ShapeType.PolygonM, ShapeType.MultiPointZ, ShapeType.Point }, shapes.Select(s => s.Type).ToArray());

      AssertXY(3, 4, Assert.IsType<ShapePoint>(shapes[0]).Point);
      AssertXY(5, 6, Assert.IsType<ShapePoint>(shapes[1]).Point);
      var line = Assert.Single(Assert.IsType<ShapePolyLine>(shapes[2]).Parts);
      Assert.Equal(2, line.Length);
      AssertXY(3, 4, line[1]);
      Assert.Equal(4, Assert.Single(Assert.IsType<ShapePolygon>(shapes[3]).Parts).Length);
      AssertXY(8, 9, Assert.Single(Assert.IsType<ShapeMultiPoint>(shapes[4]).Points));
      AssertXY(10, 11, Assert.IsType<ShapePoint>(shapes[5]).Point);
    }

    [Fact]
    public void SkipsNullAndMultiPatchRecords()
    {
      var path = ShapefileWriter.Write(folder, "skip",
        ShapefileWriter.Record(0),
        ShapefileWriter.Point(ShapeType.Point, 1, 2),
        ShapefileWriter.Record(31, 1, 2, 3, 4, 5),
        ShapefileWriter.Point(ShapeType.Point, 3, 4));

      var shapes = ReadAll(path);
      Assert.Equal(2, shapes.Count);
      AssertXY(1, 2, Assert.IsType<ShapePoint>(shapes[0]).Point);
      AssertXY(3, 4, Assert.IsType<ShapePoint>(shapes[1]).Point);
    }

    [Fact]
    public void RejectsAFileWithoutTheShapefileCode()
    {
      var path = Path.Combine(folder, "bad.shp");
      File.WriteAllBytes(path, new byte[100]);
      Assert.Throws<InvalidDataException>(() => ReadAll(path));
    }
  }

  // Writes a small shape file set (*.shp, *.shx and a *.dbf with one ID field) for the tests.
  internal static class ShapefileWriter
  {
    public static string Write(string folder, string name, params byte[][] records)
    {
      var shp = Path.Combine(folder, name + ".shp");
      var shpLength = 100 + records.Sum(r => 8 + r.Length);
      var shxLength = 100 + 8 * records.Length;

      using (var s = new BinaryWriter(File.Create(shp)))
      using (var x = new BinaryWriter(File.Create(Path.ChangeExtension(shp, ".shx"))))
      {
        WriteHeader(s, shpLength);
        WriteHeader(x, shxLength);
        var offset = 100;
        for (int i = 0; i < records.Length; i++)
        {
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
        d.Write((short) 65);
        d.Write((short) 11);
        d.Write(new byte[20]);
        d.Write(Encoding.ASCII.GetBytes("ID".PadRight(11, '\0')));
        d.Write((byte) 'N');
        d.Write(new byte[4]);
        d.Write(new byte[] { 10, 0 });
        d.Write(new byte[14]);
        d.Write((byte) 0x0D);
        for (int i = 0; i < records.Length; i++) { d.Write(Encoding.ASCII.GetBytes(" " + (i + 1).ToString().PadLeft(10))); }
        d.Write((byte) 0x1A);
      }

      return shp;
    }

    // A record's content: the shape type followed by the given doubles.
    public static byte[] Record(int type, params double[] values)
    {
      var bytes = new byte[4 + 8 * values.Length];
      BitConverter.GetBytes(type).CopyTo(bytes, 0);
      for (int i = 0; i < values.Length; i++) { BitConverter.GetBytes(values[i]).CopyTo(bytes, 4 + 8 * i); }
      return bytes;
    }

    public static byte[] Point(ShapeType type, double x, double y, params double[] tail)
    {
      return Record((int) type, new[] { x, y }.Concat(tail).ToArray());
    }

    // xy holds the points as x0, y0, x1, y1...
    public static byte[] MultiPoint(ShapeType type, double[] xy, params double[] tail)
    {
      var bytes = new List<byte>(Record((int) type, 0, 0, 0, 0));
      bytes.AddRange(BitConverter.GetBytes(xy.Length / 2));
      bytes.AddRange(xy.Concat(tail).SelectMany(BitConverter.GetBytes));
      return bytes.ToArray();
    }

    // Each part holds its points as x0, y0, x1, y1...
    public static byte[] Parts(ShapeType type, double[][] parts, params double[] tail)
    {
      var bytes = new List<byte>(Record((int) type, 0, 0, 0, 0));
      bytes.AddRange(BitConverter.GetBytes(parts.Length));
      bytes.AddRange(BitConverter.GetBytes(parts.Sum(p => p.Length / 2)));
      var start = 0;
      foreach (var part in parts) { bytes.AddRange(BitConverter.GetBytes(start)); start += part.Length / 2; }
      bytes.AddRange(parts.SelectMany(p => p).Concat(tail).SelectMany(BitConverter.GetBytes));
      return bytes.ToArray();
    }

    static void WriteHeader(BinaryWriter w, int length)
    {
      WriteBigEndian(w, 9994);
      w.Write(new byte[20]);
      WriteBigEndian(w, length / 2);
      w.Write(1000);
      w.Write(0);
      w.Write(new byte[64]);
    }

    static void WriteBigEndian(BinaryWriter w, int value)
    {
      var bytes = BitConverter.GetBytes(value);
      Array.Reverse(bytes);
      w.Write(bytes);
    }
  }
}
