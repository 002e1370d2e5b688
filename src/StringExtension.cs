/*
 * String helpers for display: reformatting dates and times (several treat the parsed text as UTC
 * and shift it to the device's zone), formatting phone numbers and amounts, changing case,
 * truncating and joining a value with its unit. Most date helpers return an empty string when
 * parsing fails. ToValdiatedLocalTime returns its input instead, and ToLocalDateTime throws.
 */
using System.Linq;
using System.Globalization;
using System;

namespace Rendator
{
    public static class StringExtension
    {
        /// <summary>
        /// Converts UTC text to local time first, then formats it with a two-digit month and day
        /// and a four-digit year. Unparsable input or the minimum date yields an empty string.
        /// </summary>
        public static string ToMMDDYYYYDateFormat(this string input)
        {
            var output = string.Empty;
            DateTime tempDateTime;
            output = DateTime.TryParse(input.ToLocalDateTimeString(), out tempDateTime) ? string.Format("{0:MM/dd/yyyy}", tempDateTime) : string.Empty;
            return output;
        }

        public static string ToMDDYYYYDateFormat(this string input)
        {
            var output = string.Empty;
            DateTime tempDateTime;
            output = DateTime.TryParse(input, out tempDateTime) ? string.Format("{0:M/d/yyy}", tempDateTime) : string.Empty;
            return output;
        }

        /// <summary>
        /// Prefixes the current culture's currency symbol without reformatting the number; null or
        /// empty input gives an empty string.
        /// </summary>
        public static string ToCurrencySymbol(this string input)
        {
            var output = string.Empty;
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            if (!string.IsNullOrEmpty(input))
            {
                output = culture.NumberFormat.CurrencySymbol + input;
            }
            return output;
        }

        /// <summary>
        /// Formats as abbreviated month, day, year and 12-hour time, then upper-cases the whole
        /// string so the month and AM/PM read in capitals.
        /// </summary>
        public static string ToLongDateTimeFormat(this string input)
        {
            var output = string.Empty;
            DateTime tempDateTime;
            output = DateTime.TryParse(input, out tempDateTime) ? string.Format("{0:MMM dd, yyyy, h:mm tt}", tempDateTime) : string.Empty;
            return output.ToUpper();
        }

        /// <summary>
        /// Expects a four-digit 24-hour time plus one trailing character, which is dropped before
        /// parsing, so "1430Z" parses as 14:30. Adds the zone's base offset, ignoring daylight
        /// saving, and appends the standard zone name, all upper-cased. Empty input throws.
        /// </summary>
        public static string ToLocalTime(this string input)
        {
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            DateTime parsedTime;


            if (DateTime.TryParseExact(input.Substring(0, input.Length - 1), @"HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedTime))
            {
                TimeSpan currentOffset = localZone.BaseUtcOffset;
                parsedTime = parsedTime.AddHours(currentOffset.Hours);
                parsedTime = parsedTime.AddMinutes(localZone.BaseUtcOffset.Minutes);
                return (parsedTime.ToString(@"hh:mm tt") + " " + localZone.StandardName).ToUpper();
            }


            return string.Empty;
        }

        /// <summary>
        /// Performs the same conversion as ToLocalTime, but unparsable text comes back unchanged
        /// instead of empty.
        /// </summary>
        public static string ToValdiatedLocalTime(this string input)
        {
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            DateTime parsedTime;

            if (DateTime.TryParseExact(input.Substring(0, input.Length - 1), @"HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedTime))
            {
                TimeSpan currentOffset = localZone.BaseUtcOffset;
                parsedTime = parsedTime.AddHours(currentOffset.Hours);
                parsedTime = parsedTime.AddMinutes(localZone.BaseUtcOffset.Minutes);
                return (parsedTime.ToString(@"hh:mm tt") + " " + localZone.StandardName).ToUpper();
            }

            return input;
        }

        /// <summary>
        ///     converts utc to local time
        /// </summary>
        public static DateTime ToLocalDateTime(this string input)
        {
            // Throws on unparsable input. The parsed value is labelled UTC whatever its kind, then
            // shifted to local time.
            DateTime _input = System.DateTime.Parse(input);
            DateTime utcDateTime = DateTime.SpecifyKind(_input, DateTimeKind.Utc);
            return utcDateTime.ToLocalTime();
        }

        public static string ToPhoneNumber(this string value)
        {
            // KeepOnlyNumbers keeps digits, underscores and dots, and the \D pass then strips
            // those too. Leading 1s are trimmed, so "1-555-123-4567" becomes 5551234567 and prints
            // as (555) 123-4567. Seven digits get ###-####, longer numbers put the extra digits
            // after a space, and other lengths return the bare digits.
            value = value.KeepOnlyNumbers();
            value = new System.Text.RegularExpressions.Regex(@"\D")
                .Replace(value, string.Empty);
            value = value.TrimStart('1');
            if (value.Length == 7)
                return Convert.ToInt64(value).ToString("###-####");
            if (value.Length == 10)
                return Convert.ToInt64(value).ToString("(###) ###-####");
            if (value.Length > 10)
                return Convert.ToInt64(value)
                    .ToString("###-###-#### " + new string('#', value.Length - 10));
            return value;
        }

        /// <summary>
        /// Removes every run of characters other than digits, underscores and dots.
        /// </summary>
        public static string KeepOnlyNumbers(this string input)
        {
            return System.Text.RegularExpressions.Regex.Replace(input, @"[^0-9_.]+", string.Empty);
        }

        public static string ToMMDDYYYYatHMMTTDateTimeFormat(this string input)
        {
            var output = string.Empty;
            var outputTime = string.Empty;
            // ToLocalDateTime runs first, so unparsable input throws here. The printed date and
            // time come from TryParse's result, with the AT resource between them and the time
            // upper-cased.
            var localDatetime = input.ToLocalDateTime();
            output = DateTime.TryParse(input, out localDatetime) ? string.Format("{0:MM/dd/yyyy} {1} ", localDatetime, Rendator.Resources.AppResources.AT) : string.Empty;
            outputTime = string.Format("{0:h:mm tt}", localDatetime);
            return output + outputTime.ToUpper();
        }

        public static string ToHMMTTTimeFormat(this string input)
        {
			var output = string.Empty;
			DateTime tempDateTime;
			output = DateTime.TryParse(input, out tempDateTime) ? string.Format("{0:h:mm tt}", tempDateTime) : string.Empty;
            return output.ToUpper();
        }

        /// <summary>
        /// Upper-cases the first character and inserts a space before every later upper-case
        /// letter, so "inProgress" becomes "In Progress". Null, empty or whitespace input comes
        /// back unchanged.
        /// </summary>
        public static string ToProperCase(this string input)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrWhiteSpace(input))
            {
                return input;
            }
            if (input.Length < 2)
            {
                return input.ToUpper();
            }
            var properCaseString = input.Substring(0, 1).ToUpper();
            for (int i = 1; i < input.Length; i++)
            {
                if (char.IsUpper(input[i]))
                {
                    properCaseString += " ";
                }
                properCaseString += input[i];
            }
            return properCaseString;
        }

        public static string RemoveMiles(this string input)
        {
            // Strips the distance unit resource text and trims the rest; null input throws.
            return input.Replace(Rendator.Resources.AppResources.DISTANCE_UNIT, string.Empty).Trim();
        }

        /// <summary>
        /// Splits on single spaces, so repeated spaces survive as empty words. Each word gets a
        /// capital first letter and a lower-case remainder.
        /// </summary>
        public static string ToTitleCase(this string thestring)
        {
            return String.Join(" ", thestring.Split(' ')
                .Select(i => i.Length == 0 ? i : i.Substring(0, 1).ToUpper() + i.Substring(1).ToLower()).ToArray());
        }

        /// <summary>
        /// Appends three dots after the cut, so the result can run to length + 3 characters. Null
        /// input or a non-positive length returns the input.
        /// </summary>
        public static string Ellipsize(this string thestring, int length)
        {
            if (thestring != null && length > 0 && thestring.Length > length)
            {
                return thestring.Substring(0, length) + "...";
            }
            return thestring;
        }

        public static string ToValueUnit(this string value, string unit)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return string.Format("{0} {1}", value, unit);
        }

        /// <summary>
        /// The format needs a {0} placeholder for the value to appear; empty values skip
        /// formatting.
        /// </summary>
        public static string ToFormattedValue(this string value, string format)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return string.Format(format, value);
        }

