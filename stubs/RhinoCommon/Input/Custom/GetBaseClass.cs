// Stand-in for the CAD host's command line (Rhino.Input.Custom): the base of the getters. Each get
// prints its prompt with its options on standard output and reads typed lines from standard input:
// an option's name (or the start of it, when only one option starts so), an empty line for Enter,
// a line "Cancel" (or the end of input) for Escape, "Undo" where undo is accepted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Input.Custom
{
    public partial class CommandLineOption
    {
        internal CommandLineOption(int index, string englishName, string currentValue, bool hidden)
        {
            Index = index; EnglishName = englishName; CurrentValue = currentValue; Hidden = hidden;
        }

        /// <summary>1-based, in the order the options were added.</summary>
        public int Index { get; }
        public string EnglishName { get; }
        public string CurrentValue { get; }
        internal bool Hidden { get; }

        public override string ToString() => CurrentValue is null ? EnglishName : EnglishName + "=" + CurrentValue;
    }

    public abstract partial class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> options = new List<CommandLineOption>();
        string prompt = string.Empty;
        string promptDefault;
        bool acceptNothing, acceptUndo;
        CommandLineOption option;
        GetResult result = GetResult.NoResult;

        public void SetCommandPrompt(string prompt) => this.prompt = prompt ?? string.Empty;
        public void SetCommandPromptDefault(string defaultValue) => promptDefault = defaultValue;
        public virtual void ClearDefault() => promptDefault = null;
        public void AcceptNothing(bool enable) => acceptNothing = enable;
        public void AcceptUndo(bool enable) => acceptUndo = enable;

        /// <summary>The option's index (1, 2, ...), or 0 when the name is not a valid option name.</summary>
        public int AddOption(string englishOption) => AddOption(englishOption, null, false);

        public int AddOption(string englishOption, string englishOptionValue, bool hiddenOption)
        {
            if (!RhinoGet.IsValidOptionName(englishOption)) return 0;
            options.Add(new CommandLineOption(options.Count + 1, englishOption, englishOptionValue, hiddenOption));
            return options.Count;
        }

        public void ClearCommandOptions() => options.Clear();

        /// <summary>The option chosen by the last get, or null when it gave something else.</summary>
        public CommandLineOption Option() => option;

        /// <summary>The index of the option chosen by the last get, or -1.</summary>
        public int OptionIndex() => option?.Index ?? -1;

        public void Dispose() { }

        /// <summary>The prompt as the command line shows it: "Prompt &lt;default&gt; ( A=5  Undo ):".</summary>
        string PromptLine()
        {
            var text = prompt;
            if (!string.IsNullOrEmpty(promptDefault)) text += " <" + promptDefault + ">";
            var shown = options.Where(o => !o.Hidden).ToList();
            if (shown.Count > 0) text += " ( " + string.Join("  ", shown) + " )";
            return text + ": ";
        }

        internal static string Text(double value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Asks until a typed line gives a result. <paramref name="onEnter"/> answers an empty line
        /// (by default as AcceptNothing says), <paramref name="onValue"/> any other line that is not
        /// an option; either gives null to ask again, after saying why.
        /// </summary>
        protected GetResult Ask(Func<string, GetResult?> onValue, Func<GetResult?> onEnter = null, bool optionPrefixes = true)
        {
            option = null;
            while (true)
            {
                var line = CommandLine.ReadLine(PromptLine());
                if (line is null || line.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
                    return result = GetResult.Cancel;
                var text = line.Trim();
                if (text.Length == 0)
                {
                    var entered = onEnter != null ? onEnter() : Enter();
                    if (entered.HasValue) return result = entered.Value;
                    continue;
                }
                var chosen = FindOption(text, optionPrefixes);
                if (chosen != null)
                {
                    option = chosen;
                    return result = GetResult.Option;
                }
                if (acceptUndo && text.Equals("Undo", StringComparison.OrdinalIgnoreCase))
                    return result = GetResult.Undo;
                var value = onValue(text);
                if (value.HasValue) return result = value.Value;
            }
        }

        /// <summary>What Enter gives with no default: Nothing where it is accepted.</summary>
        protected GetResult? Enter()
        {
            if (acceptNothing) return GetResult.Nothing;
            CommandLine.Message("Nothing was given; type Cancel to cancel.");
            return null;
        }

        CommandLineOption FindOption(string text, bool prefixes)
        {
            var exact = options.FirstOrDefault(o => o.EnglishName.Equals(text, StringComparison.OrdinalIgnoreCase));
            if (exact != null || !prefixes) return exact;
            var started = options.Where(o => o.EnglishName.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
            return started.Count == 1 ? started[0] : null;
        }
    }

    /// <summary>The command line itself: prompts go to standard output, typed lines come from standard input.</summary>
    internal static partial class CommandLine
    {
        public static string ReadLine(string prompt)
        {
            Console.Out.Write(prompt);
            Console.Out.Flush();
            var line = Console.In.ReadLine();
            // Typed lines that come from a pipe or a file are echoed, so the output reads as the command history.
            if (Console.IsInputRedirected) Console.Out.WriteLine(line ?? "Cancel");
            return line;
        }

        public static void Message(string text) => Console.Out.WriteLine(text);
    }
}
