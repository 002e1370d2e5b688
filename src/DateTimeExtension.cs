/*
 * Date helpers for display: they label a time as today, yesterday or a full date, and test whether
 * a time of day falls in a range that may cross midnight.
 */
using System;
using Rendator.Resources;

namespace Rendator
{
    public static class DateTimeExtension
    {
        public static string ToHumanizedDateTimeFormat(this DateTime input)
        {
            // Drops the time part so that only calendar days are compared with today and
            // yesterday; any other day falls through to the long format.
            DateTime inputDate = new DateTime(input.Year, input.Month, input.Day);
            DateTime yesterday = DateTime.Now.AddDays(-1);
            DateTime yesterdayDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day);
            var output = string.Empty;
            if (inputDate == DateTime.Today)
            {
                output = string.Format("{0} {1}", AppResources.TODAY_AT, input.ToString().ToHMMTTTimeFormat());
            }
            else if (inputDate == yesterdayDate)
            {
                output = string.Format("{0} {1}", AppResources.YESTERDAY_AT, input.ToString().ToHMMTTTimeFormat());
            }
            else
            {
                output = input.ToString().ToLongDateTimeFormat();
            }
            return output;
        }

        /// <summary>
        /// Returns the TODAY resource alone for today's date, and otherwise the date through
        /// ToMDDYYYYDateFormat.
        /// </summary>
        public static string ToOnlyTimeOrMMDDYYYYFormat(this DateTime input)
        {
            DateTime inputDate = new DateTime(input.Year, input.Month, input.Day);
            if (inputDate == DateTime.Today)
            {
               return AppResources.TODAY;
            }
            return input.ToString().ToMDDYYYYDateFormat();
        }

        public static bool IsTimeInBetween(this DateTime time, DateTime startTime, DateTime endTime)
        {
            if (time.TimeOfDay == startTime.TimeOfDay || time.TimeOfDay == endTime.TimeOfDay)
            {
                return true;
            }

            // Ordinary ranges compare directly. When start is after end the range wraps midnight,
            // so for 22:00 to 06:00 a time of 23:00 lies outside the 06:00–22:00 gap and counts as
            // inside.
            if (startTime.TimeOfDay <= endTime.TimeOfDay)
            {
                return (time.TimeOfDay >= startTime.TimeOfDay && time.TimeOfDay <= endTime.TimeOfDay);
            }
            return !(time.TimeOfDay >= endTime.TimeOfDay && time.TimeOfDay <= startTime.TimeOfDay);
        }
    }
}
