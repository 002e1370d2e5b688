/*
 * Backs the screen for a new service request on one asset, using the shared ServiceProvierService
 * for provider search filters and for posting. The constructor resets those filters and, when the
 * location filter has no address yet, fills it with the asset's coordinates. It then chooses the
 * opening layout from whether an OEM call center is configured. Two radio choices, up unit and
 * provider, swap "checked" and "unchecked" image names and show or hide the provider section.
 * SubmitServiceRequest posts Model and turns the response into an error dialog or a dashboard
 * flag.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;

namespace Rendator
{
    public class ServiceRequestViewModel : BaseAssetViewModel , IServiceResponse
    {
        public Asset Asset;

		#region -- Constructor and Destructor --

        /// <summary>
        /// Filters are reset before they are read, so the location filter used below is the one
        /// left after the reset.
        /// </summary>
        public ServiceRequestViewModel(ServiceProvierService ServiceProviderService, Asset asset)
        {
            this.Asset = asset;
            Model = new ServiceRequestModel();
			serviceProviderService = ServiceProviderService;
            serviceProviderService.ResetSearchProviderFilters();
            ComplaintSuggestions = new ObservableCollection<ComplaintData>(DataListService.ComplaintSuggestionList);
            
            if (asset !=null){
                var filters =serviceProviderService.GetSearchProviderFilters();
				var locationFilter = filters.Where(X => X.IsLocationType).FirstOrDefault();
                if (string.IsNullOrEmpty(locationFilter.Address))
                {
                    // Coordinates are formatted with the invariant culture so the decimal point
                    // cannot clash with the separating comma; latitude 12.5 and longitude -3.25
                    // become "12.5,-3.25". An asset without coordinates gives an empty string.
                    locationFilter.Address = asset.HasLatLng() == false ? string.Empty : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", asset.Latitude, asset.Longitude);
                }
            }

            UpTimeRadioImage = "checked";
            ProviderImage = "unchecked";
           
            // With no OEM call center the provider section shows at once and the radios stay
            // hidden. Otherwise the radios show, starting on up unit, and the provider section
            // waits for the provider choice.
            if (string.IsNullOrEmpty(DataListService.OEMCallCenter))
            {
                ShouldShowServiceProvider = true;
                ShouldShowOption = false;
            }
            else
            {
                ShouldShowServiceProvider = false;
                ShouldShowOption = true;
            }
         }
		#endregion

        #region - properties
		/// <summary>
		/// A private property that still raises change notification under its own lowercase name.
		/// </summary>
		ServiceProvierService serviceProviderService
		{
			get { return _serviceProviderService; }
			set
			{
				if (object.Equals(_serviceProviderService, value))
					return;
				_serviceProviderService = value;
				OnPropertyChanged("serviceProviderService");
			}
		}

        public ServiceRequestModel Model
        {
            get { return _model; }
            set 
			{
				if (Equals(_model, value))
					return;
				_model = value;
				OnPropertyChanged("Model");
            }
        }

        public ObservableCollection<ComplaintData> ComplaintSuggestions
        {
            get { return _complaintSuggestions; }
            set {
                if (object.Equals(_complaintSuggestions, value))
					return;
                _complaintSuggestions = value;
				OnPropertyChanged("ComplaintSuggestions");
            }
        }

		public ComplaintData SelectedComplaint {
			get {
				return _selectedComplaint;
			}
			set {
				if (object.Equals (_selectedComplaint, value))
					return;
				_selectedComplaint = value;
				OnPropertyChanged ("SelectedComplaint");
			}
		}

		public string Description {
			get { return _description; }
			set {
				if (string.Equals (_description, value, StringComparison.CurrentCulture))
					return;
				_description = value;
				OnPropertyChanged ("Description");
			}
		}

		public string Notes {
			get { return _notes; }
			set {
				if (string.Equals (_notes, value, StringComparison.CurrentCulture))
					return;
				_notes = value;
				OnPropertyChanged ("Notes");
			}
		}
		public string UpTimeRadioImage {
			get { return _upTimeRadioImage; }
			set {
				if (string.Equals (_upTimeRadioImage, value, StringComparison.CurrentCulture))
					return;
				_upTimeRadioImage = value;
				OnPropertyChanged ("UpTimeRadioImage");
			}
		}

        public string ProviderImage
        {
			get { return _providerImage;}
			set {
				if (string.Equals (_providerImage, value, StringComparison.CurrentCulture))
					return;
				_providerImage = value;
				OnPropertyChanged ("ProviderImage");
			}
        }

		public bool ShouldShowServiceProvider {
			get { return _shouldShowServiceProvider; }
			set {
				if (_shouldShowServiceProvider == value)
					return;
				_shouldShowServiceProvider = value;
				OnPropertyChanged ("ShouldShowServiceProvider");
			}
		}
		public bool ShouldShowOption {
			get { return _shouldShowOption; }
			set {
				if (_shouldShowOption == value)
					return;
				_shouldShowOption = value;
				OnPropertyChanged ("ShouldShowOption");
			}
		}

		#endregion

		#region -- Public Properties -- 
		/// <summary>
		/// The title is a fixed resource string, not stored state.
		/// </summary>
		public override string Title
        {
        get { return AppResources.TITLE_NEW_SERVICE_REQUEST; }
        }

		/// <summary>
		/// Converts the asset's UnitId to text on every read.
		/// </summary>
		public string UnitId
		{
			get { return Asset.UnitId.ToString();}
		}
        #endregion

        #region -- Service Methods --

        /// <summary>
        /// Passes straight through to the shared service, so the filters it closes are the same
        /// ones the constructor reset.
        /// </summary>
        public void ClosedServiceProvidersInSearchFilter ()
		{
			serviceProviderService.CloseSearchProviderFilters ();
		}

        #endregion
      
        #region -- Public methods --
		
		//Command
		public ICommand OnUpUnitTappedCommand
		{
			// Each read builds a new Command, so a binding keeps whichever instance it read first.
			// The protected setter stores nothing and only raises notification.
			get
			{
				return new Command(() =>
				{
					OnUpUnitTapped();
				});
			}

			protected set
			{
				if (object.Equals(OnUpUnitTappedCommand, value))
					return;
				OnPropertyChanged("OnUpUnitTappedCommand");
			}
		}

		public ICommand OnProviderTappedCommand
		{

			get
			{
				return new Command(() =>
				{
					OnProviderTapped();
				});
			}

			protected set
			{
				if (object.Equals(OnProviderTappedCommand, value))
					return;
				OnPropertyChanged("OnProviderTappedCommand");
			}
		}


		//actions

        public bool IsUpUnitSelected = true;
        /// <summary>
        /// Does nothing when up unit is already chosen, so repeated taps raise no notifications.
        /// Choosing it hides the provider section.
        /// </summary>
        void OnUpUnitTapped()
		{
			if (IsUpUnitSelected)
				return;

			UpTimeRadioImage = "checked";
			ProviderImage = "unchecked";
			IsUpUnitSelected = true;
			ShouldShowServiceProvider = false;
		}
		/// <summary>
		/// Runs whatever command was assigned to OnRemoveTappedCommand, with a null parameter,
		/// before the radio images and flag switch to provider.
		/// </summary>
		void OnProviderTapped()
		{
			if (!IsUpUnitSelected)
				return;

            OnRemoveTappedCommand.Execute(null);
			UpTimeRadioImage = "unchecked";
			ProviderImage = "checked";
			IsUpUnitSelected = false;
			ShouldShowServiceProvider = true;
		}

        /// <summary>
        /// A public field assigned from outside, with no change notification. OnProviderTapped
        /// executes it directly.
        /// </summary>
        public ICommand OnRemoveTappedCommand;

		/// <summary>
		/// The view model passes itself as the IServiceResponse callback, but the outcome is read
		/// from the awaited response. A failure shows its error message in a modal. The returned
		/// flag tells the caller whether the post succeeded.
		/// </summary>
		public async Task<bool> SubmitServiceRequest()
		{
			var response = await serviceProviderService.PostNewServiceRequest(Model, this);

			if (!response.IsSuccess)
			{
				DialogUtils.instance().show(AppResources.MODAL_TITLE_ERROR, response.Error.Message);
			}
			else
			{
				// A static flag on the dashboard view, shared by every instance, set only when the
				// post succeeds.
				DashboardView.isDirty = true;
			}
			return response.IsSuccess;
        }

#endregion

		#region -- Private Helpers --

        private ServiceProvierService _serviceProviderService;
        private ServiceRequestModel _model;
        private ObservableCollection<ComplaintData> _complaintSuggestions;
        private ComplaintData _selectedComplaint;
        private string _description;
        private string _notes;
        private string _upTimeRadioImage;
        private string _providerImage;
        private bool _shouldShowServiceProvider;
        private bool _shouldShowOption;

        /// <summary>
        /// Both callbacks are empty, so the awaited result in SubmitServiceRequest is the only
        /// place a response is handled.
        /// </summary>
        public void Success(BaseEntity entity)
        {

        }
        public void Failure(Error error)
        {

        }
#endregion
    }
}
