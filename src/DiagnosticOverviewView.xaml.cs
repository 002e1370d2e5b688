/*
 * Code-behind for a page that shows one diagnostic of an asset and routes the user to related
 * pages. The constructor marks the asset and diagnostic for display, builds the view model and
 * binds it, then wires the header buttons and gives the view model four commands that call this
 * page's navigation and link handlers. Header actions push the active cases or service request
 * pages, or go back to the asset overview. OnDisappearing undoes the constructor's count flag and
 * clears the busy state, while OnAppearing may lock the service request button.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rendator
{
    public partial class DiagnosticOverviewView : BaseView
    {
        DiagnosticOverviewViewModel viewModel;
        Asset asset;

        public DiagnosticOverviewView(Diagnostic selectedDiagnostic, Asset asset)
        {
            asset.UnitIdColor = Color.FromHex("#0375a8");
            selectedDiagnostic.IsCountVisible = true;
            viewModel = new DiagnosticOverviewViewModel(new DiagnosticService(), selectedDiagnostic, asset);
            this.asset = asset;
            // The binding context is set before InitializeComponent, so the XAML bindings find the
            // view model as soon as they are created.
            BindingContext = viewModel;
            InitializeComponent();

            // Both helpers use headerCell, which InitializeComponent creates, so they must run
            // after it.
            AddClickEventToServiceRequestButton();
            AddClickEventToActiveCasesButton();

            // Each command passes null for sender and args, which the item handlers never read.
            viewModel.SnapshotItemCommand = new Command(() => OnSnapshotItemClick(null, null));
            viewModel.FaultItemCommand = new Command(() => OnFaultItemClick(null, null));
            viewModel.RepairItemCommand = new Command(() => OnRepairItemClick(null, null));
            viewModel.InfoItemCommand = new Command(() => OnInfoItemClick(null, null));
        }

        private void AddClickEventToServiceRequestButton()
        {
            headerCell.ServiceRequestButton.Clicked += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The sender must be the service request button, because
                    // OpenServiceRequestView casts it to Button.
                    OpenServiceRequestView(sender);
                });
            };
        }

        private void AddTapGestureToSeverityIcon()
        {
            var tapGestureSeverityIconRecognizer = new TapGestureRecognizer();
            tapGestureSeverityIconRecognizer.Tapped += async (sender, e) => {
                await AwaitedPop(sender as View);
            };
            headerCell.DignosticButton.GestureRecognizers.Add(tapGestureSeverityIconRecognizer);
        }

        private void AddClickEventToActiveCasesButton()
        {
            headerCell.ActiveCasesButton.Clicked += async (sender, e) => {
                await AwaitedPush(new ActiveCasesView(viewModel.Asset), sender as Button);
            };
        }

        async void OnHeaderTapped(object sender, EventArgs e)
        {
            // An existing AssetOverviewView in the stack is reused by popping back to it, and a
            // new one is pushed only when that pop returns false.
            if (!await AwaitedPopToPage(typeof(AssetOverviewView)))
                await AwaitedPush(new AssetOverviewView(viewModel.Asset), sender as View);
        }

        async void OpenServiceRequestView(object sender)
        {
            // IsBusy stays true after the push until OnDisappearing sets it back to false.
            viewModel.IsBusy = true;
            await Task.Delay(100);
            await AwaitedPush(new ServiceRequestView(asset), (Button)sender);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This undoes the IsCountVisible flag that the constructor set on the same diagnostic.
            viewModel.Item.IsCountVisible = false;
            viewModel.IsBusy = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When TotalAssetsView's static refresh flag is set and an asset exists, the asset is
            // marked as having active cases and the service request button is disabled.
            if (TotalAssetsView.shouldRefreshTotalAssetList
                && viewModel.Asset!=null)
            {
                viewModel.Asset.HasActiveCases = true;
                headerCell.ServiceRequestButton.IsEnabled = false;
            }
        }

        private void OnSnapshotItemClick(object sender, EventArgs e)
        {
            Push(new SnapshotsView(viewModel.Asset, viewModel.Item));
        }

        private void OnFaultItemClick(object sender, EventArgs e)
        {
            Push(new RelatedFaultCodeView(viewModel.Asset, viewModel.Item));
        }

        private async void OnRepairItemClick(object sender, EventArgs e)
        {
            // A null or empty link shows an alert and stops, so only a non-empty string reaches
            // OpenUrl.
            if (string.IsNullOrEmpty(viewModel.Item.RepairInstructionsUrl))
            {
                await DisplayAlert(Rendator.Resources.AppResources.REPAIR_INSTRUCTION, Rendator.Resources.AppResources.NO_REPAIR_INSTRUCTIONS_FOUND, Rendator.Resources.AppResources.CLOSE);
                return;
            }
            OpenUrl(viewModel.Item.RepairInstructionsUrl);
        }

        private void OpenUrl(string url)
        {
            // new Uri throws UriFormatException when the string is not a valid absolute URI.
            Device.OpenUri(new Uri(url));
        }

        private async void OnInfoItemClick(object sender, EventArgs e)
        {
            // This follows the same rule as the repair link: it alerts when the link is empty and
            // opens it otherwise.
            if (string.IsNullOrEmpty(viewModel.Item.AdditionalInfoUrl))
            {
                await DisplayAlert(Rendator.Resources.AppResources.ADDITIONAL_INFORMATION, Rendator.Resources.AppResources.NO_ADDITIONAL_INFO_FOUND, Rendator.Resources.AppResources.CLOSE);
                return;
            }
            OpenUrl(viewModel.Item.AdditionalInfoUrl);
        }
    }
}
