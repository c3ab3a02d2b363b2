// Stand-in for the CAD host's SDK: the result of a file writer.
namespace Rhino.PlugIns
{
    public enum WriteFileResult
    {
        Failure = 0,
        Success = 1,
    }
}
