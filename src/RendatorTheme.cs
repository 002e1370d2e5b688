/*
 * Sets Rendator's colors, icons and title on the base Theme. The nav bar and dashboard tab bar
 * reuse the dark secondary color, and the tab bar text reuses TextColor.
 */
using Xamarin.Forms;

namespace Rendator
{
    public class RendatorTheme : Theme
    {
        public RendatorTheme()
        {
            SecondaryColorDark = "#1b4f72";
            SecondaryColorLight = "#2e86c1";
            BaseColorDark = "#333333";
            BaseColorMedium = "#808080";
            BaseColorLight = "#fafafa";
            NavBarItemSelected = "#cccccc";
            AppIcon = "app_icon_rendator.png";
            NavigationAppIcon = "rendator_logo.png";
            AboutAndHelpAppIcon = "icon_large_rendator.png";
            ThemeTitle = "Rendator";
            // Copies a value set above, so it must follow the SecondaryColorDark assignment.
            NavBarTopColor = SecondaryColorDark;
            ActionBarLineColor = "#333";
            ProgressBarColor = "#2e86c1";
            // Reads TextColor as it stands when this line runs; this constructor does not set it.
            DashboardTabBarTextColor = TextColor;
            DashboardTabBarUnderlineHorizontalOption = LayoutOptions.FillAndExpand;
            DashboardTabBarUnderlineDeselected = BaseColorLight;
            DashboardTabBarColor = SecondaryColorDark;
        }
    }
}
