/*
 * Sets one brand's colour hex strings, icon file names and title on the base Theme, with dashboard
 * tab bar values that differ by platform.
 */
using Xamarin.Forms;

namespace Rendator
{
	public class TorronixTheme : Theme
	{
		public TorronixTheme ()
		{
			SecondaryColorDark = "#133c8a";
			SecondaryColorLight = "#0375A8";
			BaseColorDark = "#333333";
			BaseColorMedium = "#808080";
			BaseColorLight = "#fafafa";
			NavBarItemSelected = "#cccccc";
			AppIcon = "app_icon_torronix.png";
			NavigationAppIcon = "torronix_logo.png";
			AboutAndHelpAppIcon = "icon_large_torronix.png";
			ThemeTitle = "Torronix";
			// Must follow the BaseColorMedium assignment to pick up this theme's value instead of
			// the base one.
			NavBarTopColor = BaseColorMedium;
			ActionBarLineColor = "#333";
			ProgressBarColor = "#1c75bc";

			// The first action runs on iOS and the second on Android; on other platforms neither
			// runs and the three tab bar values keep their base settings.
			Device.OnPlatform(
				() => {
					DashboardTabBarTextColor = "#666666";
					DashboardTabBarUnderlineHorizontalOption = LayoutOptions.Center;
					DashboardTabBarUnderlineDeselected = "#00ffffff";                    
				},
				() => {
					// TextColor is not set here, so Android uses the value inherited from Theme.
					DashboardTabBarTextColor = TextColor;
					DashboardTabBarUnderlineHorizontalOption = LayoutOptions.FillAndExpand;
					DashboardTabBarUnderlineDeselected = BaseColorLight;
				}
			);                
			DashboardTabBarColor = BaseColorMedium;
		}
	}
}
