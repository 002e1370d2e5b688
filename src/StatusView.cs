/*
 * Shows the status of one case on a Xamarin.Forms page, bound to a StatusViewModel built from a
 * new CaseService and the selected case. For cases whose request is pending or declined, the
 * downtime and ETR rows are hidden and the label text changes. While the page is visible it is
 * registered as the case header's listener. Clicks on the header are routed to handlers that push
 * the matching case page and then call RemovePageAtOffset(1).
 */
using Xamarin.Forms;

namespace Rendator
{
	public partial class StatusView : BaseCaseView, ICaseListener, ICaseNavigationListener
	{
		StatusViewModel viewModel;

		public StatusView(Case selectedCase)
		{
			InitializeComponent();
			// The view model must exist before BindingContext and InitializeMainMenuListeners use
			// it, and setUIForPendingAndDeclinedCases reads viewModel.Case, so that call comes
			// last.
			this.viewModel = new StatusViewModel(new CaseService(), selectedCase);
			this.BindingContext = viewModel;
			this.InitializeMainMenuListeners (this.viewModel, this);
			this.setUIForPendingAndDeclinedCases ();
		}

		void setUIForPendingAndDeclinedCases()
		{
			// Cases that are neither pending nor declined keep the full layout unchanged.
			if (!this.viewModel.Case.IsCaseRequestPendingOrDeclined ())
				return;
			
			RepairStatusLabel.Text = Rendator.Resources.AppResources.REQUEST_STATUS;
			DownTimeLabel.IsVisible = false;
			Downtime.IsVisible = false;
			DownTimeUnderLine.IsVisible = false;
			EtrLabel.IsVisible = false;
			Etr.IsVisible = false;
			EtrUnderLine.IsVisible = false;
			// With the downtime and ETR rows hidden, the follow-up label and its colour are placed
			// in grid row 2.
			Grid.SetRow (FollowUpLabel, 2);
			Grid.SetRow (FollowUpColor, 2);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// Paired with RemoveListener in OnDisappearing, so the header reports clicks to this
			// page only while the page is shown.
			CaseCellHeader.Listener = this;
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			CaseCellHeader.RemoveListener (this);
		}

		public async void OnSubHeaderTapped(object sender, System.EventArgs args)
		{ 
			  await AwaitedPush(new CaseDetailView(this.viewModel.Case, false),sender as View) ; 
		}

		#region ICaseListener implementations

		public void OnDiagnosticClicked (Case entity, object sender)
		{
			// Forwards to the navigation handler with null event args; the other ICaseListener
			// handlers below do nothing.
			this.iCaseNavigationListener.OnDiagnosticClicked (sender, null);
		}

		public void OnNotesClicked (Case entity, object sender)
		{
			this.iCaseNavigationListener.OnNotesClicked (sender, null);
		}

		public void OnServiceProviderClicked (Case entity, object sender)
		{
		}

		public void OnComplaintClicked (Case entity, object sender)
		{
		}

		public void OnEstimateClicked (Case entity, object sender)
		{
		}

		public void OnFollowupClicked (Case entity, object sender)
		{
		}

		public void OnInvoiceClicked (Case entity, object sender)
		{
		}

		public void OnUnitIdClicked (Case entity, object sender)
		{
		}
		#endregion

		#region ICaseNavigationListener implementations

		public async void OnDiagnosticClicked (object sender, System.EventArgs e)
		{
			// Without faults no page is pushed, and a dialog with the diagnostic title is shown
			// instead.
			if (this.viewModel.Case.HasFaults) 
			{
				await this.AwaitedPush (new DiagnosticView (this.viewModel.Case), sender as View);
				RemovePageAtOffset (1);
			} 
			else
			    ShowDialog (Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
					
		}

		public async void OnNotesClicked (object sender, System.EventArgs e)
		{
			await this.AwaitedPush (new NotesView (this.viewModel.Case, false), false);
			RemovePageAtOffset(1);
		}

		public void OnStatusClicked (object sender, System.EventArgs e) 
		{
		}

		public async void OnServiceProviderClicked (object sender, System.EventArgs e)
		{
			// A null case or an empty provider id shows a dialog instead of navigating.
			if (this.viewModel.Case != null && !string.IsNullOrEmpty (this.viewModel.Case.ServiceProviderId)) {
				await AwaitedPush(new ServiceProviderView(this.viewModel.Case, false), sender as View);
				RemovePageAtOffset(1);
			} else
				ShowDialog (Rendator.Resources.AppResources.TITLE_SERVICE_PROVIDER);
		}

		public async void OnComplaintClicked (object sender, System.EventArgs e)
		{
			await AwaitedPush(new ComplaintView(this.viewModel.Case, false), sender as Button);
			RemovePageAtOffset(1);
		}

		public async void OnEstimateClicked (object sender, System.EventArgs e)
		{
			await AwaitedPush(new EstimateView(this.viewModel.Case, false), sender as Button);
			RemovePageAtOffset(1);
		}

		public async void OnAssetClicked (object sender, System.EventArgs e)
		{
			// An empty Unit does nothing, with no page and no dialog; unlike the other handlers,
			// this one never calls RemovePageAtOffset.
			if (!string.IsNullOrEmpty (this.viewModel.Case.Unit)) {
				await AwaitedPush (new AssetOverviewView (this.viewModel.Case.Asset), sender as Button);
			}
		}

		public void OnServiceRequestCancelClicked (Case entity, object sender)
		{
		}
		#endregion
	}
}
