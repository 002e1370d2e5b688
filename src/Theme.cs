using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Colours and images of the app. Each theme's constructor sets its own; the base sets the
    /// defaults.
    /// </summary>
    public class Theme
    {
        public Theme()
        {
            TextColor = "#333333";
            ColorBlindIndex = DeviceUtils.getBoolean("color_blind");
        }

        public static string SecondaryColorDark { get; set; }
        public static string SecondaryColorLight { get; set; }
        public static string BaseColorDark { get; set; }
        public static string BaseColorMedium { get; set; }
        public static string BaseColorLight { get; set; }
        public static string NavBarItemSelected { get; set; }
        public static string AppIcon { get; set; }
        public static string NavigationAppIcon { get; set; }
        public static string AboutAndHelpAppIcon { get; set; }
        public static string ThemeTitle { get; set; }
        public static string NavBarTopColor { get; set; }
        public static string ActionBarLineColor { get; set; }
        public static string ProgressBarColor { get; set; }
        public static string DashboardTabBarTextColor { get; set; }
        public static LayoutOptions DashboardTabBarUnderlineHorizontalOption { get; set; }
        public static string DashboardTabBarUnderlineDeselected { get; set; }
        public static string DashboardTabBarColor { get; set; }
        public static string TextColor { get; set; }

        /// <summary>
        /// Colour-blind mode: the status colours switch to ones told apart without red and green.
        /// </summary>
        public static bool ColorBlindIndex { get; set; }

        public static string Red => ColorBlindIndex ? "#d55e00" : "#d0021b";
        public static string Yellow => ColorBlindIndex ? "#e6ab02" : "#f5a623";
        public static string Green => ColorBlindIndex ? "#0072b2" : "#417505";
    }
}
