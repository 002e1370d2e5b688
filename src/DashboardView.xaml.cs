/*
 * Runs the home dashboard page. It builds the DashboardViewModel, forwards segment changes to it
 * and subscribes to App messages for push token updates, push navigation and unread counters. Taps
 * on list items open asset or case pages, and a flag stops a second push while one is still
 * running. Push notifications are sent by their NavigateTo value to case, asset, note, estimate or
 * service-request screens. Each of these loads its object through the view model, shows the
 * loader, and then either pushes a page or shows an error dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rendator;
using Rendator.Resources;
using Xamarin.Forms;
using Enum = Rendator.Enum;

namespace Rendator
{
	public partial class DashboardView : BaseView, IDashboard
	{
		DashboardViewModel viewModel;
		/// <summary>
		/// Static, so it is shared by all instances. When true, the next OnAppearing runs a
		/// pull-to-refresh and then sets it back to false.
		/// </summary>
		public static bool isDirty = false;
		/// <summary>
		/// Set while a tapped item's page is being pushed, so repeated taps are ignored. It is
		/// cleared after the push finishes and again on every OnAppearing.
		/// </summary>
		bool isScreenSwitchingInProgress = false;

		public DashboardView()
		{
			InitializeComponent();

			viewModel = new DashboardViewModel(this,new DashboardService());
			searchView.IsVisible = false;

			base.Icon = "home_icon.png";
			BindingContext = viewModel;

			// The segment index is cast to short before it is passed to TabSelected.
			segmentControl.ValueChanged += (sender, e) => viewModel.TabSelected((short)((TPSegmentControl)sender).SelectedSegment);

			// If the token update returns false, the error dialog is shown on the main thread.
			MessagingCenter.Subscribe<App>(this, "push_token", async (sender) => {
				if(await this.viewModel.UpdatePushNotificationToken() == false)
                    Device.BeginInvokeOnMainThread(async () => {
						await DialogUtils.instance().showDialog(AppResources.ERROR, AppResources.ERROR_UPDATING_PUSH_TOKEN);
                    });

			});

			MessagingCenter.Subscribe<App, Message>(this, "push_navigate", async (sender, notification) =>
			{    
				// There are three cases. If the app was not launched from a push and this is not
				// Android, only the unread messages are fetched. If it was launched from a push on
				// iOS while the view model is busy, a flag is set and navigation is left for
				// later. Otherwise it waits 500 ms and then navigates.
				if(!App.IsAppLauncedFromPushNotifation && Device.OS != TargetPlatform.Android)
					Device.BeginInvokeOnMainThread(async () => {
						await viewModel.FetchUnReadMessages();
					});
				else if (App.IsAppLauncedFromPushNotifation && Device.OS == TargetPlatform.iOS && viewModel.IsBusy == true)
					this.viewModel.CountiuneToNotificationFlowForIOS = true;
				else {
                    await Task.Delay(500);
					await navigateToPushNotificationTarget(notification);
				}

				// Runs after every branch. It clears the stored push object and the launch flag,
				// so CountineToPushNotificationFlowForAndroid later finds nothing to replay.
				DeviceUtils.SetString("push_object", string.Empty);
				App.IsAppLauncedFromPushNotifation = false;
			});

			// OnPlatform takes its actions in the order iOS, Android, WinPhone, Default, so this
			// height applies on Android only.
			Device.OnPlatform(
				null,
				() => {
					this.searchBar.HeightRequest = 50;
				},
				null,
				null
			); 
			MessagingCenter.Subscribe<App, Message>(this, "push_counter", async (sender, notification) => {
				await viewModel.FetchUnReadMessages();
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			App.selectedItem = null;
			// Cleared here in case a tap's push did not reset the flag, so taps work again when
			// the page comes back.
			isScreenSwitchingInProgress = false;
			if (isDirty)
			{
				viewModel.OnPullToRefresh();
				isDirty = false;
			}

			// Runs on iOS only: the first OnPlatform argument.
			Device.OnPlatform(()=> {
				DependencyService.Get<IPageWrapper>().ClearTabPagesOnHome();
			}, null,null,null);



			HideLoader();
		}
	

		 protected override void OnDisappearing()
		{
			base.OnDisappearing();
			searchView.IsVisible = false;
			// iOS only. AddToolbarItem checks for an existing "Search" item first, so repeated
			// disappearances do not add it twice.
			Device.OnPlatform(()=> {
				AddToolbarItem();
			}, null,null,null);
		}


		private void AddToolbarItem(){
			if (ToolbarItems.Any(item => item.Text == "Search"))
				return;
			 var toolbarItem = new ToolbarItem { Text = "Search",Icon = "search_icon",Priority =0,Command = viewModel.Search };
			ToolbarItems.Add(toolbarItem);
		}


		protected override void setBlankIcon()
		{
			NavigationPage.SetTitleIcon(this, string.Empty);
		}

		/// <summary>
		/// async void: the guard flag is the only thing that stops two pushes from overlapping.
		/// </summary>
		public async void OnAssetItemSelection(Item item)
		{
			if (isScreenSwitchingInProgress)
			{
				return;
			}
			isScreenSwitchingInProgress = true;
			await AwaitedPush(new TotalAssetsView(item, true));
			isScreenSwitchingInProgress = false;
		}

		public async void OnCaseItemSelection(Item item)
		{
			if (isScreenSwitchingInProgress)
			{
				return;
			}
			isScreenSwitchingInProgress = true;
			await AwaitedPush(new TotalCaseView(item));     
			isScreenSwitchingInProgress = false;
		}
			
		/// <summary>
		/// Stores the tapped item in App.selectedItem, which OnAppearing clears. Any type other
		/// than Asset opens the case view.
		/// </summary>
		public void OnListItemSelection(object sender, ItemTappedEventArgs args)
		{
			if (args.Item == null)
				return;

			Item selectedItem = (Item)args.Item;
			Enum.FilterType type = selectedItem.Type;


			App.selectedItem = selectedItem;
			if (type == Enum.FilterType.Asset)
				OnAssetItemSelection(selectedItem);
			else
				OnCaseItemSelection(selectedItem);
		}


		/// <summary>
		/// Toggles the search panel and clears the search text on every call.
		/// </summary>
		public void SlideSearchView()
		{
			hideHamburgerMenu();
			searchView.IsVisible = !searchView.IsVisible;
			searchBar.Text = string.Empty;
			viewModel.OnUnitTapped();
			
		}
       

		/// <summary>
		/// The title and filter type follow the selected tab, and the current search text and unit
		/// selection go to SearchView.
		/// </summary>
		public async void OpenSearchView()
		{
			var searchItem = new Item();
			searchItem.Title = viewModel.IsAssetSelected ? AppResources.TOTAL_ASSETS : AppResources.TOTAL_CASES;
			searchItem.Type = viewModel.IsAssetSelected ? Enum.FilterType.Asset : Enum.FilterType.Case;

			await AwaitedPush(new SearchView(searchItem, searchBar.Text,viewModel.IsUnitSelected));
		}

		public void OnSessionExpired()
		{
			OnLogOut();
		}

		public void SegmentedControlOnValueChanged(int selectedIndex)
		{
			
		}


		/// <summary>
		/// Switches to the dashboard tab on iOS, then queues the matching navigation on the main
		/// thread. The method returns once the work is queued, and a NavigateTo value with no
		/// branch does nothing.
		/// </summary>
		private async Task navigateToPushNotificationTarget(Message notification){
			Device.OnPlatform(()=> {
				DependencyService.Get<IPageWrapper>().SwitchTabToDashboard();
			}, null,null,null);

			if (notification.HandleNavigation == Rendator.Enum.NavigateTo.CASE)
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await navigateToCaseOverView(notification));

			else if (notification.HandleNavigation == Rendator.Enum.NavigateTo.ASSET)
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await navigateToAssetOverview(notification));

			else if (notification.HandleNavigation == Rendator.Enum.NavigateTo.NOTE)
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await navigateToSingleNote(notification));

			else if (notification.HandleNavigation == Rendator.Enum.NavigateTo.ESTIMATE)
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await navigateToEstimateScreen(notification));

			else if (notification.HandleNavigation == Rendator.Enum.NavigateTo.SERVICE_REQUEST)
				Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await navigateToServiceRequestScreen(notification));
		}

		/// <summary>
		/// Loads the case by CaseId. If that works, CaseDetailView is pushed with
		/// viewModel.selectedCase. If not, an error is shown. The loader is hidden in both cases.
		/// </summary>
		private async Task navigateToCaseOverView(Message notification)
		{
			App.CurrentApp.ShowLoader();
			if (await viewModel.getCaseObject(notification.CaseId))
			{
				await AwaitedPush(new CaseDetailView(viewModel.selectedCase), true);
			}
			else
			{
				DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
			}
			App.CurrentApp.HideLoader();
		}

		/// <summary>
		/// Looks up the service request by CaseId and shows the result in CaseDetailView through
		/// viewModel.selectedCase.
		/// </summary>
		private async Task navigateToServiceRequestScreen(Message notification)
		{
			App.CurrentApp.ShowLoader();
			if (await viewModel.getServiceRequestObject(notification.CaseId))
			{
				await AwaitedPush(new CaseDetailView(viewModel.selectedCase), true);
			}
			else
			{
				DialogUtils.instance().show(AppResources.ERROR, AppResources.SERVICE_REQUEST_NOT_FOUND);
			}
			App.CurrentApp.HideLoader();
		}

		private async Task navigateToAssetOverview(Message notification)
		{ 
			App.CurrentApp.ShowLoader();
			if (await viewModel.getAssetObject(notification.AssetId))
			{
				await AwaitedPush(new AssetOverviewView(viewModel.selectedAsset), true);
			}
			else
			{
				DialogUtils.instance().show(AppResources.ERROR, AppResources.ASSET_NOT_FOUND);
			}
			App.CurrentApp.HideLoader();
		}

		/// <summary>
		/// Needs both the case and the note, and both are looked up with CaseId. If only the note
		/// lookup returns false, no page is pushed and no dialog is shown.
		/// </summary>
		private async Task navigateToSingleNote(Message notification)
		{
			App.CurrentApp.ShowLoader();
			if (await viewModel.getCaseObject(notification.CaseId))
			{
				if(await viewModel.getNote(notification.CaseId))
					await AwaitedPush(new SingleNoteView(viewModel.selectedNote,viewModel.selectedCase), true);
			}
			else
			{
				DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
			}
			App.CurrentApp.HideLoader();
		}

		private async Task navigateToEstimateScreen(Message notification)
		{
			App.CurrentApp.ShowLoader();
			
			if (await viewModel.getCaseObject(notification.CaseId))
			{
				await AwaitedPush(new EstimateView(viewModel.selectedCase), true);
			}
			else
			{
				DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
			}
			App.CurrentApp.HideLoader();
		}

		/// <summary>
		/// Parses the push payload saved in device storage, navigates to its target, and then
		/// clears both the saved string and App.notification. An empty string means nothing is
		/// pending.
		/// </summary>
		public async Task CountineToPushNotificationFlowForAndroid()
		{
			if (!string.IsNullOrEmpty(DeviceUtils.GetString("push_object")))
			{
				PushNotificationModel pushNotificationModel = new PushNotificationModel();
				pushNotificationModel.Parse(DeviceUtils.GetString("push_object"));
				await navigateToPushNotificationTarget(pushNotificationModel.pushNotification);
				DeviceUtils.SetString("push_object", string.Empty);

				App.notification = null;
			}
		}

		public async Task CountineToPushNotificationFlowForIOS()
		{
			// The work is queued, so the returned task completes before navigation does.
			// App.notification is cleared only after it has been handled.
			Device.BeginInvokeOnMainThread(async () => {

				if (App.notification != null)
				{
					await navigateToPushNotificationTarget(App.notification);
					App.notification = null;
				}
			});
		}
	}
}
