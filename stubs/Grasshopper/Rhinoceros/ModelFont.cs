// Stand-in for the node editor's model content: ModelFont, a host font; text names a face ("DejaVu Sans Bold").
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Font = Rhino.DocObjects.Font;

namespace Grasshopper.Rhinoceros
{
    public partial class ModelFont : ModelValue
    {
        /// <summary>
        /// Wraps a host font as a model value, cast from a font, model font or nonblank face name,
        /// shown by English quartet name.
        /// </summary>
        public ModelFont() : this(new Font(FontFamily.GenericSansSerif.Name)) { }
        public ModelFont(Font font) { Value = font; }

        public Font Value { get; private set; }
        public string FamilyName => Value.FamilyName;

        public static bool IsFamilyNameInstalled(string familyName) => Font.IsInstalled(familyName);
        public static IEnumerable<ModelFont> InstalledFonts => Font.InstalledFonts().Select(x => new ModelFont(x));

        public static implicit operator ModelFont(Font font) => font is null ? null : new ModelFont(font);

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo && !(source is ModelData)) source = goo.ScriptVariable();
            switch (source)
            {
                case ModelFont font: Value = font.Value; return true;
                case Font font: Value = font; return true;
                case string text when !string.IsNullOrWhiteSpace(text): Value = Font.FromQuartetName(text.Trim()); return true;
                default: return false;
            }
        }

        public override string DisplayName => Value.EnglishQuartetName;
    }
}
