/*
 * Shows search results for a filter as either a case list or an asset list, and opens detail pages
 * from taps on list rows and cell buttons. The view model is built from the filter, query and unit
 * flag, and receives two commands from this page: one that shows or hides the no-results panel,
 * and one that toggles the search bar. While the page is appearing it registers itself as the
 * listener of the cell classes, so that their button taps reach these handlers. Most handlers push
 * a new page through AwaitedPush and pass the tapped control along with it.
 */
using System;
using Xamarin.Forms;
using static Rendator.Enum;

  namespace Rendator
{
	public partial class SearchView : BaseView, IAssetListener, ICaseListener
	{
		private SearchViewModel viewModel;
		public Item selectedFilter;

        /// <summary>
        /// The IsUnitSelected flag is only passed on to the view model.
        /// </summary>
        public SearchView(Item filter, string searchQuery, bool IsUnitSelected)
		{
			InitializeComponent ();

            viewModel = new SearchViewModel(filter, searchQuery, IsUnitSelected);
            BindingContext = viewModel;

            selectedFilter = filter;

            searchBar.IsVisible = true;
            searchBar.Text = searchQuery;

            // The view model decides when to run these commands; NoSearchResult reads
            // viewModel.Count at the time it runs.
            viewModel.NoSearchResultCommand = new Command(() => NoSearchResult());
            viewModel.Search = new Command(() => SlideSearchView());

            // Only the list that matches the filter type is made visible here; the other list
            // keeps the visibility it has in the XAML.
            if (filter.Type == FilterType.Case)
            {
                caseList.IsVisible = true;
            }
            else
            {
                assetList.IsVisible = true;
            }
            //For android, set the height to 50, so that it accommodates searchview arrow button.
            Device.OnPlatform(() => { }, () => 
            {
                searchBar.HeightRequest = 50;

            }, () => { });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // These listener members are assigned on the cell types themselves, so button taps in
            // any cell go to the page that appeared most recently.
            AssetCellHeader.Listener = this;
            CaseCellHeader.Listener = this;
            CaseCell.Listener = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This clears the busy flag that OnOpenCaseOverview and OnUnitIdClicked set before
            // they push a page, because this page disappears when the pushed page is shown.
            viewModel.IsBusy = false;
            CaseCellHeader.RemoveListener(this);
            CaseCell.RemoveListener(this);
        }

        void NoSearchResult()
        {
            // With zero results only the panel is shown and the lists are left as they are.
            // Otherwise the panel is hidden and the list for viewModel.selectedFilter's type is
            // shown.
            if (viewModel.Count == 0)
            {
                noSearchResultsView.IsVisible = true;
            }
            else
            {
                if(viewModel.selectedFilter.Type == FilterType.Asset)
                {
                    noSearchResultsView.IsVisible = false;
                    assetList.IsVisible = true;
                }
                else
                {
                    noSearchResultsView.IsVisible = false;
                    caseList.IsVisible = true;
                }
            }
        }

        public void SlideSearchView()
		{
			searchBar.IsVisible = !searchBar.IsVisible;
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

        public async void OnOpenAssetOverview(object sender, ItemTappedEventArgs args)
        {
            if (args.Item == null)
                return;

            // The push is queued on the main thread, so this handler returns before the navigation
            // has finished.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await AwaitedPush(new AssetOverviewView((Asset)args.Item), sender as View);
            });
        }

        public async void OnOpenCaseOverview(object sender, ItemTappedEventArgs args)
        {
            if (args.Item == null)
                return;

            viewModel.IsBusy = true;
            await AwaitedPush(new CaseDetailView((Case)args.Item, false), sender as View);
        }

        public async void OnDiagnosticClicked(Case entity, object sender)
       {
            // If the case has no faults, the tap does nothing.
            if (entity.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
        }

        public async void OnNotesClicked(Case entity, object sender)
        {
            await AwaitedPush(new NotesView(entity, false), sender as View);
        }

        public async void OnFollowupClicked(Case entity, object sender)
        {
            //Do nothing for closed cases
            if (!entity.Status.Contains("CLOSED"))
            {
                // The check is a case-sensitive substring match, so any status that contains
                // CLOSED blocks the push.
                await AwaitedPush(new StatusView(entity), sender as Button);
            }
        }

        public async void OnServiceProviderClicked(Case entity, object sender)
        {
            // If the case is null or its ServiceProviderId is empty, a not-available dialog is
            // shown and no page is pushed.
            if (entity != null && !String.IsNullOrEmpty(entity.ServiceProviderId))
            {
                await AwaitedPush(new ServiceProviderView(entity, false), sender as View);
            }
            else
            {
                DialogUtils.instance().show(Rendator.Resources.AppResources.TITLE_SERVICE_PROVIDER, Rendator.Resources.AppResources.NOT_AVAILABLE);
            }
        }

        public async void OnUnitIdClicked(Case entity, object sender)
        {
            // This navigates only when Unit is non-empty, and it opens the overview of
            // entity.Asset, not a lookup by the unit text.
            if(!String.IsNullOrEmpty(entity.Unit))
            {
                viewModel.IsBusy = true;
                await AwaitedPush(new AssetOverviewView(entity.Asset), sender as View);
            }
        }

        public async void OnComplaintClicked(Case entity, object sender)
        {
            await AwaitedPush(new ComplaintView(entity, false), sender as Button);
        }

        public async void OnEstimateClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity, false), sender as Button);
        }

        public async void OnInvoiceClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity, false) , sender as View);
        }

        public async void OnServiceRequestCancelClicked(Case entity, object sender)
        {
            // This stays on the current page and awaits the view model's status update for the
            // case.
            await viewModel.UpdateCaseRepairStatus(entity);
        }
    }
}