        public static string ToLocalDateTimeString(this string value)
        {
            DateTime dateTime;

            // The parsed value is relabelled as UTC rather than converted, then shifted to local
            // time and written in the current culture's default format.
            if (DateTime.TryParse(value, out dateTime) &&
                (DateTime.MinValue != dateTime)) // avoid the DateTime.MinValue
            {
                DateTime utcDateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc); //SpecifyKind to UTC before converting back to local time
                return utcDateTime.ToLocalTime().ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns false whenever either side is null, so null against a non-null string does not
        /// count as different. Otherwise it is an ordinal inequality check.
        /// </summary>
        public static bool NotEquals(this string value, string otherValue)
		{
			if (value == null || otherValue == null)
			{
				return false;
			}
            return !value.Equals(otherValue);
        }

        public static string ToCommaFormattedNumber(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			// double.Parse uses the current culture and throws on non-numeric text. Values from 0
			// up to 10 print plainly; others get grouping and up to two decimals, so 12345.678
			// gives 12,345.68 under an en-US culture.
			var doubleValue = double.Parse(value);
			if (doubleValue >= 0 && doubleValue < 10)
				return doubleValue.ToString();
			else
				return doubleValue.ToString("0,0.##");
        }

        public static string ToHMMTTDashMMDDYYYYDateTimeFormat(this string input)
        {
            var outputDate = string.Empty;
            var outputTime = string.Empty;
            DateTime localDatetime;
            if (!DateTime.TryParse(input, out localDatetime))
                return string.Empty;
            localDatetime = input.ToLocalDateTime(); // This is because DateTime.TryParse overrides the value of localDateTime after compare is done
            // This TryParse repeats the one that already succeeded. The date and time both come
            // from the local conversion and are padded with spaces around a spaced dash.
            outputDate = DateTime.TryParse(input, out _) ? string.Format("{0:MM/dd/yyyy}", localDatetime) : string.Empty;
            outputTime = string.Format("{0:h:mm tt}", localDatetime);
            return string.Format(" {0}   -   {1} ", outputDate, outputTime.ToUpper());
        }

        public static string ToTodayDateTimeFormat(this string input)
        {
            DateTime localDatetime;
            if (!DateTime.TryParse(input, out localDatetime))
                return string.Empty;
            // Times that fall on today's local date print only as h:mm tt; other days print as
            // MM/dd/yyyy.
            localDatetime = input.ToLocalDateTime();
            if (localDatetime.Date == DateTime.Today.Date)
            {
                return string.Format("{0:h:mm tt}", localDatetime);
            }
            return DateTime.TryParse(input, out _) ? string.Format("{0:MM/dd/yyyy}", localDatetime) : string.Empty;
        }
    }
}
