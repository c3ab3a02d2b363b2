// Stand-in for the node editor's conversions: any value to text, text to a number, and numbers formatted as the editor shows them.
using System.Globalization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        /// <summary>Text of a value: text itself, numbers in invariant form, and other values as they print; false for null.</summary>
        public static bool ToString(object data, out string target, GH_Conversion conversion)
        {
            if (data is IGH_Goo goo) data = goo.ScriptVariable();
            target = data is System.IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : data?.ToString();
            return target != null;
        }

        /// <summary>A number from a number, an integer or text that reads as one.</summary>
        public static bool ToGHNumber(object data, GH_Conversion conversion, ref GH_Number target)
        {
            if (data is IGH_Goo goo) data = goo.ScriptVariable();
            if (!TryConvert(data, out double value)) return false;
            target = new GH_Number(value);
            return true;
        }
    }

    public static partial class GH_Format
    {
        /// <summary>A number in the shortest invariant form that reads back the same.</summary>
        public static string FormatDouble(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
