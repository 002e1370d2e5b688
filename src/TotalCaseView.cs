/*
 * Shows the cases for one dashboard filter and binds them to a TotalCasesViewModel. The list is
 * either loaded through a CaseService or taken from a list passed in from the map view. While the
 * page is visible it is the listener for the case cells, and it turns each cell action into a push
 * of a detail, notes, status, estimate, asset or diagnostic page. Two static flags, shared by
 * every instance, record where the last list came from and whether the next appearance pulls a
 * fresh list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rendator.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class TotalCaseView : BaseView,  ICaseListener
    {
        public static bool ShouldRefreshCaseList = false;
        /// <summary>
        /// Only the constructor that takes a ready-made list sets this to true, and OnAppearing
        /// copies it into ShouldRefreshCaseList.
        /// </summary>
        public static bool IsComingFromCasesMapList = false;
        TotalCasesViewModel viewModel;


        Item selectedFilter;

        public TotalCaseView(Item filter)
        {
            InitializeComponent();
            viewModel = new TotalCasesViewModel(new CaseService(), filter);
            IsComingFromCasesMapList = false;
            // This list loads itself, so its first appearance does not refresh it again.
            ShouldRefreshCaseList = false;
            intialize(filter);
        }

        /// <summary>
        /// Uses a list the caller already holds, so no service is created. ShouldRefreshCaseList is
        /// left as it was until OnAppearing rearms it.
        /// </summary>
        public TotalCaseView(List<Case> caseList, Item filter)
        {
            InitializeComponent();
            IsComingFromCasesMapList = true;
            viewModel = new TotalCasesViewModel(caseList, filter);
            intialize(filter);
        }

        /// <summary>
        /// Reached through the view model's SwitchToCaseOverview command. The command argument is
        /// cast with as, so a value that is not a Case arrives here as null.
        /// </summary>
        async Task switchToCaseOverview(Case caseObject)
        {
            IsBusy = false;
            await AwaitedPush(new CaseDetailView(caseObject,false));
            RemovePageAtOffset(1);
        }

        /// <summary>
        /// Both constructors call this after the view model exists, because the binding context and
        /// the header tap gesture both read viewModel.
        /// </summary>
        void intialize(Item filter)
        {
            this.selectedFilter = filter;
            this.BindingContext = viewModel;
            // showGlobe reads selectedFilter.Title, so the filter has to be stored on the line
            // above first.
            showGlobe();
            AddTapGestureToPageHeader(this.PageHeader, ListView, viewModel.ListItems);
            intializeListener();

            // Only Android gets the fixed search bar height of 50.
            Device.OnPlatform(Android: () =>
            {
                searchBar.HeightRequest = 50;
            });

        }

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

            viewModel.SwitchToCaseOverview = new Command(async (obj) =>
             {
                 await switchToCaseOverview(obj as Case);
             });
        }

        /// <summary>
        /// The right header content and the globe icon appear only for the total-cases title or one
        /// of four fixed titles, compared ignoring case. Any other title hides both.
        /// </summary>
        void showGlobe()
        {
            if (selectedFilter.Title.Equals(AppResources.TOTAL_CASES, StringComparison.OrdinalIgnoreCase) || selectedFilter.Title.Equals("Downtime > 2 days", StringComparison.OrdinalIgnoreCase) || selectedFilter.Title.Equals("Waiting Approval", StringComparison.OrdinalIgnoreCase) || selectedFilter.Title.Equals("Past Due Follow up", StringComparison.OrdinalIgnoreCase) || selectedFilter.Title.Equals("Past Due ETR", StringComparison.OrdinalIgnoreCase))
            {
                PageHeader.ShouldShowContentRight = true;
            }
            else
            {
                PageHeader.ShouldShowContentRight = false;
            }
            globeIcon.IsVisible = PageHeader.ShouldShowContentRight;
        }


        public void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            // A tap with no item is ignored, and the page is opened on the main thread.
            if (args.Item == null)
            {
                return;
            }

             Device.BeginInvokeOnMainThread(() =>
            {
                OpenCaseDetailScreenAsync(args.Item as Case, sender);
            });

        }

        /// <summary>
        /// The busy flag set here is not cleared in this method. OnDisappearing clears it once the
        /// detail page covers this one.
        /// </summary>
        async void OpenCaseDetailScreenAsync(Case selectedItem, object sender)
        {
            viewModel.IsBusy = true;
            await Task.Delay(100);
            await AwaitedPush(new CaseDetailView(selectedItem, viewModel.HasActiveCases), sender as View);
         }


        public async void OnSubHeaderTapped(object sender, EventArgs args)
        {
            // A new provider page is pushed only when popping back to an existing
            // ServiceProviderView returns false.
            if (!await AwaitedPopToPage(typeof(ServiceProviderView)) && viewModel.ListItems.Count > 0)
            {
                // The provider comes from the first listed case, so it opens only while the list
                // holds a case.
                await AwaitedPush(new ServiceProviderView(viewModel.ListItems[0].ServiceProvider, false), sender as View);
            }
        }


        public void OnTotalCaseMapIconClick(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenCaseMapScreenAsync(sender);
            });
        }

        async void OpenCaseMapScreenAsync(object sender)
        {
            // A null or empty list does nothing, so the map never opens without cases.
            if (viewModel.ListItems == null || viewModel.ListItems.Count == 0)
            {
                return;
            }
            await AwaitedPush(new TotalCaseMapView(viewModel.ListItems, selectedFilter), sender as Xamarin.Forms.Button);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both cell types hold the listener statically, so it is set again on every appearance
            // and removed in OnDisappearing. That way only the visible page receives cell actions.
            CaseCellHeader.Listener = this;
            CaseCell.Listener = this;
            // Reapplies the card UI of the selected case when the user returns to this page.
            if (ListView.SelectedItem != null)
            {
                (ListView.SelectedItem as Case).SetCaseCardUI();
            }
           
            if (ShouldRefreshCaseList)
            {
                viewModel.OnPullToRefresh();
            }

            // The refresh flag is static and shared by every instance. After this appearance it is
            // armed only when the last list built came from a map case list, so the list the user
            // returns to refreshes only in that case.
            ShouldRefreshCaseList = IsComingFromCasesMapList;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            searchView.IsVisible = false;
            viewModel.IsBusy = false;
            // The positional action is the iOS one in Device.OnPlatform, so the Search toolbar
            // item is added only on iOS.
            Device.OnPlatform(() => { AddToolbarItem(); });
            CaseCellHeader.RemoveListener(this);
            CaseCell.RemoveListener(this);
        }

        void AddToolbarItem()
        {
            // Matching by text keeps repeated disappearances from adding duplicate Search items.
            if (ToolbarItems.Any(item => item.Text == "Search"))
                return;
            var search = new ToolbarItem();
            search.Text = "Search";
            search.Icon = "search_icon";
            search.Priority = 0;
            search.Command = viewModel.Search;
            ToolbarItems.Add(search);
        }


        public async void OnDiagnosticClicked(Case entity, object sender)
        {
            // The diagnostic page opens only for cases that report faults.
            if (entity.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
        }

        public async void OnNotesClicked(Case entity, object sender)
        {
            await AwaitedPush(new NotesView(entity,false), sender as View);
        }

        public async void OnFollowupClicked(Case entity, object sender)
        {
            // The match is case-sensitive and looks for "CLOSED" anywhere in the status, so any
            // status containing it blocks the follow-up page.
            if (!entity.Status.Contains("CLOSED"))
            {
                await AwaitedPush(new StatusView(entity), sender as Button);
            }
        }

        public void OnServiceProviderClicked(Case entity, object sender)
        {
            // Tapping the service provider on a cell opens the same case detail as tapping the
            // row.
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenCaseDetailScreenAsync(entity, sender);
            });
        }

        public async void OnUnitIdClicked(Case entity, object sender)
        {
            // The asset page opens only when the case has a non-empty Unit. The busy flag is
            // cleared again in OnDisappearing.
            if (!string.IsNullOrEmpty(entity.Unit))
            {
                viewModel.IsBusy = true;
                await AwaitedPush(new AssetOverviewView(entity.Asset), sender as View);
            }
        }

        public async void OnComplaintClicked(Case entity, object sender)
        {
            await AwaitedPush(new ComplaintView(entity,false), sender as Button);
        }

        public async void OnEstimateClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity,false), sender as Button);
        }

        public async void OnInvoiceClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity,false), sender as View);
        }

        public void SlideSearchView()
        {
            // Each toggle clears the typed text whether the bar is opening or closing, then tells
            // the view model that the unit was tapped.
            searchView.IsVisible = !searchView.IsVisible;
            searchBar.Text = string.Empty;
            viewModel.OnUnitTapped();
        }

        public async void OpenSearchView()
        {
            // Forces the shared filter to the Case type before the search page is pushed with the
            // current text and the unit-selection state.
            viewModel.selectedFilter.Type = Enum.FilterType.Case;
            await AwaitedPush(new SearchView(viewModel.selectedFilter, this.searchBar.Text, viewModel.IsUnitSelected));
        }

        public async void OnServiceRequestCancelClicked(Case entity, object sender)
        {
            // The repair status update is left entirely to the view model, and this page does no
            // navigation afterwards.
            await viewModel.UpdateCaseRepairStatus(entity);
        }
    }
}
