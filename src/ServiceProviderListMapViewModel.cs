/*
 * Loads service providers for one asset and one search filter, and exposes them to a map view as
 * pins. The constructor stores the asset and filter, creates the service and starts a single
 * asynchronous load of page 1 with 50 items, which it does not wait for. When the load returns,
 * providers with valid coordinates are appended to ListItems. Then whatever command was assigned
 * to AddMorePinsCommand is executed, and Count is set to the list size. A failed load shows a
 * location-specific dialog for error code 500 and the general error display otherwise.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Description : Response model For ServiceProviderList
    /// Date        : 09-Jun 2016
    /// </summary>
    public class ServiceProviderListMapViewModel : BaseViewModel, IServiceResponse
    {
        #region Fields

        private ServiceProvierService serviceProviderService;
        private ICommand _addMorePinsCommand;
        /// <summary>
        /// Search text sent to the service; null or empty selects the request overload without a
        /// filter.
        /// </summary>
        public string QueryString;
        private int count;
        private List<ServiceProvider> listItems;
        private Asset assetModel;
        private ServiceProvider selectedServiceProvider;
        #endregion

        #region Constructor

        /// <summary>
        /// Description : Constructore to invoke necesarry filed and set initial data
        /// Date        : 09-Jun 2016
        /// </summary>
        public ServiceProviderListMapViewModel(Asset asset, string searchFilter)
        {
            // The list is created before the load starts because the load appends to this instance
            // rather than replacing it.
            ListItems = new List<ServiceProvider>();

            this.selectedAsset = asset;
            this.QueryString = searchFilter;

            this.serviceProviderService = new ServiceProvierService();
            // The method is async void, so the constructor returns before any providers arrive;
            // the page size here is 50, not the method's default of 100.
            getAllServiceProvider(searchFilter: QueryString,page: 1, itemPerPage: 50);
        }

        #endregion

        /// <summary>
        /// Description : AddMorePinsCommand 
        /// Date        : 13-Jun 2016
        /// </summary>
        public ICommand AddMorePinsCommand
        {
            get { return this._addMorePinsCommand; }
            set
            {
                if (object.Equals(this._addMorePinsCommand, value))
                    return;

                this._addMorePinsCommand = value;
                OnPropertyChanged("AddMorePinsCommand");
            }
        }

        #region Public Properties
        public override string Title
        {
            get { return AppResources.TITLE_PROVIDER_SEARCH; }
        }

        public override int Count
        {
            get { return this.count; }
            set
            {
                if (this.count == value)
                    return;
                this.count = value;
                OnPropertyChanged("Count");
            }
        }

        public Asset selectedAsset
        {
            get { return this.assetModel; }
            set
            {
                if (object.Equals(this.assetModel, value))
                    return;
                this.assetModel = value;
                OnPropertyChanged("selectedAsset");
            }
        }

        public ServiceProvider SelectedServiceProvider
        {
            get { return this.selectedServiceProvider; }
            set
            {
                if (object.Equals(this.selectedServiceProvider, value))
                    return;
                this.selectedServiceProvider = value;
                OnPropertyChanged("SelectedServiceProvider");
            }
        }

        /// <summary>
        /// The instance stays the same for the life of the model and items are added in place,
        /// which raises no PropertyChanged for ListItems; the view learns of new pins through
        /// AddMorePinsCommand and the Count change.
        /// </summary>
        public List<ServiceProvider> ListItems
        {
            get { return this.listItems; }
            private set
            {
                if (object.Equals(this.listItems, value))
                    return;
                this.listItems = value;
                OnPropertyChanged(nameof(ListItems));
            }
        }
        #endregion

        #region Webservice call
        /// <summary>
        /// Description : Call get all service provider 
        /// Date        : 09-Jun 2016
        /// </summary>
        /// <returns></returns>
        private async void getAllServiceProvider(string searchFilter = "", int page = 1, int itemPerPage = 100)
        {
            DataTransferObject <ServiceProviderModel> OTransferObject = null;
            // Both branches pass the same page and count; only the presence of the filter argument
            // differs.
            if (string.IsNullOrEmpty(searchFilter))
                OTransferObject = await this.serviceProviderService.GetAllServiceProvider(listener: this, page: page, count: itemPerPage);
            else
                OTransferObject = await this.serviceProviderService.GetAllServiceProvider(listener: this, searchFilter: searchFilter, page: page, count: itemPerPage);
            
            //IsBusy
            IsBusy = false;
            // IsBusy was cleared just above, before the result is checked, so it ends false on
            // success and on failure alike.
            if (OTransferObject.IsSuccess)
            {

                //List
                if (OTransferObject.Data.ServiceProviderList.Count > 0)
                {
                    //Adding all service provider to the pin list where pin coordinates holding both latitude and longitude
                    foreach (ServiceProvider oServiceProvider in OTransferObject.Data.ServiceProviderList)
                    {
                        // Providers failing the coordinate check are skipped, so ListItems and
                        // Count hold only mappable entries; 50 returned with 3 invalid gives Count
                        // 47 after the first load.
                        if(UtilityHelper.IsLatLngValid(lat: oServiceProvider.Latitude,lon: oServiceProvider.Longitude))
                            this.ListItems.Add(oServiceProvider);
                    }
                    // Runs only after all valid providers are in ListItems, so its handler sees
                    // the complete list; it still runs when every provider was filtered out. An
                    // empty server list skips this and leaves Count at 0.
                    AddMorePinsCommand.Execute(null);
                    //Count
                    this.Count = this.ListItems.Count;
                }
            }
            else
            {
                // Code 500 gets a fixed provider-search message; any other error object goes to
                // ShowError.
                if (OTransferObject.Error.Code == 500)
                    DialogUtils.instance().show(strTitle: AppResources.PROVIDER_SEARCH, strMessage: AppResources.ERROR_LOCATION_SERVICE_PROVIDER);
                else
                    ShowError(OTransferObject.Error);
            }
        }
        #endregion

        #region API Methods
        /**
     * fetch success response model
     * Date        : 09-Jun 2016
     * <param name = "entity"> Entity object</param>     
     * <returns></returns>
     **/
        public void Success(BaseEntity entity)
        {
        }

        /// <summary>
        /// fetch error response from api,
        /// if Backend error send custom message
        /// Date        : 09-Jun 2016
        /// <param name = "error"> Error object</param>
        /// </summary>
        /// <returns></returns>
        public void Failure(Error error)
        {

        }
        #endregion
    }
}
