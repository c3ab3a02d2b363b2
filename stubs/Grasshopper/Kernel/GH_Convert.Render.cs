// Stand-in for the node editor's conversions: dates without a time and times without a date.
using System;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        /// <summary>A time of day without a date sits on the first day of year 1.</summary>
        public static bool IsPureTime(DateTime value) => value.Date == DateTime.MinValue.Date;
        /// <summary>A date without a time is at midnight (and not a pure time).</summary>
        public static bool IsPureDate(DateTime value) => value.TimeOfDay == TimeSpan.Zero && !IsPureTime(value);
        public static DateTime CreatePureTime(DateTime value) => DateTime.MinValue.Date + value.TimeOfDay;
        public static DateTime CreatePureDate(DateTime value) => value.Date;
        public static DateTime CombineDateAndTime(DateTime date, DateTime time) => date.Date + time.TimeOfDay;
    }
}
