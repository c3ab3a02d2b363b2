// Stand-in for the node editor's conversions: what part of a date and time a value holds.
using System;

namespace Grasshopper.Kernel
{
    public enum GH_TimeKind { Time, Date, DateTime }

    public static partial class GH_Convert
    {
        /// <summary>Time where the date is the first day of the calendar, Date where the time is midnight, else both.</summary>
        public static GH_TimeKind GetTimeKind(DateTime time) =>
            time.Date == DateTime.MinValue.Date ? GH_TimeKind.Time : time.TimeOfDay == TimeSpan.Zero ? GH_TimeKind.Date : GH_TimeKind.DateTime;
    }
}
