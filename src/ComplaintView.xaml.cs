/*
 * Shows one case's complaint screen and routes the user to that case's other screens. The
 * constructor builds the view model from a new CaseService and the case, binds it, and hands the
 * page to the base class's main-menu wiring. Taps arrive either as item clicks, which go through
 * the base class's navigation listener, or as header callbacks, which go through the ICaseListener
 * methods. Most navigation handlers push a page and then remove the one beneath it, so the new
 * page takes this page's place in the stack.
 */
using System;
using System.Linq;
using Rendator.Resources;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class ComplaintView : BaseCaseView, ICaseListener, ICaseNavigationListener
    {
        private ComplaintsViewModel viewModel;

        public ComplaintView(Case selectedCase, bool IsActiveCaseCard)
        {
            InitializeComponent();
            viewModel = new ComplaintsViewModel(new CaseService(), selectedCase);
            selectedCase.TitleColor = Color.FromHex("#0375a8");
            selectedCase.ServiceProviderColor = Color.FromHex("#666666");
            viewModel.Populate(selectedCase);
            BindingContext = viewModel;
            // Runs after BindingContext is set, passing both the view model and this page to the
            // base class.
            InitializeMainMenuListeners(viewModel, this);
        }

		/// <summary>
		/// Item taps forward to the navigation listener with null event args, except the asset tap,
		/// which passes its args through.
		/// </summary>
		private void OnServiceProviderItemClick(object sender, EventArgs e)
		{
			iCaseNavigationListener.OnServiceProviderClicked(sender, null);
        }

		private void OnEstimateItemClick(object sender, EventArgs e)
		{
			iCaseNavigationListener.OnEstimateClicked(sender, null);
        }

		private void OnAssetOverviewItemClick(object sender, EventArgs e)
		{
			iCaseNavigationListener.OnAssetClicked(sender, e);
		}

		protected override bool ShouldShowBackButton()
        {
            return true;
        }

        protected override void OnAppearing()
        {
            // The header listener is attached on each appearance and removed on each
            // disappearance, so the header calls back only while this page is visible.
            CaseCellHeader.Listener = this;
            base.OnAppearing();
            setBlankIcon();
        }

        protected override void OnDisappearing()
        {
            CaseCellHeader.RemoveListener(this);
            base.OnDisappearing();
            setMenuIcon();
        }

        async void OnHeaderTapped(object sender, EventArgs e)
        {
            // Goes back to a CaseDetailView already in the stack if there is one; only when that
            // pop fails is a new detail page pushed.
            if (!await AwaitedPopToPage(typeof(CaseDetailView)))
            {
                await AwaitedPush(new CaseDetailView(viewModel.SelectedCase, false), sender as View);
            }
        }

        /// <summary>
        /// Header callbacks ignore the case argument and relay to the navigation listener; the
        /// follow-up callback maps to the status handler, and those with empty bodies do nothing
        /// here.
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
        }

        public void OnComplaintClicked(Case entity, object sender)
        {
        }

        public void OnEstimateClicked(Case entity, object sender)
        {
        }

        public void OnInvoiceClicked(Case entity, object sender)
        {
        }

        public void OnUnitIdClicked(Case entity, object sender)
        {
        }

		public async void OnDiagnosticClicked(object sender, System.EventArgs e)
		{
            // Only a case with faults opens diagnostics; otherwise a dialog titled with the
            // diagnostic resource is shown and no page is pushed.
            if (viewModel.SelectedCase.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(viewModel.SelectedCase), sender as View);
                // Removes the page under the new top page, so the diagnostic page replaces this
                // one.
                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.TITLE_DIAGNOSTIC);
            };
		}


		public async void OnNotesClicked(object sender, System.EventArgs e)
		{
            await AwaitedPush(new NotesView(viewModel.SelectedCase, false), sender as View);
            RemovePageAtOffset(1); //page push to 2, must remove current view to remove back button. Issue with XF on Android. 
        }

        public async void OnStatusClicked(object sender, System.EventArgs e)
		{
            // Any status containing the text CLOSED, even as part of a longer value, blocks the
            // status page and shows a dialog instead.
            if (!viewModel.SelectedCase.Status.Contains("CLOSED"))
            {
                await AwaitedPush(new StatusView(viewModel.SelectedCase), sender as Button);
                RemovePageAtOffset(1); //page push to 2, must remove current view to remove back button. Issue with XF on Android. 
            }
            else
            {
                ShowDialog(AppResources.STATUS);
            }
        }

        public async void OnServiceProviderClicked(object sender, EventArgs e)
        {
            // Needs both a case and a non-empty provider id; if either is missing, the dialog is
            // shown.
            if (viewModel.SelectedCase != null && !string.IsNullOrEmpty(viewModel.SelectedCase.ServiceProviderId))
            {
                await AwaitedPush(new ServiceProviderView(viewModel.SelectedCase, false), sender as View);
                RemovePageAtOffset(1); //page push to 2, must remove current view to remove back button. Issue with XF on Android. 
            }
			else
			{
                ShowDialog(AppResources.TITLE_SERVICE_PROVIDER);
            }
        }

        public void OnComplaintClicked(object sender, EventArgs e)
		{
		}

        public async void OnEstimateClicked(object sender, EventArgs e)
		{
            await AwaitedPush(new EstimateView(viewModel.SelectedCase, false), sender as Button);
            RemovePageAtOffset(1); //page push to 2, must remove current view to remove back button. Issue with XF on Android. 
        }

        public async void OnAssetClicked(object sender, EventArgs e)
		{
            // Navigation happens only when the case has a non-empty Unit; otherwise the tap is
            // ignored and no dialog appears. This push keeps the current page in the stack.
            if (!String.IsNullOrEmpty(viewModel.SelectedCase.Unit))
            {
                await AwaitedPush(new AssetOverviewView(viewModel.SelectedCase.Asset), sender as Button);
            }
        }

		public void OnServiceRequestCancelClicked(Case entity, object sender)
		{
		}
	}
}
