/*
 * Loads pages of service providers for a search criteria string into an observable list and tracks
 * paging and loading state. Both constructors create the list and then start a load without
 * awaiting it. The loader skips any filter that is empty or lacks the text "location", so the
 * one-argument constructor loads nothing. Each successful page is appended to ListItems and
 * updates Count and CurrentPage. Page changes fetch the requested page with the stored criteria,
 * while pull-to-refresh clears the list and reloads page one.
 */
using System;
using System.Linq;
using Rendator.Resources;

namespace Rendator
{
    public class ServiceProviderListViewModel : BaseViewModel, IServiceResponse
    {
        #region Variables
        private ServiceProvierService serviceProviderService;

        /// <summary>
        /// Kept so that paging and refresh reuse the criteria given at construction; it stays empty
        /// with the one-argument constructor.
        /// </summary>
        private string selectedSearchCriteria = string.Empty;
        #endregion

        #region Properties
        public ServiceProviderListViewModel(ServiceProvierService serviceProviderService)
        {
            // ListItems must exist before getData runs, since getData appends to it and showLoader
            // reads its Count.
            ListItems = new ExtendedObservableCollection<ServiceProvider>();
            this.serviceProviderService = serviceProviderService;
            getData();

        }

        public ServiceProviderListViewModel(ServiceProvierService serviceProviderService,string selectedSearchCriteria)
        {
            ListItems = new ExtendedObservableCollection<ServiceProvider>();
            this.serviceProviderService = serviceProviderService;
            this.selectedSearchCriteria = selectedSearchCriteria;
            getData(selectedSearchCriteria);

        }
        bool listViewLoading;
        public bool ListViewLoading
        {
            get
            {
                return listViewLoading;
            }
            set
            {
                if (listViewLoading == value)
                    return;

                listViewLoading = value;
                OnPropertyChanged(nameof(ListViewLoading));

            }
        }
        public override string Title
        {
            get
            {
                return AppResources.TITLE_PROVIDER_SEARCH;
            }
        }
        /// <summary>
        /// Set from the response's Count rather than from ListItems.Count.
        /// </summary>
        int count;
        public override int Count
        {
            get
            {
                return count;
            }
            set
            {
                if (count == value)
                    return;

                count = value;
                OnPropertyChanged(nameof(Count));

            }
        }
        int currentPage;
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (currentPage == value)
                    return;

                currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));

            }
        }
        Asset currentAsset;
        public Asset selectedAsset
        {
            get
            {
                return currentAsset;
            }
            set
            {
                if (object.Equals(currentAsset, value))
                    return;

                currentAsset = value;
                OnPropertyChanged(nameof(selectedAsset));

            }
        }

        ServiceProvider selectedServiceProvider;
        public ServiceProvider SelectedServiceProvider
        {
            get
            {
                return selectedServiceProvider;
            }
            set
            {
                if (object.Equals(selectedServiceProvider, value))
                    return;

                selectedServiceProvider = value;
                OnPropertyChanged(nameof(SelectedServiceProvider));

            }
        }

        ExtendedObservableCollection<ServiceProvider> listItem;
        public ExtendedObservableCollection<ServiceProvider> ListItems
        {
            get
            {
                return listItem;
            }
            set
            {
                if (object.Equals(listItem, value))
                    return;

                listItem = value;
                OnPropertyChanged(nameof(ListItems));

            }
        }


        #endregion


        #region Service Implementation

        public void Success(BaseEntity entity)
        {

        }

        public void Failure(Error error)
        {

        }


        #endregion


        /// <summary>
        /// Returns true for null, empty or any string without the case-sensitive substring
        /// "location"; "name=abc" is rejected, while "location=x" passes.
        /// </summary>
        public bool isSearchFilterEmptyOrNotValid(string searchFilter)
        {
            if (string.IsNullOrEmpty(searchFilter) || !searchFilter.Contains("location"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requests the given page with a page size of 20. Being async void, it lets the
        /// constructor return before data arrives, and overlapping calls each append their own
        /// results to ListItems.
        /// </summary>
        async void getData(string searchFilter =  "" , int page = 1)
        {
            if (isSearchFilterEmptyOrNotValid(searchFilter))
            {
                return;
            }
            // Comes after the filter check, so a skipped load never shows a loader.
            showLoader();
            DataTransferObject<ServiceProviderModel> response
                    = await serviceProviderService.GetAllServiceProvider(this,searchFilter, page, 20);
           
            if (response.IsSuccess)
            {
                foreach (var item in response.Data.ServiceProviderList)
                {
                    // Items are appended rather than replaced, so pages accumulate; only a refresh
                    // clears the list.
                    ListItems.Add(item);
                }
                Count = response.Data.Count;
                CurrentPage = response.Data.CurrentPage;
            }
            else
            {
                // A 500 code gets the location-specific provider message; every other error goes
                // to the base error display.
                if (response.Error.Code == 500)
                {
                    DialogUtils.instance().show(AppResources.PROVIDER_SEARCH, AppResources.ERROR_LOCATION_SERVICE_PROVIDER);
                }
                else
                {
                    ShowError(response.Error);
                }

            }

            // Runs on both the success and the failure path, resetting both loading flags.
            hideLoader();
        }
        protected override void OnPageChange(int nextPage)
        {
            base.OnPageChange(nextPage);
            // nextPage is passed on as the page number, together with the stored criteria.
            getData(selectedSearchCriteria,nextPage);
        }

        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            // Cleared before reloading, because getData only appends.
            ListItems.Clear();
            getData(selectedSearchCriteria);
        }

        /// <summary>
        /// When rows are already listed, only the list's own indicator is shown, so existing rows
        /// stay visible; an empty list marks the whole view busy instead.
        /// </summary>
        void showLoader()
        {
            if (ListItems.Count > 0)
            {
                ListViewLoading = true;
            }
            else
            {
                IsBusy = true;
            }
        }

        void  hideLoader()
        {
            // Clears both flags, since showLoader may have set either one.
            IsBusy = false;
            ListViewLoading = false;
        }
    }
}
