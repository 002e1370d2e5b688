/*
 * Shows a list of alert messages bound to its own view model. A tapped item is passed to the base
 * page's push-notification navigation, and each appearance reloads from page 1.
 */
using static Rendator.Enum;
using Xamarin.Forms;

namespace Rendator
{
	public partial class AlertsView : BaseMessagesView
	{
		AlertsViewModel viewModel = new AlertsViewModel (new NotificationService ());
		public AlertsView ()
		{
			InitializeComponent ();
			BindingContext = viewModel;
			Icon = "artwork_icon.png";
		}
		public async void OnListItemSelection (object sender, ItemTappedEventArgs args)
		{
			if (args.Item == null) {
				return;
			}
			await ShouldNavigatePushNotification ((Message)args.Item);
		}
		public async void OnDelete (object sender, System.EventArgs e)
		{
			await DeleteMessage ((Message)((MenuItem)sender).CommandParameter);
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Clearing first stops the fetched page from being appended after items already shown.
			viewModel.Items.Clear ();
			viewModel.GetMessages (1);
		}
	}
}
