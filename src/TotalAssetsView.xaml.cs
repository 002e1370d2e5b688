/*
 * Shows a list of assets for one filter. The list is either loaded by the view model from a new
 * AssetService or handed in preloaded for a single service provider. The page wires the view
 * model's search and asset-switch commands to its own methods. Tapped items, the map button and
 * cell-header actions (this page is the AssetCellHeader listener while shown) each push another
 * page through AwaitedPush. Two static flags let other code ask for a refresh, which OnAppearing
 * checks every time the page shows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rendator.Resources;

namespace Rendator
{
    public partial class TotalAssetsView : BaseView, IAssetListener
    {
        TotalAssetsViewModel viewModel;
        ServiceProvider serviceProvider;

        /// <summary>
        /// These are shared by all instances. Either flag triggers refresh handling, but only the
        /// pull-to-refresh branch resets both to false, so a preloaded provider list leaves them
        /// set.
        /// </summary>
        public static bool shouldRefreshTotalAssetList = false;
        public static bool HasUnitIdUpdate = false;

        /// <summary>
        /// This is consumed on the first OnAppearing: IsBusy takes its value and the flag is
        /// cleared, so later appearances start not busy.
        /// </summary>
        bool IsComingFromDashboad = false;

        public TotalAssetsView(Item filter, bool isComingFromDashboad = false)
        {
            InitializeComponent();
            viewModel = new TotalAssetsViewModel(new AssetService(), filter);
            BindingContext = viewModel;
            IsComingFromDashboad = isComingFromDashboad;

            // The right header content and globe icon appear only for the high-severity filter.
            // The titles are trimmed and compared ignoring case, so " High Severity " still
            // matches.
            PageHeader.ShouldShowContentRight = filter.Title.Trim().Equals(AppResources.HIGH_SEVERITY.Trim(), StringComparison.OrdinalIgnoreCase);
            globeIcon.IsVisible = PageHeader.ShouldShowContentRight;
            AddTapGestureToPageHeader(PageHeader, listView, viewModel.Assets);
            intializeListener();

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rendator.TotalAssetsView"/> class to render the total assets of filtered provider
        /// </summary>
        /// <param name="assets">Assets related to filtered service provider</param>
        /// <param name="filter">Selected sub header</param>
        /// <param name="provider">Service provider</param>
        public TotalAssetsView(List<Asset> assets, Item filter, ServiceProvider provider)
        {
            InitializeComponent();
            viewModel = new TotalAssetsViewModel(new AssetService(), assets, filter, provider);
            serviceProvider = provider;
            BindingContext = viewModel;
            // Preloaded provider lists cannot be pulled to refresh. OnAppearing uses this flag to
            // choose between reloading and only scrolling back to the top.
            listView.IsPullToRefreshEnabled = false;
            AddTapGestureToPageHeader(PageHeader, listView, viewModel.Assets);
            intializeListener();
        }

        /// <summary>
        /// This runs at the end of both constructors, after viewModel exists, so the commands land
        /// on the instance that is the BindingContext.
        /// </summary>
        private void intializeListener()
        {
            viewModel.Search = new Command(() =>
            {
                SlideSearchView();
            });
            viewModel.SearchDashboard = new Command(() =>
            {
                OpenSearchView();
            });
            viewModel.SwitchToAssetDetail = new Command(async (obj) =>
            {
                await switchToAssetOverview(obj as Asset);
            });
            // On Android, the search bar gets a fixed height of 50.
            Device.OnPlatform(Android: () =>
            {
                searchBar.HeightRequest = 50.0;
            });
        }

        private async Task switchToAssetOverview(Asset assetObject)
        {
            IsBusy = false;
            await AwaitedPush(new AssetOverviewView(assetObject), false);
            RemovePageAtOffset(1);
        }
        private void OnTotalAssetMapIconClicked(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenTotalAssetMapView(sender);
            });
        }
        public async void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            if (args.Item == null)
                return;
            // A null item returns early. Otherwise navigation to the overview is queued on the
            // main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await OpenAssetOverviewScreenAsync((Asset)args.Item, sender);
            });
        }

        private async void OpenTotalAssetMapView(object sender)
        {
            // With no assets there is nothing to plot, so the map page is not opened.
            if (viewModel.Assets == null || viewModel.Assets.Count == 0)
                return;
            //Has parameters object([selectedFilter],ObservableCollection<Asset>(PreLoadedAsset))
            await AwaitedPush(new TotalAssetMapView(viewModel.selectedFilter, viewModel.Assets), sender as Button);
        }

        async Task OpenAssetOverviewScreenAsync(Asset selectedItem, object sender)
        {
            // The page is marked busy before pushing. OnDisappearing and the next OnAppearing set
            // IsBusy back.
            viewModel.IsBusy = true;
            await AwaitedPush(new AssetOverviewView(selectedItem), sender as View);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.IsBusy = IsComingFromDashboad;

            IsComingFromDashboad = false;
            AssetCellHeader.Listener = this;

            // When returning, the previously selected asset's unit id colour is put back to the
            // default blue.
            if (listView.SelectedItem != null)
            {
                //Reset Back to Default
                (listView.SelectedItem as Asset).UnitIdColor = Color.FromHex("#0375a8");
            }

            if (shouldRefreshTotalAssetList || HasUnitIdUpdate)
            {
                // Refreshable lists restart from page 1 and reload, and only here are both refresh
                // flags cleared.
                if (listView.IsPullToRefreshEnabled)
                {
                    listView.CurrentPage = 1;
                    viewModel.OnRefreshList();

                    shouldRefreshTotalAssetList = HasUnitIdUpdate = false;
                }
                else
                {
                    viewModel.IsBusy = true;
                    // The task blocks a pool thread for 500 ms. Its continuation is scheduled on
                    // the UI context, so ScrollTo runs on the main thread. IsBusy goes false right
                    // after Start, without waiting for the delay.
                    var delayTask = new Task(() =>
                    {
                        Task.Delay(500).Wait();
                    });
                    delayTask.ContinueWith((t) =>
                    {
                        listView.ScrollTo(viewModel.Assets[0], ScrollToPosition.Start, true);

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    delayTask.Start();
                    viewModel.IsBusy = false;
                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
            searchView.IsVisible = false;
            Device.OnPlatform(iOS: () =>
            {
                AddToolbarItem();
            });
            // The check compares types, not instances. It clears the listener when any
            // TotalAssetsView holds it and keeps it when a different page type has registered
            // since.
            if (AssetCellHeader.Listener.GetType() == GetType())
                AssetCellHeader.Listener = null;
        }

        void AddToolbarItem()
        {
            // On iOS this runs on every disappearance, so the text check stops a second Search
            // item from being added each time.
            if (ToolbarItems.Any(item => item.Text == "Search"))
                return;
            var toolBarItem = new ToolbarItem();
            toolBarItem.Text = "Search";
            toolBarItem.Icon = "search_icon";
            toolBarItem.Priority = 0;
            toolBarItem.Command = viewModel.Search;
            ToolbarItems.Add(toolBarItem);
        }

        public async void OnNewServiceRequestClicked(Asset entity, object sender)
        {
            await AwaitedPush(new ServiceRequestView(entity), sender as Button);
        }

        public async void OnActiveCaseClicked(Asset entity, object sender)
        {
            await AwaitedPush(new ActiveCasesView(entity), sender as Button);

        }

        public async void OnDiagnosticClicked(Asset entity, object sender)
        {
            await AwaitedPush(new DiagnosticView(entity), sender as View);
        }

        public async void OnSubHeaderTapped(object sender, EventArgs args)
        {
            await AwaitedPush(new ServiceProviderView(serviceProvider), sender as View);
        }

        public void SlideSearchView()
        {
            // Each toggle also clears the search text, so reopening the panel starts empty.
            searchView.IsVisible = !searchView.IsVisible;
            searchBar.Text = string.Empty;
            viewModel.OnUnitTapped();
        }

        public async void OpenSearchView()
        {
            // The new SearchView receives the current filter, the typed text and the view model's
            // unit-selection state.
            await AwaitedPush(new SearchView(viewModel.selectedFilter, searchBar.Text, viewModel.IsUnitSelected), false);
        }
    }

}
