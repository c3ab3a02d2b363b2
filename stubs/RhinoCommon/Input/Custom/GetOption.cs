// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetOption): a get that takes only options.
namespace Rhino.Input.Custom
{
    public partial class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask(text =>
        {
            CommandLine.Message($"Unknown command option \"{text}\".");
            return null;
        });
    }
}
