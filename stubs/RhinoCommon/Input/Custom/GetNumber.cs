// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetNumber, GetInteger): typed numbers
// within optional limits; a number out of range is refused and asked again.
using System.Globalization;

namespace Rhino.Input.Custom
{
    public partial class GetNumber : GetBaseClass
    {
        double? lower, upper;
        bool lowerStrict, upperStrict;
        double? defaultNumber;
        double number;

        public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { lower = lowerLimit; lowerStrict = strictlyGreaterThan; }
        public void SetUpperLimit(double upperLimit, bool strictlyLessThan) { upper = upperLimit; upperStrict = strictlyLessThan; }

        /// <summary>The number Enter gives.</summary>
        public void SetDefaultNumber(double defaultNumber)
        {
            this.defaultNumber = defaultNumber;
            SetCommandPromptDefault(Text(defaultNumber));
        }

        public override void ClearDefault() { base.ClearDefault(); defaultNumber = null; }

        public double Number() => number;

        public GetResult Get() => Ask(text =>
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                CommandLine.Message($"Unknown command option or number \"{text}\".");
                return null;
            }
            if (lower.HasValue && (lowerStrict ? value <= lower : value < lower))
            {
                CommandLine.Message($"Number must be {(lowerStrict ? "greater than" : "at least")} {Text(lower.Value)}.");
                return null;
            }
            if (upper.HasValue && (upperStrict ? value >= upper : value > upper))
            {
                CommandLine.Message($"Number must be {(upperStrict ? "less than" : "at most")} {Text(upper.Value)}.");
                return null;
            }
            number = value;
            return GetResult.Number;
        }, () =>
        {
            if (!defaultNumber.HasValue) return Enter();
            number = defaultNumber.Value;
            return GetResult.Number;
        });
    }

    public partial class GetInteger : GetBaseClass
    {
        int? lower, upper;
        bool lowerStrict, upperStrict;
        int? defaultInteger;
        int number;

        public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { lower = lowerLimit; lowerStrict = strictlyGreaterThan; }
        public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { upper = upperLimit; upperStrict = strictlyLessThan; }

        /// <summary>The integer Enter gives.</summary>
        public void SetDefaultInteger(int defaultValue)
        {
            defaultInteger = defaultValue;
            SetCommandPromptDefault(defaultValue.ToString(CultureInfo.InvariantCulture));
        }

        public override void ClearDefault() { base.ClearDefault(); defaultInteger = null; }

        public int Number() => number;

        public GetResult Get() => Ask(text =>
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                CommandLine.Message($"Unknown command option or integer \"{text}\".");
                return null;
            }
            if (lower.HasValue && (lowerStrict ? value <= lower : value < lower))
            {
                CommandLine.Message($"Integer must be {(lowerStrict ? "greater than" : "at least")} {lower}.");
                return null;
            }
            if (upper.HasValue && (upperStrict ? value >= upper : value > upper))
            {
                CommandLine.Message($"Integer must be {(upperStrict ? "less than" : "at most")} {upper}.");
                return null;
            }
            number = value;
            return GetResult.Number;
        }, () =>
        {
            if (!defaultInteger.HasValue) return Enter();
            number = defaultInteger.Value;
            return GetResult.Number;
        });
    }
}
