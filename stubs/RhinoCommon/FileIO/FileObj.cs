// Stand-in for the CAD host's SDK: the OBJ file writer.
using Rhino.PlugIns;

namespace Rhino.FileIO
{
    public static partial class FileObj
    {
        public static WriteFileResult Write(string filename, RhinoDoc doc, FileObjWriteOptions options)
        {
            if (doc is null || string.IsNullOrEmpty(filename))
                return WriteFileResult.Failure;
            return ModelFile.WriteObj(doc, filename, options) ? WriteFileResult.Success : WriteFileResult.Failure;
        }
    }
}
