/*
 * Loads messages of type MESSAGE page by page into an observable list for the messages view.
 * GetMessages requests up to 20 items with scope "message", keeps only MESSAGE entries, and
 * appends them to Items. It then sets Count and CurrentPage from the response headers. Page
 * changes fetch the requested page, and pull-to-refresh or the view's appearance clears Items and
 * starts again from page one.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Rendator.Resources;
using FFImageLoading.Forms;

namespace Rendator
{
	public class MessagesViewModel : BaseMessagesViewModel
	{
		private NotificationService notificationService;

		public MessagesViewModel(NotificationService notificationService)
		{
			this.notificationService = notificationService;
			Items = new ObservableCollection<Message>();

		}

		public override string Title
		{
			get { return AppResources.MESSAGES; }
		}

		private int currentPage;
		public int CurrentPage
		{
			get { return currentPage; }
			set
			{
				if (currentPage == value)
					return;
				currentPage = value;
				OnPropertyChanged("CurrentPage");
			}
		}
		private int count;
		public override int Count
		{
			get { return count; }
			set
			{
				if (count == value)
					return;
				count = value;
				OnPropertyChanged("Count");
			}
		}
		private bool noMessages;
		public bool HasNewNote
		{
			get { return noMessages; }
			set
			{
				if (noMessages == value)
					return;
				noMessages = value;
				OnPropertyChanged("HasNewNote");
			}
		}

		private ObservableCollection<Message> items;
		public ObservableCollection<Message> Items
		{
			get { return items; }
			set
			{
				if (object.Equals(this.items, value))
					return;
				items = value;
				OnPropertyChanged("Items");
			}
		}

		private bool isListViewLoading = false;

		public bool ListViewLoading
		{
			get { return isListViewLoading; }
			set
			{
				if (isListViewLoading == value)
					return;
				isListViewLoading = value;
				OnPropertyChanged("ListViewLoading");
			}
		}

		public async Task GetMessages(int page = 1)
		{
			showLoader();

			// The view model is passed as the listener the service reports responses to.
			var dto = await notificationService.GetAllMessages(this, page, "message", 20);

			if(dto.IsSuccess)
			{
				//Process result
				List<Message> messages = dto.Data.getMessages(Enum.MessageType.MESSAGE);
				// The filtered list can hold fewer than 20 entries when the returned page also
				// contains events or alerts.
				foreach(Message item in messages)
				{
					Items.Add(item);
				}
				Count = dto.Data.Count;
				CurrentPage = dto.Data.CurrentPage;
			}
			else
				DialogUtils.instance().show(Resources.AppResources.ERROR, dto.Error.Message);

			// True when the reported total is zero or negative. For example, a response without an
			// X-Total-Count header gives a Count of 0, which sets this flag.
			HasNewNote = this.Count<=0 ? true : false;

			hideLoader();
		}

		private void showLoader()
		{
			// With rows already shown, only the list's loading indicator is raised so the current
			// items stay visible; an empty list uses the page-wide IsBusy instead.
			if (Items.Count > 0)
			{
				ListViewLoading = true;
			}
			else
			{
				IsBusy = true;
			}
		}

		private void hideLoader()
		{
			IsBusy = false;
			ListViewLoading = false;
		}

		protected override void OnPageChange(int nextPage)
		{
			base.OnPageChange(nextPage);
			GetMessages(nextPage);
		}

        public override void OnPullToRefresh () {
            base.OnPullToRefresh();
            Items.Clear();
            this.GetMessages(1);
        }
	}
}
