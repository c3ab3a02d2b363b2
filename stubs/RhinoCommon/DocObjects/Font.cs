// Stand-in for the CAD host's SDK: a font (Rhino.DocObjects.Font). The installed fonts are System.Drawing's font
// families, which know regular, bold and italic faces only: a font asked of an installed family takes the nearest of
// those; one of a family that is not installed keeps what was asked.
using System;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
    public partial class Font
    {
        public enum FontWeight { Unset, Thin, Ultralight, Light, Regular, Medium, Semibold, Bold, Ultrabold, Heavy }
        public enum FontStyle { Unset, Upright, Italic, Oblique }
        public enum FontStretch { Unset, Ultracondensed, Extracondensed, Condensed, Semicondensed, Medium, Semiexpanded, Expanded, Extraexpanded, Ultraexpanded }

        public Font(string familyName) : this(familyName, FontWeight.Regular, FontStyle.Upright, FontStretch.Medium, false, false) { }

        public Font(string familyName, FontWeight weight, FontStyle style, FontStretch stretch, bool underlined, bool strikethrough)
        {
            FamilyName = familyName;
            Weight = weight;
            Style = style;
            Stretch = stretch;
            Underlined = underlined;
            Strikeout = strikethrough;
            var family = InstalledFamily(familyName);
            if (family is null) return;
            Weight = weight >= FontWeight.Semibold && family.IsStyleAvailable(System.Drawing.FontStyle.Bold) ? FontWeight.Bold : FontWeight.Regular;
            Style = style >= FontStyle.Italic && family.IsStyleAvailable(System.Drawing.FontStyle.Italic) ? style : FontStyle.Upright;
            Stretch = FontStretch.Medium;
        }

        public string FamilyName { get; }
        public FontWeight Weight { get; }
        public FontStyle Style { get; }
        public FontStretch Stretch { get; }
        public bool Underlined { get; }
        public bool Strikeout { get; }
        public bool Bold => Weight >= FontWeight.Semibold;
        public bool Italic => Style >= FontStyle.Italic;

        /// <summary>The family with "Bold", "Italic" or both after it for those faces: "Arial Bold Italic".</summary>
        public string EnglishQuartetName => FamilyName + (Bold ? " Bold" : "") + (Italic ? " Italic" : "");

        internal static FontFamily InstalledFamily(string familyName) =>
            FontFamily.Families.FirstOrDefault(x => string.Equals(x.Name, familyName?.Trim(), StringComparison.OrdinalIgnoreCase));

        public static bool IsInstalled(string familyName) => InstalledFamily(familyName) != null;

        /// <summary>Every face of every installed family.</summary>
        public static Font[] InstalledFonts() =>
            (from family in FontFamily.Families
             from face in new[] { System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Bold, System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic }
             where family.IsStyleAvailable(face)
             select new Font(family.Name, face.HasFlag(System.Drawing.FontStyle.Bold) ? FontWeight.Bold : FontWeight.Regular,
                 face.HasFlag(System.Drawing.FontStyle.Italic) ? FontStyle.Italic : FontStyle.Upright, FontStretch.Medium, false, false)).ToArray();

        /// <summary>The face a quartet name tells: "Arial Bold" is Arial, bold, upright.</summary>
        public static Font FromQuartetName(string quartetName)
        {
            var name = quartetName ?? string.Empty;
            var italic = name.EndsWith(" Italic");
            if (italic) name = name.Substring(0, name.Length - 7);
            var bold = name.EndsWith(" Bold");
            if (bold) name = name.Substring(0, name.Length - 5);
            return new Font(name, bold ? FontWeight.Bold : FontWeight.Regular, italic ? FontStyle.Italic : FontStyle.Upright, FontStretch.Medium, false, false);
        }

        public override string ToString() => EnglishQuartetName;
    }
}
