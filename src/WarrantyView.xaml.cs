/*
 * Presents warranty data for a single asset and routes taps to the asset's other pages. The
 * constructor builds a WarrantyViewModel from a new WarrantyService and the asset, binds it, and
 * gives the view model a command that shows a dialog when data is empty. Most click handlers test
 * a property of the selected asset. They then either push the matching page and call
 * RemovePageAtOffset(1), or show a dialog titled from AppResources. Appearing and disappearing
 * swap the header icon between blank and menu.
 */
using System;
using Rendator;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Rendator
{
  public partial class WarrantyView : BaseAssetView, IAssetNavigationListener
  {
    private WarrantyViewModel viewModel;

    public WarrantyView(Asset selectedAsset)
    {
      InitializeComponent();
      viewModel = new WarrantyViewModel(new WarrantyService(), selectedAsset);
      BindingContext = viewModel;
      viewModel.EmptyWarrantyDataDialogCommand = new Command(ShowDialogWhenDataIsEmpty);
      InitalizeMainMenu(viewModel, this);
      AddTapGestureToPageHeader(PageHeader, ListView, viewModel.Items);
    }

    public async void OnSubHeaderTapped(object sender, EventArgs args)
    {
      // Returns to an AssetOverviewView already in the stack when possible; a new one is pushed
      // only when that pop returns false.
      if (!await AwaitedPopToPage(typeof(AssetOverviewView)))
      {
        await AwaitedPush(new AssetOverviewView(viewModel.selectedAsset), sender as View);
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

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      setMenuIcon();
    }

    private void ShowDialogWhenDataIsEmpty()
    {
      ShowDialog(Rendator.Resources.AppResources.TITLE_WARRANTY);
    }

    public void OnServiceHistoryItemClick(object sender, EventArgs e)
    {
      // A count of zero or below shows a dialog instead of opening the history page.
      if (viewModel.selectedAsset.ServiceHistoryCount > 0)
      {
        Push(new ServiceHistoryView(viewModel.selectedAsset));
        RemovePageAtOffset(1);
      }
      else
      {
        ShowDialog(Rendator.Resources.AppResources.SERVICE_HISTORY);
      }
    }

    public async void OnNewServiceRequestClicked(object sender, EventArgs e)
    {
      // While the asset list is flagged for refresh, the tap does nothing and shows no dialog.
      if (TotalAssetsView.shouldRefreshTotalAssetList){
		return;
      }
      // An asset with active cases gets the dialog instead of the new request page.
      if (viewModel.selectedAsset.HasActiveCases)
      {
        ShowDialog(Rendator.Resources.AppResources.TITLE_NEW_SERVICE_REQUEST);
      }
      else
      {
        await AwaitedPush(new ServiceRequestView(viewModel.selectedAsset), sender as Button);
        RemovePageAtOffset(1);

      }
    }

    public async void OnDiagnosticClicked(object sender, EventArgs e)
    {
      if (viewModel.selectedAsset.HasFaults)
      {
        await AwaitedPush(new DiagnosticView(viewModel.selectedAsset), sender as View);
        RemovePageAtOffset(1);
      }
      else
      {
        ShowDialog(Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
      }
    }

    public async void OnActiveCaseClicked(object sender, EventArgs e){
      if(viewModel.selectedAsset.HasActiveCases){
        await AwaitedPush(new ActiveCasesView(viewModel.selectedAsset), sender as Button);
        RemovePageAtOffset(1);
      } else {
        ShowDialog(Rendator.Resources.AppResources.TITLE_ACTIVE_CASES);
      }
    }

    public void OnWarrantyItemClick(object sender, EventArgs e)
    {
    }

    public void OnQRCodeItemClick(object sender, EventArgs e){
      Push(new QRCodeView(viewModel.selectedAsset));
      RemovePageAtOffset(1);
    }
  }
}
