// Stand-in for the CAD host's SDK: a detail, a window on a layout showing the model at a scale.
namespace Rhino.DocObjects
{
    public partial class DetailViewObject : RhinoObject
    {
        internal DetailViewObject() : base(null) { }

        /// <summary>Page length per model length, e.g. 0.01 for a 1:100 detail.</summary>
        public double PageToModelRatio { get; internal set; } = 1.0;

        /// <summary>The model length a page length shows.</summary>
        public bool TryGetModelLength(double pageLength, out double modelLength)
        {
            modelLength = PageToModelRatio > 0 ? pageLength / PageToModelRatio : 0;
            return PageToModelRatio > 0;
        }
    }
}
