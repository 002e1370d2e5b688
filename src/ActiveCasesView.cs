/*
 * Shows the active cases of one asset as a Xamarin.Forms page, with an ActiveCasesViewModel built
 * over a new CaseService as its binding context. While the page is visible it registers itself as
 * the listener for CaseCellHeader and CaseCell, so taps on a case card's buttons arrive at the
 * Case-taking handlers here. Each handler checks a guard on the case or on viewModel.assetDetails
 * and then pushes the matching detail page, or shows a dialog. Several asset-menu handlers call
 * RemovePageAtOffset(1) after pushing.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Rendator.Resources;

namespace Rendator
{
    public partial class ActiveCasesView : BaseAssetView, ICaseListener, IAssetNavigationListener
    {
        ActiveCasesViewModel viewModel;

        public ActiveCasesView(Asset asset)
        {
            InitializeComponent();
            // The view model has to exist before it becomes the BindingContext and is passed to
            // InitalizeMainMenu and to the header tap gesture.
            viewModel = new ActiveCasesViewModel(new CaseService(), asset);
            this.BindingContext = viewModel;

            InitalizeMainMenu(viewModel, this);
            InitializeListeners();
        }

        void InitializeListeners()
        {
            globeIcon.IsVisible = false;

            /// Tap gesture to take the user to Assets Overview Page
            AddTapGestureToPageHeader(PageHeader, ListView, viewModel.ListItems);

            // A null parameter is ignored. Because the cast uses "as", a non-Case parameter
            // reaches switchToCaseOverview as null.
            viewModel.SwitchToCaseOverview = new Command(async (obj) =>
            {
                if (obj == null)
                    return;
                
                await switchToCaseOverview (obj as Case);
            });
        }

        async Task switchToCaseOverview(Case caseObject)
        {
            // This clears the page's own IsBusy, not the view model's. The case detail is pushed
            // with false, and RemovePageAtOffset(1) runs only after the push completes.
            this.IsBusy = false;
            await AwaitedPush(new CaseDetailView(caseObject, false));
            RemovePageAtOffset(1);
        }
        public async void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            if (args == null || args.Item == null)
                return;

            await OpenCaseDetailScreenAsync(args.Item as Case, sender);
        }

        /// <summary>
        /// The push is only scheduled on the main thread, so this task finishes before navigation
        /// happens. viewModel.IsBusy stays true until OnDisappearing clears it.
        /// </summary>
        async Task OpenCaseDetailScreenAsync(Case selectedItem, object sender)
        {
            viewModel.IsBusy = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await AwaitedPush(new CaseDetailView(selectedItem, viewModel.HasActiveCases), sender as View);
            });
        }
        public async void OnSubHeaderTapped(object sender, EventArgs args)
        {
            // If an AssetOverviewView is already on the stack, the page pops back to it. A new one
            // is pushed only when that pop reports false.
            bool didpop = await AwaitedPopToPage(typeof(AssetOverviewView));
            if (!didpop)
                await AwaitedPush(new AssetOverviewView(viewModel.assetDetails), sender as View);
        }

        public void OnTotalCaseMapIconClick(object sender, EventArgs args)

        {
            Device.BeginInvokeOnMainThread(() =>
            {

                OpenCaseMapScreenAsync(sender);
            });
        }

        void OpenCaseMapScreenAsync(object sender)
        {
        }
            


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The listeners are set on every appearance because OnDisappearing removes them.
            // Otherwise a page that was covered and then shown again would stop receiving card
            // events.
            CaseCellHeader.Listener = this;
            CaseCell.Listener = this;

            // When returning to the list, the selected case's card UI is applied again.
            if (ListView.SelectedItem != null)
            {
                Case selectedCase = ListView.SelectedItem as Case;
                selectedCase.SetCaseCardUI();
            }
            // If the user has added a case and went to search page , we need to refresh case list even if the user doesn't pull to refresh
            if (TotalCaseView.ShouldRefreshCaseList)
            {
                viewModel.OnPullToRefresh();
            }
            // The shared flag is cleared only when FindPageOffset returns 0 for TotalCaseView.
            // Otherwise it stays set, and later appearances keep refreshing.
            if (this.FindPageOffset(typeof(TotalCaseView)) == 0)
                TotalCaseView.ShouldRefreshCaseList = false;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
            //reset the properties to listen to fut events
            CaseCellHeader.RemoveListener(this);
            CaseCell.RemoveListener(this);
        }

        public async void OnDiagnosticClicked(Case entity, object sender)
        {
            // Cases without faults ignore the tap with no message.
            if (!entity.HasFaults)
                return;

            await AwaitedPush(new DiagnosticView(entity), sender as View);
        }

        public async void OnNotesClicked(Case entity, object sender)
        {
            await AwaitedPush(new NotesView(entity, false), sender as View);
        }

        public async void OnFollowupClicked(Case entity, object sender)
        {
            // This is a case-sensitive substring test. Any Status containing "CLOSED" blocks the
            // follow-up page.
            if (entity.Status.Contains("CLOSED"))
                return;
            
            await AwaitedPush(new StatusView(entity), sender as Button);
        }

        public async void OnServiceProviderClicked(Case entity, object sender)
        {
            await OpenCaseDetailScreenAsync(entity, sender);
        }

        public async void OnUnitIdClicked(Case entity, object sender)
        {
            // Without a unit value there is no asset page to open, so IsBusy is left untouched.
            if (string.IsNullOrEmpty(entity.Unit))
                return;
            
            viewModel.IsBusy = true;
            await AwaitedPush(new AssetOverviewView(entity.Asset), sender as View);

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
            await AwaitedPush(new EstimateView(entity, false), sender as View);
        }

        public void OnServiceHistoryItemClick(object sender, EventArgs e)
        {
            // A count of zero shows the service-history dialog instead of an empty list page.
            if (viewModel.assetDetails.ServiceHistoryCount > 0)
            {
                Push(new ServiceHistoryView(viewModel.assetDetails));
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(AppResources.SERVICE_HISTORY);
        }

        public async void OnNewServiceRequestClicked(object sender, EventArgs e)
        {
            // New requests are ignored while the total-assets list is flagged for refresh. An
            // asset that already has active cases gets a dialog instead of the request form.
            if (TotalAssetsView.shouldRefreshTotalAssetList)
                return;
            
            if (viewModel.assetDetails.HasActiveCases)
            {
                ShowDialog(AppResources.TITLE_NEW_SERVICE_REQUEST);
                return;
            }

            await AwaitedPush(new ServiceRequestView(viewModel.assetDetails), sender as Button);
            RemovePageAtOffset(1);
        }

        public async void OnDiagnosticClicked(object sender, EventArgs e)
        {
            // The diagnostic page opens only for assets with faults. Otherwise a dialog is shown.
            if (viewModel.assetDetails.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(viewModel.assetDetails), sender as View);
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(AppResources.TITLE_DIAGNOSTIC);
        }

        public void OnActiveCaseClicked(object sender, EventArgs e)
        {
        }

        public void OnWarrantyItemClick(object sender, EventArgs e)
        {
            // With a warranty count of zero, the warranty dialog is shown instead of the page.
            if (viewModel.assetDetails.WarrantyCount > 0)
            {
                Push(new WarrantyView(viewModel.assetDetails));
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(AppResources.WARRANTY);
        }

        public void OnQRCodeItemClick(object sender, EventArgs e)
        {
            // The QR code page has no guard and opens for every asset.
            Push(new QRCodeView(viewModel.assetDetails));
            RemovePageAtOffset(1);
        }

        public void OnServiceRequestCancelClicked(Case entity, object sender)
        {
        }
    }
}
