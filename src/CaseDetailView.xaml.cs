/*
 * Shows the detail page for one case and opens sub-pages for its complaint, estimate, service
 * provider, asset, diagnostics, notes and status. The constructor hides the unit and VIN on the
 * case, binds a view model and wires the main-menu listeners. OnAppearing registers this page as
 * the listener of CaseCellHeader and CaseCell, and OnDisappearing undoes that. Callbacks that take
 * a Case are passed on to iCaseNavigationListener, and the handlers with EventArgs below check the
 * case before they push a page.
 */
using Rendator.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rendator
{
    public partial class CaseDetailView : BaseCaseView, ICaseListener, ICaseNavigationListener
    {
        CaseDetailViewModel viewModel;
        bool IsActiveCaseCard;

        /// <summary>
        /// The case flags are set before the view model wraps the case, so the first binding
        /// already has unit and VIN hidden. assetCell is only used after InitializeComponent,
        /// because XAML-named elements are created by that call.
        /// </summary>
        public CaseDetailView(Case selectedCase, bool IsActiveCaseCard = false)
        {
            selectedCase.TitleColor = ColorUtils.ToColor("#666666");
            selectedCase.IsUnitShown = false;
            selectedCase.IsVinShown = false;
            viewModel = new CaseDetailViewModel(new CaseService(), selectedCase);
            BindingContext = viewModel;
            InitializeMainMenuListeners(viewModel, this);
            // Kept so that ComplaintView and ServiceProviderView receive the same active-card
            // flag.
            this.IsActiveCaseCard = IsActiveCaseCard;
            InitializeComponent();
            assetCell.ShouldShowVin();
            Device.OnPlatform(iOS:()=> {
                AddTapGestureToCaseNumber();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.CaseDetail.TitleColor = Xamarin.Forms.Color.FromHex("#0375a8");
            viewModel.CaseDetail.ServiceProviderColor =  Xamarin.Forms.Color.FromHex("#666666");
            // OnDisappearing clears these listeners again, but only while they still hold a
            // CaseDetailView.
            CaseCellHeader.Listener = this;

            CaseCell.Listener = this;
            // The detail is fetched again only when the case list has been flagged as stale.
            if (TotalCaseView.ShouldRefreshCaseList)
            {
                viewModel.FetchCaseDetail();
            }

            // The stale flag is cleared only when FindPageOffset returns 0 for TotalCaseView. For
            // any other offset it stays set for later pages.
            if(FindPageOffset(typeof(TotalCaseView)) == 0) {
                TotalCaseView.ShouldRefreshCaseList = false;
            }
        }

        /// <summary>
        /// On iOS only, set up in the constructor: tapping the case number opens the service
        /// provider page.
        /// </summary>
        void AddTapGestureToCaseNumber()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnServiceProviderLinkClick;
            caseDetailCellHeader.CaseNumber.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void AddTapGestureToSeverityIcon()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => {
                // EventArgs is passed as null, the same as in the Case-based callbacks below.
                iCaseNavigationListener.OnDiagnosticClicked(s, null);
            };
            caseDetailCellHeader.DignosticButton.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void AddTapGestureToInvoiceLabel()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) => {
                // IsBusy is set before the 100 ms delay and push. It is reset to false in
                // OnDisappearing.
                viewModel.IsBusy = true;
                await Task.Delay(100);
                Push(new EstimateView(viewModel.CaseDetail, false));
            };
            caseDetailCell.InvoiceLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void AddTapGestureToStatusLabel()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // This is the same push as the invoice label, but it does not set IsBusy.
            tapGestureRecognizer.Tapped += async (s,e) =>
            {
                await Task.Delay(100);
                Push(new EstimateView(viewModel.CaseDetail, false));
            };
            this.caseDetailCell.StatusLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void OnServiceProviderLinkClick(object sender, EventArgs e)
        {
            // When there is no service provider id, nothing happens, unlike
            // OnServiceProviderClicked, which shows a dialog.
            if (viewModel.CaseDetail != null && !string.IsNullOrEmpty(viewModel.CaseDetail.ServiceProviderId))
                Device.BeginInvokeOnMainThread(() =>
                {
                    Push(new ServiceProviderView(viewModel.CaseDetail, IsActiveCaseCard));
                });
        }

        void OnComplaintItemClick(object sender, EventArgs e)
        {
            Push(new ComplaintView(viewModel.CaseDetail, IsActiveCaseCard));
        }

        void OnEstimateItemClick(object sender, EventArgs e)
        {
            Push(new EstimateView(viewModel.CaseDetail, false));
        }


        /// <summary>
        /// Hands the work to the main thread. OpenAssetView is async void, so this handler returns
        /// before navigation finishes.
        /// </summary>
        async void OnAssetOverviewItemClick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenAssetView(sender);
            });
        }

        async void OpenAssetView(object sender)
        {
            // Returns to an AssetOverviewView already on the stack when AwaitedPopToPage succeeds.
            // A new one, built from viewModel.Asset, is pushed only when that returns false.
            if(!await AwaitedPopToPage(typeof(AssetOverviewView)))
            {
                await AwaitedPush(new AssetOverviewView(viewModel.Asset), sender as View);
            }
        }

        async Task OpenComplaintView()
        {
            await AwaitedPush(new ComplaintView(viewModel.CaseDetail, IsActiveCaseCard), false);
        }

        async void OpenServiceProviderView(object sender)
        {
            await AwaitedPush(new ServiceProviderView(viewModel.CaseDetail, IsActiveCaseCard), sender as View);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
            viewModel.CaseDetail.ServiceProviderColor = Color.FromHex("#666666");

            if (viewModel.CaseDetail != null)
            {
                // Restores the unit and VIN flags that the constructor hid, so other views of this
                // Case object show them again.
                viewModel.CaseDetail.IsUnitShown = true;
                viewModel.CaseDetail.IsVinShown = true;
            }

            // Listeners are cleared only while they are still a CaseDetailView, so a listener of
            // any other type set since then is left in place.
            if (CaseCellHeader.Listener != null && CaseCellHeader.Listener.GetType() == typeof(CaseDetailView))
            {
                CaseCellHeader.Listener = null;
                CaseCell.Listener = null;
            }
        }

        /// <summary>
        /// Each Case-based callback ignores the entity, passes the sender on with null EventArgs
        /// and maps to one navigation call. Follow-up and invoice both go to OnStatusClicked.
        /// </summary>
        public void OnDiagnosticClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnDiagnosticClicked(sender, null);
        }

        public void OnNotesClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnNotesClicked(sender, null);
        }

        public void OnFollowupClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnStatusClicked(sender, null);
        }

        public void OnServiceProviderClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnServiceProviderClicked(sender, null);
        }

        public void OnUnitIdClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnAssetClicked(sender, null);
        }

        public void OnComplaintClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnComplaintClicked(sender, null);
        }

        public void OnEstimateClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnEstimateClicked(sender, null);
        }

        public void OnInvoiceClicked(Case entity, object sender)
        {
            iCaseNavigationListener.OnStatusClicked(sender, null);
        }

        async public void OnDiagnosticClicked(object sender, EventArgs e)
        {
            // Without faults, a diagnostic dialog is shown instead of the page.
            if (viewModel.CaseDetail.HasFaults)
                await AwaitedPush(new DiagnosticView(viewModel.CaseDetail), sender as View);
            else ShowDialog(AppResources.TITLE_DIAGNOSTIC);
        }

        async public void OnNotesClicked(object sender, EventArgs e)
        {
            await AwaitedPush(new NotesView(viewModel.CaseDetail, false), false);
        }

        async public void OnStatusClicked(object sender, EventArgs e)
        {
            // This is a case-sensitive substring test. A status of "CLOSED - DONE" shows the
            // dialog, while "Closed" would still open StatusView.
            if (!viewModel.CaseDetail.Status.Contains("CLOSED")) {
                await AwaitedPush(new StatusView(viewModel.CaseDetail), sender as Button);
            }
            else ShowDialog(AppResources.STATUS);
        }

        async public void OnServiceProviderClicked(object sender, EventArgs e)
        {
            // The same guard as OnServiceProviderLinkClick, but here a failed check shows a
            // dialog. The page is built with false rather than IsActiveCaseCard.
            if (viewModel.CaseDetail != null && !string.IsNullOrEmpty(viewModel.CaseDetail.ServiceProviderId))
                await AwaitedPush(new ServiceProviderView(viewModel.CaseDetail, false), sender as View);
            else
                ShowDialog(AppResources.TITLE_SERVICE_PROVIDER);

        }

        async public void OnComplaintClicked(object sender, EventArgs e)
        {
            await AwaitedPush(new ComplaintView(viewModel.CaseDetail, false), sender as Button);
        }

        async public void OnEstimateClicked(object sender, EventArgs e)
        {
            await AwaitedPush(new EstimateView(viewModel.CaseDetail, false), sender as Button);
        }

        async public void OnAssetClicked(object sender, EventArgs e)
        {
            // With an empty Unit, nothing happens and no dialog is shown. This reads
            // CaseDetail.Asset, while OpenAssetView uses viewModel.Asset.
            if (!string.IsNullOrEmpty(viewModel.CaseDetail.Unit))
                await AwaitedPush(new AssetOverviewView(viewModel.CaseDetail.Asset), sender as Button);
        }

        async public void OnServiceRequestCancelClicked(Case entity, object sender)
        {
            // Works on the entity passed in, which may not be viewModel.CaseDetail.
            await viewModel.UpdateCaseRepairStatus(entity);
        }
    }
}
