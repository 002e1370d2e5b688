/*
 * A navigation page whose content is loaded by InitializeComponent.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class TPNavigationPage : Xamarin.Forms.NavigationPage
	{
		public TPNavigationPage () :
			base()
		{
			InitializeComponent ();
		}
	}
}
