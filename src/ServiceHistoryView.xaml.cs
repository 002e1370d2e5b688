/*
 * Shows the service history (cases) of one asset and routes taps to other pages. The constructor
 * builds a ServiceHistoryViewModel from a new CaseService and the asset, binds it to the page, and
 * then wires the header tap and the view model's SwitchToCaseOverview command. Tapping a case, or
 * running that command, sets IsBusy and pushes a CaseDetailView. While the page is visible it is
 * the Listener for CaseCellHeader and CaseCell, so per-case buttons call the Case-taking handlers
 * here. The asset-level handlers either push a page and then call RemovePageAtOffset(1), or show a
 * dialog when the asset has nothing to show.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class ServiceHistoryView : BaseAssetView, ICaseListener, IAssetNavigationListener
    {
        ServiceHistoryViewModel viewModel { get; }

        public ServiceHistoryView(Asset selectedAsset)
        {
            InitializeComponent();

            // The view model must be assigned before InitializateListeners runs, because that
            // method reads viewModel.ListItems and sets a command on it. PageHeader and ListView
            // come from InitializeComponent, which runs first.
            this.viewModel = new ServiceHistoryViewModel(new CaseService(), selectedAsset);
            this.InitalizeMainMenu(viewModel, this);
            this.BindingContext = viewModel;
            this.InitializateListeners();
        }

        void InitializateListeners()
        {
            this.AddTapGestureToPageHeader(PageHeader, this.ListView, this.viewModel.ListItems);

            // The parameter is cast with "as", so a parameter that is not a Case reaches
            // SwitchToCaseOverview as null.
            this.viewModel.SwitchToCaseOverview = new Command(async (obj) => 
            {
                await SwitchToCaseOverview(obj as Case);
            });
        }

        async private Task SwitchToCaseOverview(Case caseObject)
        {
            try
            {
                await this.OpenServiceHistoryScreenAsync(caseObject, null);

                // This runs only after the push has completed. If the push throws, the catch
                // clears IsBusy and shows the exception message under the ERROR title.
                this.RemovePageAtOffset(1);
            }
            catch (System.Exception ex)
            {
                this.viewModel.IsBusy = false;
                DialogUtils.instance().show(Rendator.Resources.AppResources.ERROR, ex.Message);
            }
        }

        /// <summary>
        /// InputTransparent is set before Pop so that further taps on the sub-header are ignored
        /// while the page is leaving.
        /// </summary>
        public void OnSubHeaderTapped(object sender, EventArgs args)
        {
            (sender as StackLayout).InputTransparent = true;
            this.Pop();
        }

        public void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            // A null item returns early, before IsBusy is set.
            if (args.Item == null)
                return;
            
            this.viewModel.IsBusy = true;

            Device.BeginInvokeOnMainThread(()=> {
                this.OpenServiceHistoryScreenAsync((Case)args.Item, sender);
            });
        }

        async private Task OpenServiceHistoryScreenAsync(Case selectedItem, object sender)
        {
            // IsBusy is set here as well because the command path through SwitchToCaseOverview
            // does not set it before this call.
            this.viewModel.IsBusy = true;
            selectedItem.PageTitle = Rendator.Resources.AppResources.HEADING_SERVICE_HISTORY_CASE;
            await AwaitedPush(new CaseDetailView(selectedItem, false), sender as View);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.setBlankIcon();

            // These assignments run on every appearance, so the cells' callbacks are routed to
            // this page again after another page has been shown.
            CaseCellHeader.Listener = this;
            CaseCell.Listener = this;


            // When the page reappears with a case still selected, that case's card UI is refreshed
            // through SetCaseCardUI.
            var selectedItem = this.ListView.SelectedItem;
            if(selectedItem != null)
                (ListView.SelectedItem as Case).SetCaseCardUI();

            // TotalCaseView.ShouldRefreshCaseList triggers the same reload as pull-to-refresh.
            if (TotalCaseView.ShouldRefreshCaseList)
            {
                this.viewModel.OnPullToRefresh();
            }

            // The flag is cleared only when FindPageOffset for TotalCaseView returns 0. With any
            // other offset, the flag stays set for later pages.
            if (this.FindPageOffset(typeof(TotalCaseView)) == 0)
                TotalCaseView.ShouldRefreshCaseList = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.setMenuIcon();
            // IsBusy is cleared on leaving, so a busy state set before a push does not remain when
            // the user comes back.
            this.viewModel.IsBusy = false;
        }

        async public void OnDiagnosticClicked(Case entity, object sender)
        {
            // If the case has no faults, the tap does nothing.
            if (entity.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
        }

        async public void OnNotesClicked(Case entity, object sender)
        {
            await AwaitedPush(new NotesView(entity, false), sender as View);
        }

        async public void OnFollowupClicked(Case entity, object sender)
        {
            await AwaitedPush(new StatusView(entity), sender as Button);
        }


        public void OnServiceProviderClicked(Case entity, object sender)
        { }

        async public void OnUnitIdClicked(Case entity, object sender)
        {
            this.viewModel.IsBusy = true;
            await AwaitedPush(new AssetOverviewView(entity.Asset), sender as View);
        }

        async public void OnComplaintClicked(Case entity, object sender)
        {
            await AwaitedPush(new ComplaintView(entity, false), sender as Button);
        }

        async public void OnEstimateClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity, false), sender as Button);
        }

        async public void OnInvoiceClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity, false), sender as View);
        }

        protected override bool ShouldShowBackButton()
        {
            return true;
        }

        public void OnServiceHistoryItemClick(object sender, EventArgs e)
        {
        }

        async public void OnNewServiceRequestClicked(object sender, EventArgs e)
        {
            // While TotalAssetsView.shouldRefreshTotalAssetList is set, the tap is ignored
            // silently.
            if (TotalAssetsView.shouldRefreshTotalAssetList)
                return;

            // If the asset already has active cases, a dialog is shown instead of opening a new
            // request.
            if (this.viewModel.selectedAsset.HasActiveCases)
            {
                this.ShowDialog(Rendator.Resources.AppResources.TITLE_NEW_SERVICE_REQUEST);
            }
            else
            {
                await AwaitedPush(new ServiceRequestView(this.viewModel.selectedAsset), sender as Button);
                this.RemovePageAtOffset(1);
            }
        }

        async public void OnDiagnosticClicked(object sender, EventArgs e)
        {
            if (this.viewModel.selectedAsset.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(this.viewModel.selectedAsset), sender as View);
                this.RemovePageAtOffset(1);
            }
            else
            {
                this.ShowDialog(Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
            }
        }

        async public void OnActiveCaseClicked(object sender, EventArgs e)
        {
            if (this.viewModel.selectedAsset.HasActiveCases)
            {
                await AwaitedPush(new ActiveCasesView(this.viewModel.selectedAsset), sender as Button);
                this.RemovePageAtOffset(1);
            }
            else
            {
                this.ShowDialog(Rendator.Resources.AppResources.TITLE_ACTIVE_CASES);
            }
        }

        public void OnWarrantyItemClick(object sender, EventArgs e)
        {
            // A WarrantyCount of zero or less shows the warranty dialog instead of the page.
            if (this.viewModel.selectedAsset.WarrantyCount > 0)
            {
                // Push is not awaited here, so RemovePageAtOffset runs straight after it is
                // called, unlike in the awaited handlers above.
                this.Push(new WarrantyView(this.viewModel.selectedAsset));
                this.RemovePageAtOffset(1);
            }
            else
            {
                this.ShowDialog(Rendator.Resources.AppResources.TITLE_WARRANTY);
            }
        }

        public void OnQRCodeItemClick(object sender, EventArgs e)
        {
            this.Push(new QRCodeView(this.viewModel.selectedAsset));
            this.RemovePageAtOffset(1);
        }

        public void OnServiceRequestCancelClicked(Case entity, object sender)
        { }

    }
}
