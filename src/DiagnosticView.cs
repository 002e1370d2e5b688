/*
 * Shows the diagnostics for one asset or case and sends the user on to related pages. Either
 * constructor builds a DiagnosticViewModel around a new DiagnosticService, and initialize then
 * binds it and wires the header controls, the page header tap and the detail command.
 * InitializeComponent must run before initialize because the handlers attach to headerCell,
 * listView and PageHeader, which it creates. Several handlers check an asset count or flag and
 * show a dialog instead of navigating. The static TotalAssetsView.shouldRefreshTotalAssetList
 * flag, read in OnAppearing and OnNewServiceRequestClicked, blocks new service requests while it
 * is set.
 */
using Rendator.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class DiagnosticView : BaseAssetView, IAssetNavigationListener
    {
        //The view model and observable Asset event are intialized via constructor
        private DiagnosticViewModel viewModel;

        //For events to be attached, the intialization order is important
        //The ordering sets resposibility structure. First level of execution happens in this Class.
        public DiagnosticView(Asset selectedAsset)
        {
            // The asset's UnitIdColor is set before anything else, and the Case constructor never
            // sets it.
            selectedAsset.UnitIdColor = Color.FromHex("#0375a8");
            InitializeComponent();
            viewModel = new DiagnosticViewModel(new DiagnosticService(), selectedAsset);
            this.initialize();
        }

        //For case details
        public DiagnosticView(Case selectedCase)
        {
            InitializeComponent();
            viewModel = new DiagnosticViewModel(new DiagnosticService(), selectedCase);
            this.initialize();
        }

        //Sets the content and events for the entire view
        protected void initialize()
        {
            // The binding context is set before the handlers are wired, so bindings see this view
            // model from the start.
            this.BindingContext = viewModel;
            InitalizeMainMenu(viewModel, this);
            AddClickEventToServiceRequestButton();
            AddTapGestureToSeverityIcon();
            AddClickEventToActiveCasesButton();
            // The header tap wiring receives the list and the view model's Diagnostics collection
            // together.
            AddTapGestureToPageHeader(this.PageHeader, listView, viewModel.Diagnostics);
            AddDiagnosticOverViewCommand();
        }

        private void AddDiagnosticOverViewCommand()
        {
            // The command parameter is cast with "as", so a parameter that is not a Diagnostic
            // reaches switchToDiagnosticOverview as null.
            viewModel.SwitchToDignosticDetail = new Command(async (obj) => await this.switchToDiagnosticOverview(obj as Diagnostic));
        }

        private async Task switchToDiagnosticOverview(Diagnostic diagnosticObject)
        {
            // Unlike OpenDiagnosticOverviewScreenAsync, this path clears IsBusy instead of setting
            // it before the push.
            IsBusy = false;
            await AwaitedPush(new DiagnosticOverviewView(diagnosticObject, this.viewModel.Asset), false);
            RemovePageAtOffset(1);
        }

        //New service request button click
        private void AddClickEventToServiceRequestButton()
        {
            headerCell.ServiceRequestButton.Clicked += (sender, e) =>
            {
                // The click handler may run off the main thread, so the service request logic is
                // marshalled onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnNewServiceRequestClicked(null, e);
                });
            };
        }

        //Add tap guesture for the severity icons
        private void AddTapGestureToSeverityIcon()
        {
            TapGestureRecognizer caseSeverityIconTapGesture = new TapGestureRecognizer();
            caseSeverityIconTapGesture.Tapped += (s, e) =>
            {

            };
            headerCell.DignosticButton.GestureRecognizers.Add(caseSeverityIconTapGesture);
        }

        private void AddClickEventToActiveCasesButton()
        {
            headerCell.ActiveCasesButton.Clicked += async (sender, e) =>
            {
                await AwaitedPush(new ActiveCasesView(viewModel.Asset), sender as Button);
            };
        }


        async void OnHeaderTapped(object sender, EventArgs e)
        {
            // A new AssetOverviewView is pushed for the same asset only when AwaitedPopToPage
            // returns false.
            if (!await this.AwaitedPopToPage(typeof(AssetOverviewView)))
                await AwaitedPush(new AssetOverviewView(viewModel.Asset), sender as View);
        }

        async void OpenServiceRequestView(object sender)
        {
            // Sets IsBusy and waits 100 ms before pushing. OnDisappearing resets IsBusy to false
            // once this page is left.
            viewModel.IsBusy = true;
            await Task.Delay(100);
            await AwaitedPush(new ServiceRequestView(viewModel.Asset), sender as Button);
        }

        //Hanlde event for tap on diagnostic list item in IOS and Android
        public void OnListItemSelection(object sender, ItemTappedEventArgs args)
        {
            // Taps with no item are ignored. A non-Diagnostic item would make the direct cast
            // below throw InvalidCastException.
            if (args.Item == null)
                return;
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenDiagnosticOverviewScreenAsync((Diagnostic)args.Item);
            });
        }

        async void OpenDiagnosticOverviewScreenAsync(Diagnostic selectedItem)
        {
            viewModel.IsBusy = true;
            await Task.Delay(100);
            await AwaitedPush(new DiagnosticOverviewView(selectedItem, viewModel.Asset), false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When the page reappears with a list item still selected, that Diagnostic gets
            // HasLogo set to true.
            if (listView.SelectedItem != null)
            {
                Diagnostic selectedItem = listView.SelectedItem as Diagnostic;
                selectedItem.HasLogo = true;
            }
            // While the static refresh flag is set, the asset is marked as having active cases and
            // the service request button is disabled. A later click then ends in the early return
            // or the dialog of OnNewServiceRequestClicked.
            if (TotalAssetsView.shouldRefreshTotalAssetList && viewModel.Asset != null)
            {
                viewModel.Asset.HasActiveCases = true;
                headerCell.ServiceRequestButton.IsEnabled = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
        }

        public void OnServiceHistoryItemClick(object sender, EventArgs e)
        {
            // A ServiceHistoryCount of zero or less shows the dialog instead of navigating.
            if (viewModel.Asset.ServiceHistoryCount > 0)
            {
                Push(new ServiceHistoryView(viewModel.Asset));
                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.SERVICE_HISTORY);
            }
        }

        //On Service request click
        public async void OnNewServiceRequestClicked(object sender, EventArgs e)
        {
            // Returns silently while the refresh flag is set, so neither the dialog nor the push
            // happens.
            if (TotalAssetsView.shouldRefreshTotalAssetList)
            {
                return;
            }
            // An asset with active cases gets a dialog instead of a new request page.
            if (viewModel.Asset.HasActiveCases)
            {
                ShowDialog(AppResources.TITLE_NEW_SERVICE_REQUEST);
            }
            else
            {
                await AwaitedPush(new ServiceRequestView(viewModel.Asset), sender as Button);
                RemovePageAtOffset(1);
            }
        }

        public void OnDiagnosticClicked(object sender, EventArgs e)
        {
        }

        //On active cases click
        public async void OnActiveCaseClicked(object sender, EventArgs e)
        {
            // This is the reverse of the service request check: navigation happens only when
            // active cases exist.
            if (viewModel.Asset.HasActiveCases)
            {
                await AwaitedPush(new ActiveCasesView(viewModel.Asset), sender as Button);
                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.TITLE_ACTIVE_CASES);
            }
        }

        public void OnWarrantyItemClick(object sender, EventArgs e)
        {
            // A WarrantyCount of zero or less shows the warranty dialog.
            if (viewModel.Asset.WarrantyCount > 0)
            {
                Push(new WarrantyView(viewModel.Asset));
                RemovePageAtOffset(1);
            }
            else
            {
                ShowDialog(AppResources.TITLE_WARRANTY);
            }
        }

        public void OnQRCodeItemClick(object sender, EventArgs e)
        {
            // The QR code page is pushed with no precondition.
            Push(new QRCodeView(viewModel.Asset));
            RemovePageAtOffset(1);
        }
    }
}
