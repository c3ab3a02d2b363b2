// Stand-in for the CAD host's SDK: a layer's document, in the method form the plug-in calls.
namespace Rhino.DocObjects
{
    public static partial class LayerDocumentExtension
    {
        public static RhinoDoc Document(this Layer layer) => layer?.Document;
    }
}
