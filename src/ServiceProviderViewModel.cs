/*
 * Shows one service provider, reached either from a case or from an already loaded provider. The
 * case constructor puts the case's provider id into kvpForApiUrl, fetches the provider
 * asynchronously and shows a "#id" case sub-header; the provider constructor uses the given object
 * directly, hides the sub-header and fetches nothing. IsProviderDataAvailable is derived from
 * ServiceProvider, so the page can tell when data has arrived, and a returning network connection
 * triggers a new fetch only when a case is present.
 */
using System;
using Rendator.Resources;

namespace Rendator
{
    public class ServiceProviderViewModel : BaseCaseViewModel, IServiceResponse
    {
        private Case _selectedCase;

        private ServiceProvierService serviceProviderService;

        private ServiceProvider _serviceProvider;

        private string subHeaderTitle;

        private string subHeaderId;

        private bool _isSubHeaderVisible;

        public ServiceProviderViewModel(Case selectedCase, ServiceProvierService serviceProviderService)
        {
            this.serviceProviderService = serviceProviderService;
            SelectedCase = selectedCase;
            kvpForApiUrl["{serviceProviderId}"] = selectedCase.ServiceProviderId;
            // GetServiceProvider is async void, so setPageHeaderTitle runs before the provider
            // arrives; the header needs only the case id.
            GetServiceProvider();
            setPageHeaderTitle();
        }

        public ServiceProviderViewModel(ServiceProvider serviceProvider, ServiceProvierService serviceProviderService)
        {
            this.serviceProviderService = serviceProviderService;
            // Sets the flag on the caller's own object before storing it, so the change is visible
            // to whoever holds that provider.
            serviceProvider.HasActiveCases = false;
            ServiceProvider = serviceProvider;
            IsSubHeaderVisible = false;
        }

        public Case SelectedCase
        {
            get { return _selectedCase; }
            set
            {
                if (Equals(_selectedCase, value))
                {
                    return;
                }
                _selectedCase = value;
                OnPropertyChanged("SelectedCase");
            }
        }

        private void setPageHeaderTitle()
        {
            IsSubHeaderVisible = true;
            SubHeaderTitle = AppResources.CASE;
            // A case id of "1042" becomes "#1042".
            SubHeaderId = String.Format("#{0}", SelectedCase.Id);
        }

        public ServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            set
            {
                if (Equals(_serviceProvider, value))
                {
                    return;
                }
                _serviceProvider = value;
                // IsProviderDataAvailable has no setter and reads ServiceProvider, so it is
                // announced here to flip the page from empty to loaded.
                OnPropertyChanged("IsProviderDataAvailable");
                OnPropertyChanged("ServiceProvider");
            }
        }

        public override String Title
        {
            // Upper-cased at each read, so the resource text can be stored in any letter case.
            get { return AppResources.TITLE_SERVICE_PROVIDER.ToUpper(); }
        }

        public Boolean IsProviderDataAvailable
        {
            get { return !(ServiceProvider == null); } 
        }

        private async void GetServiceProvider()
        {
            IsBusy = true;
            var result = await serviceProviderService.GetServiceProvider(this, kvpForApiUrl);
            // On failure ServiceProvider keeps its previous value, null on a first load from a
            // case, so IsProviderDataAvailable stays false.
            if (result.IsSuccess)
            {
                ServiceProvider = result.Data;
            }
            // Reached whether or not the call succeeded, so the busy indicator is cleared after
            // either outcome.
            IsBusy = false;
        }

        protected override void OnNetworkConnectionResume()
        {
            // From a case, fetches the provider again once connectivity returns.
            if (SelectedCase != null)
            {
                GetServiceProvider();
            }
        }

        /// <summary>
        /// Success - 'Service Provider'
        /// </summary>
        /// <param name="entity"></param>
        public void Success(BaseEntity entity)
        {
        }

        /// <summary>
        /// Failure - 'Service Provider'
        /// </summary>
        /// <param name="error"></param>
        public void Failure(Error error)
        {
        }

        public String SubHeaderTitle
        {
            get { return subHeaderTitle; }
            set
            {
                // Ordinal comparison is exact and case-sensitive, so a change in letter case alone
                // still counts as a new value and raises a notification.
                if (String.Equals(subHeaderTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                subHeaderTitle = value;
                OnPropertyChanged("SubHeaderTitle");
            }
        }

        public String SubHeaderId
        {
            get { return subHeaderId; }
            set
            {
                if (String.Equals(subHeaderId, value, StringComparison.Ordinal))
                {
                    return;
                }
                subHeaderId = value;
                OnPropertyChanged("SubHeaderId");
            }
        }

        public Boolean IsSubHeaderVisible
        {
            get { return _isSubHeaderVisible; }
            set
            {
                if (_isSubHeaderVisible == value)
                {
                    return;
                }
                _isSubHeaderVisible = value;
                OnPropertyChanged("IsSubHeaderVisible");
            }
        }
    }
}
