/*
 * Produces 24-by-24 toolbar bitmaps. LoadSVG rasterises an SVG embedded in this assembly. The two
 * overlay methods return a changed copy of a bitmap: a coloured band across rows 16 to 22, with
 * white marks set pixel by pixel on top. The construct overlay uses a blue band with three lines
 * on the left, an arrow in the middle and a small square on the right. The deconstruct overlay
 * uses a red band and swaps the lines and the square.
 */
using Rhino.UI;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace IOComponents
{
  static class BitmapExtension
  {
    /// <summary>
    /// The raster size used by LoadSVG; the overlay coordinates are hard-coded for this 24-pixel
    /// size and do not read these constants.
    /// </summary>
    internal const int IconWidth = 24;
    internal const int IconHeight = 24;

    public static Bitmap LoadSVG(string name)
    {
      // The name argument becomes IOComponents.Rhinoceros.Resources.<name>.svg; an unknown name
      // makes GetManifestResourceStream return null, and the StreamReader constructor then throws
      // ArgumentNullException.
      using (var stream = typeof(BitmapExtension).Assembly.GetManifestResourceStream($"IOComponents.Rhinoceros.Resources.{name}.svg"))
      using (var reader = new StreamReader(stream))
      {
        return DrawingUtilities.BitmapFromSvg(reader.ReadToEnd(), IconWidth, IconHeight, false);
      }
    }
    /// <summary>
    /// Works on a clone, so the caller's bitmap is unchanged; a bitmap narrower or shorter than 24
    /// pixels makes SetPixel throw ArgumentOutOfRangeException.
    /// </summary>
    public static Bitmap AddConstructOverlay(Bitmap bitmap)
    {
      var result = (Bitmap)bitmap.Clone();
      using (var graphics = Graphics.FromImage(result))
      {
        // Turning smoothing and pixel offset off keeps the band's edges on whole pixels without
        // antialiasing.
        graphics.SmoothingMode = SmoothingMode.None;
        graphics.PixelOffsetMode = PixelOffsetMode.None;

        var brush = new SolidBrush(Color.FromArgb(255, 0, 116, 172));
        // Covers x 0 to 23 and y 16 to 22 (height 7), so rows 0 to 15 and row 23 of the icon stay
        // visible.
        graphics.FillRectangle(brush, 0, 16, 24, 7);
      }
      var color = Color.White;
      for (var x = 1; x < 8; x++)
      {
        result.SetPixel(x, 17, color);
        result.SetPixel(x, 19, color);
        result.SetPixel(x, 21, color);
      }
      var count = 3;
      for (var dx = 19; dx < 19 + count; dx++)
        for (var dy = 18; dy < 18 + count; dy++)
          result.SetPixel(dx, dy, color);

      // A shaft on row 19 runs from x 9 to its tip at x 17, with a head narrowing toward the tip
      // over rows 17 to 21; the non-white colours are lighter tints of the band blue along the
      // diagonal edges.
      result.SetPixel(13, 17, Color.FromArgb(255, 192, 220, 229));
      result.SetPixel(14, 17, Color.FromArgb(255, 64, 149, 176));
      result.SetPixel(13, 18, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(14, 18, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(15, 18, Color.FromArgb(255, 192, 220, 229));
      result.SetPixel(16, 18, Color.FromArgb(255, 64, 149, 176));

      result.SetPixel(9, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(10, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(11, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(12, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(13, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(14, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(15, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(16, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(17, 19, Color.FromArgb(255, 128, 185, 202));

      result.SetPixel(13, 20, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(14, 20, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(15, 20, Color.FromArgb(255, 192, 220, 229));
      result.SetPixel(16, 20, Color.FromArgb(255, 64, 149, 176));
      result.SetPixel(13, 21, Color.FromArgb(255, 192, 220, 229));
      result.SetPixel(14, 21, Color.FromArgb(255, 64, 149, 176));
      return result;
    }
    /// <summary>
    /// Same layout as AddConstructOverlay but with a red band, the lines at x 16 to 22, the square
    /// at x 2 to 4, and the arrow shaft running from x 6 to 14.
    /// </summary>
    public static Bitmap AddDeconstructOverlay(Bitmap bitmap)
    {
      var result = (Bitmap)bitmap.Clone();
      using (var graphics = Graphics.FromImage(result))
      {
        graphics.SmoothingMode = SmoothingMode.None;
        graphics.PixelOffsetMode = PixelOffsetMode.None;

        var brush = new SolidBrush(Color.FromArgb(255, 162, 0, 53));
        graphics.FillRectangle(brush, 0, 16, 24, 7);
      }
      var color = Color.White;
      for (var x = 16; x < 23; x++)
      {
        result.SetPixel(x, 17, color);
        result.SetPixel(x, 19, color);
        result.SetPixel(x, 21, color);
      }
      var count = 3;
      for (var dx = 2; dx < 2 + count; dx++)
        for (var dy = 18; dy < 18 + count; dy++)
          result.SetPixel(dx, dy, color);

      result.SetPixel(10, 17, Color.FromArgb(255, 232, 192, 205));
      result.SetPixel(11, 17, Color.FromArgb(255, 185, 64, 104));
      result.SetPixel(10, 18, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(11, 18, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(12, 18, Color.FromArgb(255, 232, 192, 205));
      result.SetPixel(13, 18, Color.FromArgb(255, 185, 64, 104));

      result.SetPixel(6, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(7, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(8, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(9, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(10, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(11, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(12, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(13, 19, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(14, 19, Color.FromArgb(255, 209, 128, 154));

      result.SetPixel(10, 20, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(11, 20, Color.FromArgb(255, 255, 255, 255));
      result.SetPixel(12, 20, Color.FromArgb(255, 232, 192, 205));
      result.SetPixel(13, 20, Color.FromArgb(255, 185, 64, 104));
      result.SetPixel(10, 21, Color.FromArgb(255, 232, 192, 205));
      result.SetPixel(11, 21, Color.FromArgb(255, 185, 64, 104));
      return result;
    }
  }
}
