// Stand-in for the node editor's predicates: a filter over any value, with the text that describes it.
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A test on a value; Description is a format whose {0} stands for the value tested.</summary>
    public partial class GH_Predicate : GH_Goo<Func<object, bool>>
    {
        public GH_Predicate() { }
        public GH_Predicate(Func<object, bool> predicate, string description) : base(predicate) { Description = description ?? string.Empty; }

        public string Description { get; private set; } = string.Empty;

        public bool Invoke(object value) => m_value?.Invoke(value) == true;

        public GH_Predicate Negate()
        {
            var predicate = m_value;
            return new GH_Predicate(x => predicate?.Invoke(x) != true, $"!({Description})");
        }

        /// <summary>A value as it reads in a description: text quoted, numbers in invariant form.</summary>
        public static string FormatValue(object value)
        {
            if (value is IGH_Goo goo) value = goo.ScriptVariable();
            switch (value)
            {
                case null: return "null";
                case string text: return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public override string TypeName => "Predicate";
        public override IGH_Goo Duplicate() => new GH_Predicate(m_value, Description);
        public override string ToString() => Description.Replace("{0}", "x");
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Predicate : GH_StandardParam<Types.GH_Predicate>
    {
        public Param_Predicate() : base("Predicate", "Predicate", "Contains a collection of filter conditions") { }
    }
}
