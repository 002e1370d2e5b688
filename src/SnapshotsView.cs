using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
	public partial class SnapshotsView : BaseView
	{
		private SnapshotsViewModel viewModel;

		public SnapshotsView(Asset asset, Diagnostic selectedDiagnostic)
		{
			InitializeComponent();
			asset.UnitIdColor = ColorUtils.ToColor("#0375a8");
			viewModel = new SnapshotsViewModel(asset, selectedDiagnostic);
			BindingContext = viewModel;
			viewModel.FaultItemCommand = new Command(() => OnFaultItemClick(null, null));
			viewModel.RepairItemCommand = new Command(() => OnRepairItemClick(null, null));
			viewModel.InfoItemCommand = new Command(() => OnInfoItemClick(null, null));
			AddTapGestureToPageHeader(PageHeader, listView, viewModel.Snapshots);
		}

		public async void OnSubHeaderTapped(object sender, EventArgs args)
		{
			if (!await AwaitedPopToPage(typeof(AssetOverviewView)))
				await AwaitedPush(new AssetOverviewView(viewModel.AssetDetails), sender as View);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			setMenuIcon();
			viewModel.IsBusy = false;
		}

		void OnFaultItemClick(object sender, EventArgs e)
		{
			Push(new RelatedFaultCodeView(viewModel.AssetDetails, viewModel.Diagnostic));
			RemovePageAtOffset(1);
		}

		async void OnRepairItemClick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(viewModel.Diagnostic.RepairInstructionsUrl))
			{
				await DisplayAlert(AppResources.REPAIR_INSTRUCTION, AppResources.NO_REPAIR_INSTRUCTIONS_FOUND, AppResources.CLOSE);
			}
			else
			{
				OpenUrl(viewModel.Diagnostic.RepairInstructionsUrl);
			}
		}

		void OpenUrl(string url)
		{
			Device.OpenUri(new Uri(url));
		}

		async void OnInfoItemClick(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(viewModel.Diagnostic.AdditionalInfoUrl))
			{
				await DisplayAlert(AppResources.ADDITIONAL_INFORMATION, AppResources.NO_ADDITIONAL_INFO_FOUND, AppResources.CLOSE);
			}
			else
			{
				OpenUrl(viewModel.Diagnostic.AdditionalInfoUrl);
			}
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
