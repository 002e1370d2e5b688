/*
 * Collects a service request for one asset: a complaint description, notes, a complaint chosen
 * from suggestions, a reason for repair and a service provider. The constructor builds the view
 * model, binds it, fills the repair reason picker and wires listeners. On submit, the input is
 * checked, the control values are copied into viewModel.Model and then sent through the view
 * model; on success a toast is shown and the page is popped. Back, cancel, in-app back and home
 * navigation all use ShouldShowCancelNote to ask before discarding entered data. Provider choices
 * arrive through callbacks from the filter and map views, which store the provider id and pop back
 * here.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace Rendator
{
	public partial class ServiceRequestView : BaseAssetView, IServiceProviderSelector, IServiceProviderSelectorMap, ICustomPicker, IAutoComplete, IAssetNavigationListener
	{
        /// <summary>
        /// Holds the Asset and the Model that setModel, the picker callback and provider selection
        /// fill before submission.
        /// </summary>
        ServiceRequestViewModel viewModel;

		public ServiceRequestView (Asset asset)
		{
			InitializeComponent ();
            viewModel = new ServiceRequestViewModel(new ServiceProvierService(), asset);
            // These are shared static filter settings, reset here so a new request starts without
            // a filter or range left over from an earlier page.
            ProviderSearchFilterViewModel.lastSelectedFilter = null;
            BindingContext = viewModel;
            InitalizeMainMenu(viewModel, this);
            updateUIForEllazoAndTorronix();
            populateReasonForRepairPicker();
            ServiceProviderListMapView.ListenerProviderMap = this;
            SubmitButton.Clicked += OnSubmitButtonClick;
            setInputFocusListeners();
            ProviderSearchFilterViewModel.isFilterApplied = false;
            ProviderSearchFilterCell.SelectedRange = "50";
            Complaint.Entry.Focused += onComplaintFocused;
            // The remove command only clears the provider picker's error message, marshalled to
            // the main thread.
            viewModel.OnRemoveTappedCommand = new Command(async () => {
                await RemoveServiceProviderValidation();
            });
			ShouldOverrideBackButton = true;
		}

    	/// <summary>
    	/// Only the Torronix and Ellazo themes change these labels; any other theme keeps the texts
    	/// from the XAML.
    	/// </summary>
    	void updateUIForEllazoAndTorronix() {

            if(App.Theme is TorronixTheme)
            {
                LabelUptime.Text = Rendator.Resources.AppResources.TORRONIX_ACTION_SERVICE;
                LabelProvider.Text = Rendator.Resources.AppResources.OTHER_PROVIDER;
            }
            else if(App.Theme is EllazoTheme)
            {
                LabelUptime.Text = Rendator.Resources.AppResources.ELLAZO_ONECALL;
                LabelProvider.Text = Rendator.Resources.AppResources.OTHER_PROVIDER;
            }
        }

        async Task RemoveServiceProviderValidation() {
            await Device.InvokeOnMainThreadAsync(()=> onRemoveValidation());
        }

        void onRemoveValidation() {
            serviceProviderPicker.HideErrorMessage();
        }

        /// <summary>
        /// The scroll is not awaited, so focus handling continues while the page moves the
        /// complaint field to the top.
        /// </summary>
        void onComplaintFocused(object sender, FocusEventArgs e){
            scrollView.ScrollToAsync(Complaint, ScrollToPosition.Start, true);       
        }

        void setInputFocusListeners() {
            // Finishing the Description entry moves the cursor on to Notes.
            Description.Entry.Completed += (sender, e) => {
                Notes.SetFocus();              
            };       
        }

        /// <summary>
        /// Items are added in RepairReasonList order, and OnCustomPickerItemChanged depends on that
        /// to map a selected index back to a code.
        /// </summary>
        void populateReasonForRepairPicker() {
            string[] reasonDescriptions = DataListService.RepairReasonList
                                                .Select(x => x.Description)
                                                    .ToArray();
            reasonForRepair.AddItems(reasonDescriptions);
            reasonForRepair.Listener = this;
        }

        void OnUnitHeaderClick(object sender, EventArgs e) {
            
          // It first tries to return to an AssetOverviewView already on the stack, and pushes a
          // new one only when that pop reports false.
          Device.BeginInvokeOnMainThread(async () =>
          {
			                       
				bool status = await AwaitedPopToPage(typeof(AssetOverviewView));

				if (!status)
					await AwaitedPush(new AssetOverviewView(viewModel.Asset), sender as View);
          });
  
        }

        /// <summary>
        /// Cancel runs the same check as the hardware back button. Device.OnPlatform's second slot
        /// is Android, so only there does this pop the page itself when nothing was entered; on iOS
        /// the else branch of OnBackButtonPressed pops instead.
        /// </summary>
        void OnCancelButtonClick(object sender, EventArgs e) {

            bool backPress = OnBackButtonPressed();

            Device.OnPlatform(null, () => {
                if (!backPress)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopCurrentView(sender);
                    });
            },null,null);    
        }

        /// <summary>
        /// setModel must run before SubmitServiceRequest because the model is only filled from the
        /// controls here. The loader is hidden whatever the result, and on failure the page stays
        /// open with its input.
        /// </summary>
        async void OnSubmitButtonClick(object sender, EventArgs e) {
            if (IsValid())
            {
                ShowLoader();
                setModel();
                bool isSubmitted = await viewModel.SubmitServiceRequest();
                HideLoader();
                if (isSubmitted)
                    onSuccess(sender);
            }
        }

         bool IsValid() {
            // The form is invalid when Description is in error, or when the provider picker is in
            // error unless the option is shown and the up unit is selected. For example, with
            // ShouldShowOption and IsUpUnitSelected both true, a picker error is ignored, because
            // setModel supplies the OEM call center.
            return (Description.IsError || (!(viewModel.ShouldShowOption && viewModel.IsUpUnitSelected) && serviceProviderPicker.IsError))? false : true;
        }

        void onSuccess(object sender){
            ShowToast(Rendator.Resources.AppResources.SUBMIT_REQUEST_FORM_MESSAGE);
            // Static flag that makes the total assets list reload after a new request exists.
            TotalAssetsView.shouldRefreshTotalAssetList = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                PopCurrentView(sender);
            });
        }

        void setModel() {
            viewModel.Model.ComplaintDescription = Description.Text;
            viewModel.Model.Notes = Notes.Text;
            viewModel.Model.AssetId = viewModel.Asset.Id.ToString();
            viewModel.Model.Complaint = getSelectedComplaintCode(Complaint.Entry.Text);
            // In the OEM case any provider picked earlier is overwritten by
            // DataListService.OEMCallCenter; otherwise the id stored by onServiceProviderSelected
            // is kept.
            viewModel.Model.ServiceProviderId = (viewModel.ShouldShowOption && viewModel.IsUpUnitSelected) ? DataListService.OEMCallCenter : viewModel.Model.ServiceProviderId;
        }

        /// <summary>
        /// Finds the suggestion whose Description equals the entry text exactly and returns its
        /// Code. It returns an empty string for empty text, null suggestions or no match. As a side
        /// effect it sets viewModel.SelectedComplaint to the match, or to null when none matches,
        /// but leaves it untouched in the first two cases.
        /// </summary>
        string getSelectedComplaintCode(string SelectedComplaintDesc) {
            string SelectedComplaintCode = string.Empty;
            if (!string.IsNullOrEmpty(SelectedComplaintDesc) && viewModel.ComplaintSuggestions != null)
            {
                var SC = viewModel.ComplaintSuggestions.FirstOrDefault(CD => CD.Description == SelectedComplaintDesc);
                viewModel.SelectedComplaint = SC;
                if (SC != null)
                {
                    SelectedComplaintCode = SC.Code;
                }
            }

            return SelectedComplaintCode;
        }

        async void PopCurrentView(object sender) {
            // The cast throws InvalidCastException if sender is not a View.
            await AwaitedPop((View)sender);
        }

        void OnServiceProviderClick(object sender, EventArgs e) {
           OpenServiceProviderFilterView(sender);
         }

        public void OnSuggestionSelected(string suggestion){
            Complaint.Entry.Text = suggestion;
        }

        void OnComplaintClicked(object sender, EventArgs e) {

          Device.BeginInvokeOnMainThread(async () =>
          {
              // Passing this as the listener lets the complaint view write its choice back through
              // OnSuggestionSelected.
              await AwaitedPush(new SelectComplaintView(viewModel.ComplaintSuggestions, this), sender as TPButton);    
          });

         }

        async void OpenServiceProviderFilterView(object sender) {
            // The first OnPlatform slot is iOS, so the loader is shown only there. The 100 ms
            // delay lets the queued ShowLoader call run before the filter view is built and
            // pushed.
            Device.OnPlatform(()=> {Device.BeginInvokeOnMainThread(() => App.CurrentApp.ShowLoader());},null,null);
            await Task.Delay(100);
            await AwaitedPush(new ProviderSearchFilterView(this, viewModel.Asset), sender as Button);
            Device.OnPlatform(()=> { Device.BeginInvokeOnMainThread(() => App.CurrentApp.HideLoader());},null,null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Resets the busy flag whenever the page leaves the screen.
            viewModel.IsBusy = false;
		}

        public void onServiceProviderSelectedFromMap (ServiceProvider provider, object sender)
        {
			onServiceProviderSelected(provider, sender);
		}

        bool ShouldShowCancelNote()
        {
            // True as soon as any one of the five inputs holds something; a picker SelectedIndex
            // above -1 means a reason was chosen.
            return !string.IsNullOrEmpty(Description.Text) || !string.IsNullOrEmpty(Notes.Text) || !string.IsNullOrEmpty(Complaint.Entry.Text) || reasonForRepair.Picker.SelectedIndex > -1 || !string.IsNullOrEmpty(serviceProviderPicker.Text);
        }

		protected override bool OnBackButtonPressed()
		{
            // With data entered, the confirmation dialog is queued and true is returned, so the
            // back press is consumed while the user decides. Otherwise the base handler runs and,
            // on iOS only, the page is also popped.
            if (ShouldShowCancelNote())
			{
                Device.BeginInvokeOnMainThread(() =>
                {
      	            ShowCancelNote();
                });

                return ShouldShowCancelNote();
			}
            else
            { 
                var result = base.OnBackButtonPressed();

                Xamarin.Forms.Device.OnPlatform(() => Pop(), () => { }, () => { });

                return result;
            }
           }

        async void ShowCancelNote()
        {
            // Yes leaves the page; No does nothing and keeps the entered data.
            var answer = await DisplayAlert(Rendator.Resources.AppResources.CANCEL_SERVICE_REQUEST, Rendator.Resources.AppResources.WARNING_CANCEL_SERVICE_REQUEST, Rendator.Resources.AppResources.YES, Rendator.Resources.AppResources.NO);

            if (answer)
            {
                base.OnBackButtonPressed();
                await AwaitedPop();
                viewModel.IsBusy = false;
            }

        }

        public async void onServiceProviderSelected (ServiceProvider provider, object sender)
        {
            serviceProviderPicker.HideErrorMessage();
            // The error is cleared and the provider's name is shown in upper case. The id is
            // stored for setModel, then the navigation pops back to this page before the cell
            // listener is cleared.
            viewModel.ClosedServiceProvidersInSearchFilter();
            serviceProviderPicker.Text = provider.Name.ToUpper();
            viewModel.Model.ServiceProviderId = provider.id;
		
            await AwaitedPopToPage(typeof(ServiceRequestView), sender as TPButton);
            ProviderCell.Listener = null;
        }

        public void OnCustomPickerItemChanged (Picker picker)
        {
            string SelectedReasonForRepair;
			// SelectedIndex -1 means no reason is chosen, so an empty code is stored instead of
			// indexing the list.
			if (picker.SelectedIndex == -1)
            {
				SelectedReasonForRepair = string.Empty;
			}
            else
            {
				// The picker items were added in RepairReasonList order, so the selected index
				// maps straight back to a code.
				SelectedReasonForRepair = DataListService.RepairReasonList [picker.SelectedIndex].Code;
			}
			viewModel.Model.ReasonForRepair = SelectedReasonForRepair;
		}

        public void onActiveCasesClicked (ServiceProvider provider, object sender)
        {
        }

        /// <summary>
        /// Returning false stops the navigation and shows the discard prompt; returning true lets
        /// it go ahead with nothing to lose.
        /// </summary>
        public override bool OnNavigateBack()
        {
            if(ShouldShowCancelNote())
            {
                OnBackButtonPressed();
                return false;
            }
            else
                return true;
		}

        public override bool ShouldShowHomeNavigationNote()
        {
            return ShouldShowCancelNote();
        }

        /// <summary>
        /// Home is reached only after the user confirms discarding the request.
        /// </summary>
        public async override void ShowHomeNavigationNote()
        {
            var answer = await DisplayAlert(Rendator.Resources.AppResources.CANCEL_SERVICE_REQUEST, Rendator.Resources.AppResources.WARNING_CANCEL_SERVICE_REQUEST, Rendator.Resources.AppResources.YES, Rendator.Resources.AppResources.NO);

            if (answer)
            {
                NavigateToHome();
            }
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void onPhoneNumberClicked (object sender)
        {
        }

        public void OnServiceHistoryItemClick(object sender, EventArgs e)
        {
            // History, diagnostics, active cases and warranty each open only when the asset has
            // such entries; otherwise ShowDialog is called with the section title.
            if (viewModel.Asset.ServiceHistoryCount > 0)
            {
                Push(new ServiceHistoryView(viewModel.Asset));
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(Rendator.Resources.AppResources.SERVICE_HISTORY);
        }

        public void OnNewServiceRequestClicked(object sender, EventArgs e)
        {
           // Do Nothing
        }

        public async void OnDiagnosticClicked(object sender, EventArgs e)
        {
            if (viewModel.Asset.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(viewModel.Asset), sender as View);
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
        }

        public async void OnActiveCaseClicked(object sender, EventArgs e)
        {
            if (viewModel.Asset.HasActiveCases)
            {
                await AwaitedPush(new ActiveCasesView(viewModel.Asset), sender as Button);
                RemovePageAtOffset(1);
            }
            else
                ShowDialog(Rendator.Resources.AppResources.TITLE_ACTIVE_CASES);
        }
        public void OnWarrantyItemClick(object sender, EventArgs e)
        {

            if (viewModel.Asset.WarrantyCount > 0)
            {
                Push(new WarrantyView(viewModel.Asset));
                RemovePageAtOffset(1);
            }

            else
                ShowDialog(Rendator.Resources.AppResources.TITLE_WARRANTY);
        }

		/// <summary>
		/// Unlike the other menu items, the QR code view opens without checking the asset for any
		/// data first.
		/// </summary>
		public void OnQRCodeItemClick (object sender, EventArgs e)
        {
            Push(new QRCodeView (viewModel.Asset));
            RemovePageAtOffset(1);
		}
	}
}
