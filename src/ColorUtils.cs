using System;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Turns the colour names, statuses and priorities the server sends into colours.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// A "#rgb", "#rrggbb" or "#aarrggbb" text as a colour.
        /// </summary>
        public static Color ToColor(this string hex)
        {
            return Color.FromHex(hex);
        }

        /// <summary>
        /// A colour word (red, yellow, green, grey, blue) or a hex text; anything else is grey.
        /// </summary>
        public static Color GetColorFromString(string color)
        {
            switch ((color ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "red":
                    return Color.FromHex(Theme.Red);
                case "yellow":
                case "orange":
                    return Color.FromHex(Theme.Yellow);
                case "green":
                    return Color.FromHex(Theme.Green);
                case "blue":
                    return Color.FromHex("#0375a8");
                case "grey":
                case "gray":
                case "":
                    return Color.FromHex("#cccccc");
            }
            return color.StartsWith("#", StringComparison.Ordinal) ? Color.FromHex(color) : Color.FromHex("#cccccc");
        }

        /// <summary>
        /// 1 is the highest priority (red), 2 medium (yellow), the rest low (green).
        /// </summary>
        public static Color GetColorForPriority(int priority)
        {
            if (priority == 1)
            {
                return Color.FromHex(Theme.Red);
            }
            if (priority == 2)
            {
                return Color.FromHex(Theme.Yellow);
            }
            return Color.FromHex(Theme.Green);
        }

        /// <summary>
        /// Approved is green, declined red, waiting yellow, any other status grey.
        /// </summary>
        public static Color GetColorForApprovalStatus(string status)
        {
            var value = status.ToLowerInvariant();
            if (value.Contains("approved"))
            {
                return Color.FromHex(Theme.Green);
            }
            if (value.Contains("declined"))
            {
                return Color.FromHex(Theme.Red);
            }
            if (value.Contains("waiting"))
            {
                return Color.FromHex(Theme.Yellow);
            }
            return Color.Gray;
        }

        /// <summary>
        /// A scheduled maintenance's status: overdue is red, due yellow, ok green.
        /// </summary>
        public static Color GetColorForOperationStatus(string status)
        {
            switch ((status ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "overdue":
                    return Color.FromHex(Theme.Red);
                case "due":
                case "due_soon":
                    return Color.FromHex(Theme.Yellow);
                case "ok":
                    return Color.FromHex(Theme.Green);
            }
            return GetColorFromString(status);
        }
    }
}
