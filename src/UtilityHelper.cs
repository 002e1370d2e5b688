/*
 * Static checks for email, password, phone, coordinate and absolute-URL input, plus two lookups
 * keyed by the current App.ThemeType. The three regex checks return false for null or empty input
 * and also return false when a match times out.
 */
using System;
using System.Text.RegularExpressions;
using static Rendator.Enum;


namespace Rendator
{
    public static class UtilityHelper
    {
        public static bool IsValidEmail(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            try
            {
                // The local part is either quoted, or starts and ends with a letter or digit with
                // no two dots in a row. The domain is either a bracketed IPv4 literal or
                // dot-separated labels ending in a label of 2 to 24 characters.
                return Regex.IsMatch(input,
                @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                RegexOptions.IgnoreCase);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        public static bool IsValidPasswordFormat(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            try
            {
                // Lookaheads only: the text passes when it contains at least one digit, one
                // lower-case letter and one upper-case letter, in any order, with no length rule.
                return Regex.IsMatch(input,
                @"(?=.*\d)" + @"(?=.*[a-z])" + @"(?=.*[A-Z])",
                RegexOptions.CultureInvariant);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        public static bool HasNoCharacterRepeatMoreThanTwice(string str)
        {
            bool result = true;
            if (!string.IsNullOrEmpty(str))
            {
                char[] charArr = str.ToCharArray();
                foreach (char c in charArr)
                {
                    // Splitting on c gives one more piece than c's count, so fewer than 4 pieces
                    // means at most two occurrences anywhere, e.g. aaab splits on a into 4 pieces
                    // and fails. Null or empty input passes.
                    string[] strArr = str.Split(c);
                    result = strArr != null && strArr.Length < 4;
                    if (!result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        public static bool IsValidPasswordLength(string input)
        {
            // Inclusive range of 8 to 128 characters; null input throws.
            return input.Length >= 8 && input.Length <= 128;
        }

        public static bool IsPhoneValid(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }
            try
            {
                // The pattern is not anchored, so a match anywhere counts, e.g. 555-1234 inside
                // longer text passes, and 1-800-555-1234 matches with both optional parts.
                return Regex.IsMatch(input,
                @"(\d-)?(\d{3}-)?\d{3}-\d{4}",
                RegexOptions.IgnoreCase);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        public static bool IsLatLngValid(double lat, double lon)
        {
            // Only the exact pair (0, 0) is rejected.
            if (lat == 0.0 && lon == 0.0)
            {
                return false;
            }
            return true;
        }

        public static bool IsUrlWellFormatted(string url)
        {
            try
            {
                return Uri.IsWellFormedUriString(url, UriKind.Absolute);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetSupportURL()
        {
            if (DeviceUtils.GetOS().Equals("ANDROID"))
            {
                return Constant.ANDROID_SUPPORT_LINK[App.ThemeType];
            }

            return Constant.IOS_SUPPORT_LINK[App.ThemeType];
        }

        public static bool IsTorronixOrEllazo()
        {
            return App.ThemeType == ThemeType.Torronix || App.ThemeType == ThemeType.Ellazo;
        }
    }
}
