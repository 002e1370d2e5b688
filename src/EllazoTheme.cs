/*
 * Fills the Theme base with Ellazo's colours, icon file names and title. The navigation bar and
 * dashboard tab bar then copy values from base colours set earlier.
 */
using Xamarin.Forms;

namespace Rendator
{
    public class EllazoTheme : Theme
    {
        public EllazoTheme()
        {
            SecondaryColorDark = "#7b241c";
            SecondaryColorLight = "#c0392b";
            BaseColorDark = "#333333";
            BaseColorMedium = "#808080";
            BaseColorLight = "#fafafa";
            NavBarItemSelected = "#cccccc";
            AppIcon = "app_icon_ellazo.png";
            NavigationAppIcon = "ellazo_logo.png";
            AboutAndHelpAppIcon = "icon_large_ellazo.png";
            ThemeTitle = "Ellazo";
            // Copies BaseColorDark, so this must come after that colour is assigned.
            NavBarTopColor = BaseColorDark;
            ActionBarLineColor = "#333";
            ProgressBarColor = "#c0392b";
            // TextColor is not assigned in this constructor, so this takes whatever value
            // TextColor already has.
            DashboardTabBarTextColor = TextColor;
            DashboardTabBarUnderlineHorizontalOption = LayoutOptions.FillAndExpand;
            DashboardTabBarUnderlineDeselected = BaseColorLight;
            DashboardTabBarColor = BaseColorDark;
        }
    }
}
