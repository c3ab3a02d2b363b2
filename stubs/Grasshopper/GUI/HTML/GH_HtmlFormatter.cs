// Stand-in for the node editor's help pages: an object's help as a small HTML page.
using System.Net;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.HTML
{
    public partial class GH_HtmlFormatter
    {
        public GH_HtmlFormatter(IGH_InstanceDescription obj)
        {
            Title = obj?.Name;
            Description = obj?.Description;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string WebPageURI { get; set; }

        /// <summary>The page: the title as its heading, the description (already HTML) and a link to the web page.</summary>
        public string HtmlFormat()
        {
            var title = WebUtility.HtmlEncode(Title ?? string.Empty);
            var link = string.IsNullOrEmpty(WebPageURI) ? string.Empty : $"<p><a href=\"{WebUtility.HtmlEncode(WebPageURI)}\">{WebUtility.HtmlEncode(WebPageURI)}</a></p>";
            return $"<html><head><title>{title}</title></head><body><h1>{title}</h1><p>{Description}</p>{link}</body></html>";
        }
    }
}
