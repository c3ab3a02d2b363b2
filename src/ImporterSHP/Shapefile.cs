using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace IOComponents.ImporterSHP
{
  public enum EndianOrder { BigEndian, LittleEndian }

  // The shape type codes of the ESRI shapefile format.
  public enum ShapeType
  {
    Null = 0,
    Point = 1,
    PolyLine = 3,
    Polygon = 5,
    MultiPoint = 8,
    PointZ = 11,
    PolyLineZ = 13,
    PolygonZ = 15,
    MultiPointZ = 18,
    PointM = 21,
    PolyLineM = 23,
    PolygonM = 25,
    MultiPointM = 28,
  }

  public struct ShapeCoordinate
  {
    public ShapeCoordinate(double x, double y) { X = x; Y = y; }

    public double X { get; }
    public double Y { get; }
  }

  public abstract class Shape
  {
    protected Shape(ShapeType type) { Type = type; }

    // The type of the record, so a PointZ record keeps PointZ although it is read as a ShapePoint.
    public ShapeType Type { get; }
  }

  public class ShapePoint : Shape
  {
    public ShapePoint(ShapeType type, ShapeCoordinate point) : base(type) { Point = point; }

    public ShapeCoordinate Point { get; }
  }

  public class ShapeMultiPoint : Shape
  {
    public ShapeMultiPoint(ShapeType type, ShapeCoordinate[] points) : base(type) { Points = points; }

    public IEnumerable<ShapeCoordinate> Points { get; }
  }

  public class ShapePolyLine : Shape
  {
    public ShapePolyLine(ShapeType type, ShapeCoordinate[][] parts) : base(type) { Parts = parts; }

    public IEnumerable<ShapeCoordinate[]> Parts { get; }
  }

  public class ShapePolygon : Shape
  {
    public ShapePolygon(ShapeType type, ShapeCoordinate[][] parts) : base(type) { Parts = parts; }

    public IEnumerable<ShapeCoordinate[]> Parts { get; }
  }

  // Reads the records of an ESRI *.shp file. Only the X and Y of each shape are read: the Z and M
  // variants come back as their 2D kind, and Null, MultiPatch and unknown records are skipped.
  public class Shapefile : IEnumerable<Shape>, IDisposable
  {
    const int FileCode = 9994;
    const int HeaderLength = 100;

    private List<Shape> shapes;

    // The attributes live in the *.dbf beside the *.shp; nothing reads them, so the connection
    // string format for them goes unused.
    public Shapefile(string path, string connectionStringFormat)
    {
      shapes = Read(File.ReadAllBytes(Path.ChangeExtension(Path.GetFullPath(path), ".shp")));
    }

    public IEnumerator<Shape> GetEnumerator() => shapes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose()
    {
      shapes = null;
    }

    static List<Shape> Read(byte[] data)
    {
      // Header: file code and file length (in 16-bit words) are big-endian, the rest little-endian.
      if (EndianBitConverter.ToInt32(data, 0, EndianOrder.BigEndian) != FileCode) { throw new InvalidDataException("Not an ESRI shape file"); }

      var end = Math.Min(data.Length, 2L * EndianBitConverter.ToInt32(data, 24, EndianOrder.BigEndian));
      var result = new List<Shape>();

      // Record header: record number and content length (in 16-bit words), both big-endian.
      var offset = HeaderLength;
      while (offset + 8 <= end)
      {
        var length = 2 * EndianBitConverter.ToInt32(data, offset + 4, EndianOrder.BigEndian);
        var content = offset + 8;

        var shape = ReadShape(data, content);
        if (shape != null) { result.Add(shape); }

        offset = content + length;
      }

      return result;
    }

    static Shape ReadShape(byte[] data, int content)
    {
      var type = (ShapeType) EndianBitConverter.ToInt32(data, content, EndianOrder.LittleEndian);
      switch (type)
      {
        case ShapeType.Point:
        case ShapeType.PointZ:
        case ShapeType.PointM:
          return new ShapePoint(type, ReadCoordinate(data, content + 4));

        case ShapeType.MultiPoint:
        case ShapeType.MultiPointZ:
        case ShapeType.MultiPointM: {
            // Shape type, bounding box (4 doubles), point count, then the XY points.
            var count = EndianBitConverter.ToInt32(data, content + 36, EndianOrder.LittleEndian);
            return new ShapeMultiPoint(type, ReadCoordinates(data, content + 40, count));
          }

        case ShapeType.PolyLine:
        case ShapeType.PolyLineZ:
        case ShapeType.PolyLineM:
          return new ShapePolyLine(type, ReadParts(data, content));

        case ShapeType.Polygon:
        case ShapeType.PolygonZ:
        case ShapeType.PolygonM:
          return new ShapePolygon(type, ReadParts(data, content));

        // Null records carry no geometry; MultiPatch and unknown types are not read.
        default: return null;
      }
    }

    static ShapeCoordinate[][] ReadParts(byte[] data, int content)
    {
      // Shape type, bounding box (4 doubles), part count, point count, the index of the first point
      // of each part, then the XY points of all parts in a row.
      var partCount = EndianBitConverter.ToInt32(data, content + 36, EndianOrder.LittleEndian);
      var pointCount = EndianBitConverter.ToInt32(data, content + 40, EndianOrder.LittleEndian);

      var starts = new int[partCount + 1];
      for (int i = 0; i < partCount; i++) { starts[i] = EndianBitConverter.ToInt32(data, content + 44 + 4 * i, EndianOrder.LittleEndian); }
      starts[partCount] = pointCount;

      var points = content + 44 + 4 * partCount;
      var parts = new ShapeCoordinate[partCount][];
      for (int i = 0; i < partCount; i++)
      {
        parts[i] = ReadCoordinates(data, points + 16 * starts[i], starts[i + 1] - starts[i]);
      }

      return parts;
    }

    static ShapeCoordinate[] ReadCoordinates(byte[] data, int start, int count)
    {
      var result = new ShapeCoordinate[count];
      for (int i = 0; i < count; i++) { result[i] = ReadCoordinate(data, start + 16 * i); }
      return result;
    }

    static ShapeCoordinate ReadCoordinate(byte[] data, int start)
    {
      return new ShapeCoordinate(EndianBitConverter.ToDouble(data, start, EndianOrder.LittleEndian), EndianBitConverter.ToDouble(data, start + 8, EndianOrder.LittleEndian));
    }
  }
}
