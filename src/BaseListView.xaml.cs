/*
 * Base page for list screens; its OnAppearing only calls the base implementation.
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class BaseListView : BaseView
	{
		public BaseListView ()
		{
			InitializeComponent();
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

		}
	}
}
