/*
 * Wraps the service-provider endpoints and the shared search filter list. The filter methods
 * change DataListService.SearchFilterList in place and return early when it is null. The fetch
 * methods build a relative URL and pass it to the BaseService helpers with CustomHeaders, a fresh
 * model instance as the response template and the caller's listener, returning the awaited
 * DataTransferObject. Complaint suggestions come from an inline JSON literal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Rendator
{
    public class ServiceProvierService : BaseService
    {
        public ServiceProvierService()
        {

        }
        /// <summary>
        /// Returns whatever DataListService.SearchFilterList holds, which may be null.
        /// </summary>
        public ExtendedObservableCollection<SearchFilter> GetSearchProviderFilters()
        {
            return DataListService.SearchFilterList;
        }

        public void ResetSearchProviderFilters()
        {
            if (DataListService.SearchFilterList == null)
                return;

            foreach (SearchFilter filter in DataListService.SearchFilterList)
            {
                // The order matters: auto-selection and reset run first, then every item's
                // IsApplied is overwritten from IsSelectedByDefault, so the applied state always
                // ends at the defaults.
                filter.AutoSelectItems();
                filter.Reset(false);
                foreach (FilterItem item in filter.Items)
                    item.IsApplied = item.IsSelectedByDefault;

                if (filter.IsLocationType)
                {
                    // Location filters get their range back as the string "50".
                    filter.Range = "50";
                }
            }
        }

        public void CloseSearchProviderFilters()
        {
            if (DataListService.SearchFilterList == null)
                return;

            foreach (SearchFilter filter in DataListService.SearchFilterList)
            {
                // Only collapses each filter; its selections and applied state are left untouched.
                filter.IsOpened = false;
            }
        }

        public async Task<DataTransferObject<ServiceProvider>> GetServiceProvider(IServiceResponse listener, Dictionary<string, string> kvp)
        {
            // The kvp dictionary goes to GetFormattedApiUrl together with a template that contains
            // {serviceProviderId}.
            return await GetAsync<ServiceProvider>(GetFormattedApiUrl("api/service_providers/{serviceProviderId}", kvp), CustomHeaders, new ServiceProvider(), listener);
        }

        public async Task<DataTransferObject<ServiceProviderModel>> GetAllServiceProvider(IServiceResponse listener, int page=1, int count=20)
        {
            string url = "api/service_providers";
            // Defaults request page 1 with 20 providers per page.
            url = Rendator.UrlHelper.AddPageQueryParam(url, page, count);
            return await GetAsync<ServiceProviderModel>(url, CustomHeaders, new ServiceProviderModel(), listener);
        }

        public async Task<DataTransferObject<ServiceProviderModel>> GetAllServiceProvider(IServiceResponse listener, string searchFilter, int page = 1, int count = 20)
        {
            string url = "api/service_providers";
            url = Rendator.UrlHelper.AddPageQueryParam(url,page,count);
            // The filter string is joined with '&' after the paging parameters, so it should be
            // preformatted key=value pairs without a leading separator.
            return await GetAsync<ServiceProviderModel>(url + '&'+ searchFilter, CustomHeaders, new ServiceProviderModel(), listener);
        }

        public ObservableCollection<string> GetComplaintSuggestionList()
        {
            string json = "{"+
                            "\n\t\"comaplint\": [" +
                            "\"ABS, Light Stays On\","+
                            "\"Backfires\"]}";
            
            // The key read back must match the key in the literal exactly, or tools would be null.
            var sets = JObject.Parse(json);
            var tools = sets["comaplint"];

            ObservableCollection<string> toolset = new ObservableCollection<string>();

            // Each JToken converts explicitly to string, so the two entries yield a two-item
            // collection.
            foreach (string tool in tools.Children())
                toolset.Add(tool);

            return toolset;


        }
        public async Task<DataTransferObject<ServiceRequestModel>> PostNewServiceRequest(ServiceRequestModel model, IServiceResponse listener)
        {
            // The model is sent as the request body, and an empty ServiceRequestModel serves as
            // the response template.
            return await PostAsync<ServiceRequestModel>("api/service_requests", CustomHeaders, model, new ServiceRequestModel(), listener);
        }

        public async Task<DataTransferObject<ServiceProviderModel>> GetServiceProviderByLatLng(string searchFilter, IServiceResponse listener)
        {
            // Unlike the listing calls, this adds no paging and starts the query with '?'.
            return await GetAsync<ServiceProviderModel>("api/service_providers" + '?' + searchFilter, CustomHeaders, new ServiceProviderModel(), listener);
        }
    }
}
