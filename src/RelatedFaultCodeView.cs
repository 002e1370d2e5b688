/*
 * Shows the faults related to one diagnostic of an asset, bound to a RelatedFaultViewModel built
 * from a new DiagnosticService. The constructor starts the view model's lazy load and routes its
 * snapshot, repair and info commands to this page's handlers. Navigation handlers set IsBusy
 * before opening another page. OnDisappearing clears it and swaps the blank icon back to the menu
 * icon.
 */
using System;
using System.Threading.Tasks;
using Rendator.Resources;
using Xamarin.Forms;
namespace Rendator
{
	public partial class RelatedFaultCodeView : BaseView
	{
		private RelatedFaultViewModel viewModel;

		public RelatedFaultCodeView(Asset selectedAsset, Diagnostic selectedDiagnostic)
		{
			InitializeComponent();

			selectedAsset.UnitIdColor = "#0375a8".ToColor();
			viewModel = new RelatedFaultViewModel(new DiagnosticService(), selectedAsset, selectedDiagnostic);
			BindingContext = viewModel;

			viewModel.LazyLoad();

			// The handlers ignore their arguments, so the commands pass null for both.
			viewModel.SnapshotItemCommand = new Command(() =>
			{
				OnSnapshotItemClick(null, null);
			});

			viewModel.RepairItemCommand = new Command(() =>
			{
				OnRepairItemClick(null, null);
			});

			viewModel.InfoItemCommand = new Command(() =>
			{
				OnInfoItemClick(null, null);
			});

			AddTapGestureToPageHeader(PageHeader, listView, viewModel.FaultCodes);
		}

		public async void OnSubHeaderTapped(object sender, EventArgs args)
		{
			// The 100 ms delay comes after IsBusy is set and before navigating.
			viewModel.IsBusy = true;
			await Task.Delay(100);

			// An existing AssetOverviewView is popped back to when possible. A new one is pushed
			// only when that fails.
			if (!await AwaitedPopToPage(typeof(AssetOverviewView)))
			{
				await AwaitedPush(new AssetOverviewView(viewModel.Asset), sender as View);
			}
		}

		private async void OpenServiceRequestView(object sender)
		{
			viewModel.IsBusy = true;
			await Task.Delay(100);
			await AwaitedPush(new ServiceRequestView(viewModel.Asset), (Button)sender);
		}

		public void OnListItemSelection(object sender, ItemTappedEventArgs args)
		{
			if (args.Item == null)
			{
				return;
			}
		}

		private async void OpenDiagnosticOverviewScreenAsync(Diagnostic selectedItem)
		{
			viewModel.IsBusy = true;
			await Task.Delay(100);
			await AwaitedPush(new DiagnosticOverviewView(selectedItem, viewModel.Asset), animated: false);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Clears the busy flag that the navigation handlers set.
			viewModel.Asset.IsIconVisible = true;
			viewModel.IsBusy = false;

			setMenuIcon();
		}

		private void OnSnapshotItemClick(object sender, EventArgs e)
		{
			// Pushes the snapshots page, then removes the page at offset 1 from the stack.
			Push(new SnapshotsView(viewModel.Asset, viewModel.Diagnostic));
			RemovePageAtOffset(1);
		}

		private async void OnRepairItemClick(object sender, EventArgs e)
		{
			// With no repair URL, an alert is shown and nothing opens. The info handler works the
			// same way.
			if (string.IsNullOrEmpty(viewModel.Diagnostic.RepairInstructionsUrl))
			{
				await DisplayAlert(AppResources.REPAIR_INSTRUCTION, AppResources.NO_REPAIR_INSTRUCTIONS_FOUND, AppResources.CLOSE);
				return;
			}
			OpenUrl(viewModel.Diagnostic.RepairInstructionsUrl);
		}

		private void OpenUrl(string url)
		{
			Device.OpenUri(new Uri(url));
		}

		private async void OnInfoItemClick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(viewModel.Diagnostic.AdditionalInfoUrl))
			{
				await DisplayAlert(AppResources.ADDITIONAL_INFORMATION, AppResources.NO_ADDITIONAL_INFO_FOUND, AppResources.CLOSE);
				return;
			}
			OpenUrl(viewModel.Diagnostic.AdditionalInfoUrl);
		}

		protected override bool ShouldShowBackButton()
		{
			return true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			setBlankIcon();
		}
	}
}
