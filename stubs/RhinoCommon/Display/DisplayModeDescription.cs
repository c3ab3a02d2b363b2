// Stand-in for the CAD host's SDK: the display modes (Wireframe, Shaded, Rendered...) and their attributes.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.Display
{
    public partial class DisplayPipelineAttributes
    {
        public string EnglishName { get; internal set; }
        public bool ShadingEnabled { get; set; }
    }

    public partial class DisplayModeDescription
    {
        /// <summary>
        /// Only these eight modes exist here, and their ids are hashed from their names; Rhino
        /// reads its display modes, custom ones included, from its settings and gives them fixed
        /// ids.
        /// </summary>
        static readonly DisplayModeDescription[] modes =
            new[] { "Wireframe", "Shaded", "Rendered", "Ghosted", "XRay", "Technical", "Artistic", "Pen" }
            .Select(name => new DisplayModeDescription(name, name != "Wireframe" && name != "Technical" && name != "Pen")).ToArray();

        DisplayModeDescription(string name, bool shading)
        {
            Id = IdOf(name);
            DisplayAttributes = new DisplayPipelineAttributes { EnglishName = name, ShadingEnabled = shading };
        }

        static Guid IdOf(string name) => new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("DisplayMode:" + name)));

        public Guid Id { get; }
        public string EnglishName => DisplayAttributes.EnglishName;
        public DisplayPipelineAttributes DisplayAttributes { get; }

        public static Guid WireframeId => IdOf("Wireframe");
        public static Guid ShadedId => IdOf("Shaded");

        public static DisplayModeDescription GetDisplayMode(Guid id) => modes.FirstOrDefault(x => x.Id == id);

        public override string ToString() => EnglishName;
    }

    public partial class DisplayPipeline
    {
        /// <summary>The attributes of the display mode of the viewport drawn.</summary>
        public DisplayPipelineAttributes DisplayPipelineAttributes => (Viewport?.DisplayMode ?? DisplayModeDescription.GetDisplayMode(DisplayModeDescription.WireframeId)).DisplayAttributes;
    }
}
