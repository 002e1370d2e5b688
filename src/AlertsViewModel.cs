/*
 * Holds a paged list of alert messages and the flags that drive its loading indicators and empty
 * state. GetMessages asks the notification service for one page of 20 alerts, appends them to
 * Items and records the server's count and page. A pull-to-refresh clears Items and starts again
 * at page 1, while a page change appends the next page. On failure an error dialog is shown and
 * the list stays unchanged.
 */
using static Rendator.Enum;
using Rendator.Resources;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Rendator
{
	public class AlertsViewModel : BaseMessagesViewModel
	{
		int _currentPage;
		int _count;
		ObservableCollection<Message> _items;
		bool _listViewLoading;
		bool _hasNewNote;
		NotificationService notificationService;
		public AlertsViewModel (NotificationService notificationService)
		{
			this.notificationService = notificationService;
			Items = new ObservableCollection<Message> ();
		}
		public int CurrentPage {
			get {
				return _currentPage;
			}
			set {
				if (_currentPage == value)
					return;
				_currentPage = value;
				OnPropertyChanged ("CurrentPage");
			}
		}
		public override int Count {
			get {
				return _count;
			}
			set {
				if (_count == value)
					return;
				_count = value;
				OnPropertyChanged ("Count");
			}
		}
		public ObservableCollection<Message> Items { 
			get { 
				return _items; 
			}
			set { 
				if (object.Equals (_items, value))
					return;
				_items = value; 
				OnPropertyChanged ("Items");
			}
		}
		public bool ListViewLoading
		{
			get{ 
				return _listViewLoading; 
			}
			set {
				if (_listViewLoading == value)
					return;
				_listViewLoading = value; 
				OnPropertyChanged ("ListViewLoading");
			}
		}
		public override string Title { 
			get { 
				return AppResources.ALERTS; 
			}
		}
		public bool HasNewNote {
			get {
				return _hasNewNote;
			}
			set {
				if (_hasNewNote == value)
					return;
				_hasNewNote = value;
				OnPropertyChanged ("HasNewNote");
			}
		}
		public async Task GetMessages (int page = 1)
		{
			// showLoader uses the list-footer flag when items are already shown and the full busy
			// flag when the list is empty.
			showLoader ();
			var result = await notificationService.GetAllMessages (this, page, "alert", 20);
			if (result.IsSuccess) {
				var receivedMessages = result.Data.getMessages (MessageType.ALERT);
 
				foreach (var message in receivedMessages) {
					this.Items.Add (message);
				}
				this.Count = result.Data.Count;
				this.CurrentPage = result.Data.CurrentPage;
			} else {
				DialogUtils.instance().show (AppResources.ERROR, result.Error.Message); 
			}
			// HasNewNote becomes true when the count is zero or below; after a failed call Count
			// still holds its earlier value.
			HasNewNote = this.Count <= 0;
			hideLoader ();
		}
		void showLoader()
		{
			if (Items.Count > 0) {
				ListViewLoading = true;
			} else {
				IsBusy = true;
			}
		}
		void hideLoader()
		{
			// Both flags are cleared, so it does not matter which one showLoader set.
			IsBusy = false;
			ListViewLoading = false;
		}
		protected override void OnPageChange (int nextPage)
		{
			base.OnPageChange (nextPage);
			// Appends rather than replaces, so the list grows by one page each time.
			GetMessages (nextPage);
		}
		public override void OnPullToRefresh ()
		{
			base.OnPullToRefresh ();
			this.Items.Clear ();
			this.GetMessages (1);
		}
	}
}
