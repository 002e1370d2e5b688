/*
 * Shows a case's estimate through an EstimateViewModel built from the selected case, with editable
 * PO and comment fields and links to the estimate and invoice PDFs. Text-change handlers on both
 * editors set dirty flags, and ShouldShowCancelEdit combines them with the view model's CanEdit.
 * The header tap, hardware back, home navigation and OnNavigateBack paths all check it before
 * leaving, so edits are not dropped without a prompt. The case header and navigation callbacks
 * push sibling case pages, usually followed by RemovePageAtOffset(1). OnAppearing registers the
 * page as the header's listener and OnDisappearing removes it.
 */
using System;
using System.Threading.Tasks;
using Rendator.Resources;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Rendator
{
	public partial class EstimateView : BaseCaseView, ICaseListener, ICaseNavigationListener
	{
		private EstimateViewModel viewModel;
		/// <summary>
		/// Chooses how the asset overview opens: false pushes a new page, true pops back to an
		/// existing AssetOverviewView.
		/// </summary>
		private bool IsActiveCaseCard;
		/// <summary>
		/// Set to true by the TextChanged handlers and never cleared in this class, so one edit
		/// keeps the leave prompt active for the page's lifetime.
		/// </summary>
		private bool hasPOChanged;
		private bool hasCommentChanged;

		public EstimateView(Case selectedCase, bool IsActiveCaseCard = false)
		{
			this.IsActiveCaseCard = IsActiveCaseCard;
			InitializeComponent();
			// The view model must exist before setUIData runs, because setUIData reads
			// EstimateEntity.
			viewModel = new EstimateViewModel(new EstimateService(), selectedCase);
			BindingContext = viewModel;

			InitializeMainMenuListeners(viewModel, this);

			setUIData();
		}

		private void setUIData()
		{
			POEditor.TpEditor.Placeholder = AppResources.PO;
			CommentEditor.TpEditor.Placeholder = AppResources.COMMENTS;
			// Each PDF link is shown only when its file name is non-empty.
			pdfInvoice.IsVisible = !string.IsNullOrEmpty(viewModel.EstimateEntity.InvoicePDFName);
			pdfRO.IsVisible = !string.IsNullOrEmpty(viewModel.EstimateEntity.PDFName);

			// Maximum PO length enforced by the first TextChanged handler below.
			int limit = 40;



			ShouldOverrideBackButton = true;

			POEditor.Editor.TextChanged += (object sender, TextChangedEventArgs args) =>
			{

				var text = POEditor.Editor.Text;
				// Only the final character is dropped per event. Assigning Text raises TextChanged
				// again, so pasting 45 characters repeats this trim until 40 remain.
				if (text.Length > limit)
				{
					text = text.Remove(text.Length - 1);
					POEditor.Editor.Text = text;

				}
			};

			// Runs alongside the length check, so the trimming assignments also mark the PO as
			// changed.
			POEditor.Editor.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				POEditor.Editor.Resize();
				hasPOChanged = true;
			};


			CommentEditor.Editor.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				CommentEditor.Editor.Resize();
				hasCommentChanged = true;
			};

			// A negative variance turns green and zero turns black. A positive value keeps the
			// colour set elsewhere.
			if (Convert.ToDecimal(viewModel.EstimateEntity.InvoiceVariance) < 0)
			{
				VarianceTxt.TextColor = Color.Green;
			}
			if (Convert.ToDecimal(viewModel.EstimateEntity.InvoiceVariance) == 0)
			{
				VarianceTxt.TextColor = Color.Black;
			}
			if (string.IsNullOrEmpty(viewModel.EstimateEntity.InvoiceID))
			{
				invoiceID.Text = string.Empty;
			}
		}

		void OpenUrl(string url)
		{
			// Badly formed URLs show an error dialog instead of being opened.
			if (UtilityHelper.IsUrlWellFormatted(url))
			{
				Device.OpenUri(new Uri(url));
			}
			else
			{
				DialogUtils.instance().show(AppResources.MODAL_TITLE_ERROR, AppResources.ERROR_PDF_PATH);
			}
		}

		void OnServiceProviderItemClick(object sender, EventArgs e)
		{
			Push(new ServiceProviderView(viewModel.SelectedCase, IsActiveCaseCard));
			RemovePageAtOffset(1);
		}


		void OnComplaintItemClick(object sender, EventArgs e)
		{
			Push(new ComplaintView(viewModel.SelectedCase, IsActiveCaseCard));
			RemovePageAtOffset(1);
		}

		async void OnAssetOverviewItemClick(object sender, EventArgs e)
		{
			// RemovePageAtOffset runs right after OpenAssetView is queued, without waiting for
			// that navigation to finish.
			await Task.Delay(10);
			Device.BeginInvokeOnMainThread(OpenAssetView);
			RemovePageAtOffset(1);
		}

		async void OpenAssetView()
		{
			await (!IsActiveCaseCard ? AwaitedPush(new AssetOverviewView(viewModel.SelectedCase.Asset)) : AwaitedPopToPage(typeof(AssetOverviewView)));
		}

		protected override bool ShouldShowBackButton()
		{
			return true;
		}

		protected override void OnAppearing()
		{
			CaseCellHeader.Listener = this;
			base.OnAppearing();

			setBlankIcon();
		}

		void OnHeaderTapped(object sender, EventArgs e)
		{
			if (ShouldShowCancelEdit())
			{
				ShowCancelNote(sender);
			}
			else
			{
				NavigateToCaseOverview(sender);
			}
		}

		async void ShowCancelNote(object sender)
		{
			var answer = await DisplayAlert(AppResources.TITLE_ESTIMATE, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO);
			if (answer)
			{
				NavigateToCaseOverview(sender);
			}
		}

		async void NavigateToCaseOverview(object sender)
		{
			// IsBusy stays set while navigating. A new CaseDetailView is pushed only when popping
			// back to an existing one returns false.
			viewModel.IsBusy = true;
			await Task.Delay(100);
			if (!await AwaitedPopToPage(typeof(CaseDetailView)))
			{
				await AwaitedPush(new CaseDetailView(viewModel.SelectedCase, false), sender as View);
			}
			viewModel.IsBusy = false;
		}

		protected override void OnDisappearing()
		{
			CaseCellHeader.RemoveListener(this);
			base.OnDisappearing();

			setMenuIcon();
		}

		bool ShouldShowCancelEdit()
		{
			return viewModel.CanEdit && (hasPOChanged || hasCommentChanged);
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press. The confirmation is queued on the main
			// thread, and navigation happens only if the user agrees.
			if (ShouldShowCancelEdit())
			{
				Device.BeginInvokeOnMainThread(() => ShowConfirmationAlert());

				return true;
			}

			var result = base.OnBackButtonPressed();
			// On iOS the page is also popped explicitly after the base back handling.
			Device.OnPlatform(iOS: () => Pop());
			return result;
		}

		protected async void ShowConfirmationAlert()
		{
			var answer = await DisplayAlert(AppResources.TITLE_ESTIMATE, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO);
			if (answer)
			{
				// Only a confirmed answer runs the base back handling, pops the page and clears
				// IsBusy.
				base.OnBackButtonPressed();
				await AwaitedPop();
				viewModel.IsBusy = false;
			}
		}

		public override bool OnNavigateBack()
		{
			// Returns false to block navigation while unsaved edits exist.
			if (ShouldShowCancelEdit())
			{
				base.OnBackButtonPressed();
				return false;
			}

			return true;
		}

		public override bool ShouldShowHomeNavigationNote()
		{
			return ShouldShowCancelEdit();
		}

		public override async void ShowHomeNavigationNote()
		{
			var answer = await DisplayAlert(AppResources.TITLE_ESTIMATE, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO);
			if (answer)
			{
				NavigateToHome();
			}
		}

		#region ICaseListener implementation
		/// <summary>
		/// Header callbacks forward to the navigation handlers with null EventArgs. The follow-up
		/// click opens the status page, and the remaining header callbacks do nothing.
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
		#endregion

		#region ICaseNavigationListener implementation
		public async void OnDiagnosticClicked(object sender, EventArgs e)
		{
			// Diagnostics open only for cases with faults. Otherwise a dialog is shown instead.
			if (viewModel.SelectedCase.HasFaults)
			{
				await AwaitedPush(new DiagnosticView(viewModel.SelectedCase), sender as View);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(AppResources.TITLE_DIAGNOSTIC);
			}
		}

		public async void OnNotesClicked(object sender, EventArgs e)
		{
			await AwaitedPush(new NotesView(viewModel.SelectedCase, false), sender as View);
			RemovePageAtOffset(1);
		}

		public async void OnStatusClicked(object sender, EventArgs e)
		{
			// Any status containing "CLOSED" blocks the status page and shows a dialog instead.
			if (!viewModel.SelectedCase.Status.Contains("CLOSED"))
			{
				await AwaitedPush(new StatusView(viewModel.SelectedCase), sender as Button);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(AppResources.STATUS);
			}
		}

		public async void OnServiceProviderClicked(object sender, EventArgs e)
		{
			// Requires both a selected case and a non-empty ServiceProviderId.
			if (viewModel.SelectedCase != null && !string.IsNullOrEmpty(viewModel.SelectedCase.ServiceProviderId))
			{
				await AwaitedPush(new ServiceProviderView(viewModel.SelectedCase, false), sender as View);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(AppResources.TITLE_SERVICE_PROVIDER);
			}
		}

		public async void OnComplaintClicked(object sender, EventArgs e)
		{
			await AwaitedPush(new ComplaintView(viewModel.SelectedCase, false), sender as Button);
			RemovePageAtOffset(1);
		}

		public void OnEstimateClicked(object sender, EventArgs e)
		{
		}

		public async void OnAssetClicked(object sender, EventArgs e)
		{
			// Opens only when the case has a unit. Unlike the other handlers, it does not call
			// RemovePageAtOffset afterwards.
			if (!string.IsNullOrEmpty(viewModel.SelectedCase.Unit))
			{
				await AwaitedPush(new AssetOverviewView(viewModel.SelectedCase.Asset), sender as Button);
			}
		}

		public void OnServiceRequestCancelClicked(Case entity, object sender)
		{

		}
		#endregion
	}
}
