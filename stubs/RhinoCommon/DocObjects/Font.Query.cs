// Stand-in for the CAD host's SDK: a font's kind. System.Drawing tells none of these, so the installed fonts are all plain
// outline text fonts here (the host's own single-stroke and engraving fonts are not installed).
namespace Rhino.DocObjects
{
    public partial class Font
    {
        public bool IsSymbolFont { get; internal set; }
        public bool IsSingleStrokeFont { get; internal set; }
        public bool IsEngravingFont { get; internal set; }
    }
}
