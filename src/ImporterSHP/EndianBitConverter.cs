/*
 * Reads 32-bit integers and 64-bit doubles from a byte array at a given offset, in a requested
 * byte order. If the machine is little-endian and big-endian data is asked for, the bytes are
 * copied out and reversed before conversion. Otherwise they are read in place.
 */
using System;

namespace IOComponents.ImporterSHP
{
  static class EndianBitConverter
  {
    public static int ToInt32(byte[] value, int startIndex, EndianOrder order)
    {
      if (value == null) { throw new ArgumentNullException("value"); }

      // The check rejects any start with fewer than four bytes after it; a 6-byte array accepts
      // startIndex 0 to 2.
      if (startIndex + 4 > value.Length) { throw new ArgumentException("startIndex invalid (not enough space in value to extract an integer", "startIndex"); }

      if (BitConverter.IsLittleEndian && order == EndianOrder.BigEndian)
      {
        var swapped = new byte[4];
        // Reversing a copy leaves the caller's array unchanged.
        Array.Copy(value, startIndex, swapped, 0, 4);
        Array.Reverse(swapped);
        return BitConverter.ToInt32(swapped, 0);
      }

      return BitConverter.ToInt32(value, startIndex);
    }

    public static double ToDouble(byte[] value, int startIndex, EndianOrder order)
    {
      if (value == null) { throw new ArgumentNullException("value"); }

      if (startIndex + 8 > value.Length) { throw new ArgumentException("startIndex invalid (not enough space in value to extract a double", "startIndex"); }

      if (BitConverter.IsLittleEndian && order == EndianOrder.BigEndian)
      {
        var swapped = new byte[8];
        Array.Copy(value, startIndex, swapped, 0, 8);
        Array.Reverse(swapped);
        return BitConverter.ToDouble(swapped, 0);
      }

      return BitConverter.ToDouble(value, startIndex);
    }
  }
}
