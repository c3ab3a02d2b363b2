// Stand-in for the node editor's annotation values: a date and time format for text fields, and its parameter.
using System;
using System.Globalization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Annotations
{
    /// <summary>A .NET date and time format string, such as "yyyy/MM/dd".</summary>
    public partial class AnnotationDateTimeFormat : GH_Goo<string>
    {
        public AnnotationDateTimeFormat() { }
        public AnnotationDateTimeFormat(string format) : base(format) { }

        public override bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(m_value)) return false;
                try { DateTime.Now.ToString(m_value, CultureInfo.InvariantCulture); return true; }
                catch (FormatException) { return false; }
            }
        }

        public override string TypeName => "Date Time Format";
        public override IGH_Goo Duplicate() => new AnnotationDateTimeFormat(m_value);

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!(source is string text)) return false;
            m_value = text;
            return true;
        }
    }
}

namespace Grasshopper.Rhinoceros.Annotations.Params
{
    public partial class Param_DateTimeFormat : Grasshopper.Kernel.Parameters.GH_StandardParam<AnnotationDateTimeFormat>
    {
        public Param_DateTimeFormat() : base("Date Time Format", "Format", "Contains a collection of date and time formats") { }
    }
}
