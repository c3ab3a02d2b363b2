// Stand-in for the node editor's culture values, which text comparisons take.
using System;
using System.Globalization;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A culture: from a culture, its name ("en-US", "Invariant" or empty for the invariant culture) or its LCID.</summary>
    public partial class GH_Culture : GH_Goo<CultureInfo>
    {
        public GH_Culture() { }
        public GH_Culture(CultureInfo culture) : base(culture) { }

        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            try
            {
                switch (source)
                {
                    case CultureInfo culture: m_value = culture; return true;
                    case int lcid: m_value = CultureInfo.GetCultureInfo(lcid); return true;
                    case string name:
                        name = name.Trim();
                        m_value = name.Length == 0 || name.Equals("Invariant", StringComparison.OrdinalIgnoreCase) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
                        return true;
                }
            }
            catch (CultureNotFoundException) { }
            return false;
        }

        public override string TypeName => "Culture";
        public override IGH_Goo Duplicate() => new GH_Culture(m_value);
        public override string ToString() => m_value is null ? "<null>" : m_value.Name.Length == 0 ? "Invariant" : m_value.Name;
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Culture : GH_StandardParam<Types.GH_Culture>
    {
        public Param_Culture() : base("Culture", "Culture", "Contains a collection of cultures") { }
    }
}
