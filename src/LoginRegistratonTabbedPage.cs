using Xamarin.Forms;

namespace Rendator
{
	/// <summary>
	/// Tabbed page with its navigation bar hidden, so no empty bar appears above the tabs.
	/// </summary>
	public class LoginRegistratonTabbedPage : TabbedPage
	{
		public LoginRegistratonTabbedPage ()
		{
			// remove the empty nav bar add slight gap below the tab container
			NavigationPage.SetHasNavigationBar (this, false);
		}
	}
}
