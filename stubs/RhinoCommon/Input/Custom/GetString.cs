// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetString): a typed line of text; a
// line that is exactly an option's name chooses the option.
namespace Rhino.Input.Custom
{
    public partial class GetString : GetBaseClass
    {
        string defaultString;
        string text;

        /// <summary>The text Enter gives.</summary>
        public void SetDefaultString(string defaultValue)
        {
            defaultString = defaultValue;
            SetCommandPromptDefault(defaultValue);
        }

        public override void ClearDefault() { base.ClearDefault(); defaultString = null; }

        public string StringResult() => text;

        /// <summary>The typed line, spaces inside it included.</summary>
        public GetResult GetLiteralString() => Ask(line =>
        {
            text = line;
            return GetResult.String;
        }, () =>
        {
            if (defaultString is null) return Enter();
            text = defaultString;
            return GetResult.String;
        }, optionPrefixes: false);
    }
}
