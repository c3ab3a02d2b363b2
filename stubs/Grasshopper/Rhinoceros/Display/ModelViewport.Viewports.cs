// Stand-in for the node editor's model content: the view and display mode of viewports, taken from the document's viewports.
using Rhino.Display;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Display
{
    public partial class ModelStandardViewport
    {
        public partial class Attributes
        {
            public ModelView View { get; set; }
            public ModelDisplayMode DisplayMode { get; set; }
        }

        public ModelView View => ((Attributes)Content).View;
        public ModelDisplayMode DisplayMode => ((Attributes)Content).DisplayMode;

        public static explicit operator ModelStandardViewport(RhinoViewport viewport) => viewport is null ? null : new ModelStandardViewport(new Attributes
        {
            Id = viewport.Id,
            Name = viewport.Name,
            View = new ModelView(new ViewportInfo(viewport), viewport.Name),
            DisplayMode = (ModelDisplayMode)viewport.DisplayMode,
        });
    }

    public partial class ModelPageViewport
    {
        public static explicit operator ModelPageViewport(RhinoViewport viewport) =>
            viewport is null ? null : new ModelPageViewport(new Attributes { Id = viewport.Id, Name = viewport.Name });
    }

    public partial class ModelDisplayMode
    {
        public static explicit operator ModelDisplayMode(DisplayModeDescription mode) =>
            mode is null ? null : new ModelDisplayMode(new Attributes { Id = mode.Id, Name = mode.EnglishName });
    }
}
