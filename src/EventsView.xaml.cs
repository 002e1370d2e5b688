/*
 * Tab page that lists event messages. It binds an EventsViewModel with its own
 * NotificationService, reloads from page one each time it appears, and hands tapped or deleted
 * rows to the base view.
 */
using System;

using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
	public partial class EventsView : BaseMessagesView
	{
		EventsViewModel viewModel = new EventsViewModel(new NotificationService());

		public EventsView()
		{
			InitializeComponent();
			BindingContext = viewModel;
			this.Icon = "calander_icon.png";
		}

		async public void OnListItemSelection(Object sender, ItemTappedEventArgs args)
		{
			if (args.Item == null)
				return;
			await ShouldNavigatePushNotification((Message)args.Item);
		}

		async public void OnDelete(Object sender, EventArgs e)
		{
			await DeleteMessage((Message)((MenuItem)sender).CommandParameter);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			//Need to reset and loading the data from 1
			viewModel.Items.Clear();
            viewModel.GetMessages(1);
 		}
	}
}
