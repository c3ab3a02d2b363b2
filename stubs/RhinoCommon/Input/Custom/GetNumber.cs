// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetNumber, GetInteger): typed numbers
// within optional limits; a number out of range is refused and asked again.
using System;
using System.Globalization;

namespace Rhino.Input.Custom
{
    /// <summary>The getters of typed numbers: limits, a default that Enter gives, and the number typed.</summary>
    public abstract class GetNumberBase<T> : GetBaseClass where T : struct, IConvertible
    {
        readonly string kind;
        T? lower, upper;
        bool lowerStrict, upperStrict;
        T? defaultValue;
        T number;

        // kind names what is typed in the messages ("number", "integer").
        protected GetNumberBase(string kind) { this.kind = kind; }

        public void SetLowerLimit(T lowerLimit, bool strictlyGreaterThan) { lower = lowerLimit; lowerStrict = strictlyGreaterThan; }
        public void SetUpperLimit(T upperLimit, bool strictlyLessThan) { upper = upperLimit; upperStrict = strictlyLessThan; }

        protected void SetDefault(T value, string text)
        {
            defaultValue = value;
            SetCommandPromptDefault(text);
        }

        public override void ClearDefault() { base.ClearDefault(); defaultValue = null; }

        public T Number() => number;

        protected abstract bool TryParse(string text, out T value);

        // How a limit is written in the message that refuses a number.
        protected abstract string LimitText(T limit);

        static double Value(T value) => value.ToDouble(CultureInfo.InvariantCulture);

        public GetResult Get() => Ask(text =>
        {
            if (!TryParse(text, out var value))
            {
                CommandLine.Message($"Unknown command option or {kind} \"{text}\".");
                return null;
            }
            var kindName = char.ToUpperInvariant(kind[0]) + kind.Substring(1);
            if (lower.HasValue && (lowerStrict ? Value(value) <= Value(lower.Value) : Value(value) < Value(lower.Value)))
            {
                CommandLine.Message($"{kindName} must be {(lowerStrict ? "greater than" : "at least")} {LimitText(lower.Value)}.");
                return null;
            }
            if (upper.HasValue && (upperStrict ? Value(value) >= Value(upper.Value) : Value(value) > Value(upper.Value)))
            {
                CommandLine.Message($"{kindName} must be {(upperStrict ? "less than" : "at most")} {LimitText(upper.Value)}.");
                return null;
            }
            number = value;
            return GetResult.Number;
        }, () =>
        {
            if (!defaultValue.HasValue) return Enter();
            number = defaultValue.Value;
            return GetResult.Number;
        });
    }

    public partial class GetNumber : GetNumberBase<double>
    {
        public GetNumber() : base("number") { }

        /// <summary>The number Enter gives.</summary>
        public void SetDefaultNumber(double defaultNumber) => SetDefault(defaultNumber, Text(defaultNumber));

        protected override bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        protected override string LimitText(double limit) => Text(limit);
    }

    public partial class GetInteger : GetNumberBase<int>
    {
        public GetInteger() : base("integer") { }

        /// <summary>The integer Enter gives.</summary>
        public void SetDefaultInteger(int defaultValue) => SetDefault(defaultValue, defaultValue.ToString(CultureInfo.InvariantCulture));

        protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        protected override string LimitText(int limit) => limit.ToString();
    }
}
