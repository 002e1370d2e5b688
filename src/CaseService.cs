/*
 * Wraps the case and service-request endpoints in async calls. Each call builds a relative API URL
 * and adds paging where needed. It then passes the URL, the shared CustomHeaders, an empty model
 * instance and the caller's listener to the inherited GetAsync or PatchAsync. Brace placeholders
 * such as {assetId} are filled from the kvp dictionary by GetFormattedApiUrl. GetCaseComplaint and
 * GetDetail build or change objects locally without a request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;


namespace Rendator
{
    public class CaseService : BaseService
    {
        public CaseService()
        {
        }

        public async Task<DataTransferObject<ServiceHistoryModel>> GetServiceHistory(IServiceResponse listener, Dictionary<string, string> kvp, int page)
        {
            var formattedUrl = GetFormattedApiUrl("/api/assets/{assetId}/cases?scope=closed", kvp);
            // Requests pages of 20 items, with the caller's page number passed through unchanged.
            formattedUrl = UrlHelper.AddPageQueryParam(formattedUrl, page, 20);

            return await GetAsync<ServiceHistoryModel>(formattedUrl, CustomHeaders, new ServiceHistoryModel(), listener);
        }


        public async Task<DataTransferObject<Case>> GetCaseStatus(IServiceResponse listener, string caseId, Dictionary<string, string> kvp)
        {
			// The caseId argument is not used here, so the {caseId} placeholder can only be filled
			// from kvp.
			return await GetAsync<Case>(GetFormattedApiUrl("api/cases/{caseId}", kvp), CustomHeaders, new Case(), listener);
        }

		public Complaint GetCaseComplaint()
		{
			// A fresh CasesViewModel is passed as the listener, but GetComplaint ignores it and
			// returns an empty ComplaintModel.
			var modelComplaint = GetComplaint(new CasesViewModel());
			return Complaint.ModelToEntity(modelComplaint);
		}

		public ComplaintModel GetComplaint(IServiceResponse listener)
		{
			return new ComplaintModel();
		}

		public async Task<DataTransferObject<CaseModel>> GetAll(Item filter, IServiceResponse listener, int page, int count = 20)
		{
			// filter.Url is used only when it contains "?" after its first character. IndexOf
			// returns 0 for a leading "?", so "?page=2" falls back to "api/cases". filter itself
			// must not be null.
			var url = (!string.IsNullOrEmpty(filter.Url) && filter.Url.IndexOf("?") >= 1)
				? filter.Url : "api/cases";
			url = UrlHelper.AddPageQueryParam(url, page, count);

			return await GetAsync<CaseModel>(
				url, CustomHeaders, new CaseModel(), listener);
		}

        public async Task<DataTransferObject<CaseModel>> GetAllActiveCases(IServiceResponse listener, Dictionary<string, string> kvp, int page)
        {
            var formattedUrl = GetFormattedApiUrl("api/assets/{assetId}/cases?scope=open", kvp);
            formattedUrl = UrlHelper.AddPageQueryParam(formattedUrl, page, 20);

            return await GetAsync<CaseModel>(formattedUrl, CustomHeaders, new CaseModel(), listener);
        }

        public Case GetDetail(Case selectedCase, IServiceResponse listener)
        {
            // Overwrites the colour on the given case and returns that same instance; the listener
            // is not used.
            selectedCase.ServiceProviderColor = Color.FromHex("#0375a8");
            return selectedCase;
        }

        public async Task<DataTransferObject<CaseDetailModel>> GetCase(IServiceResponse listener, string caseId)
        {
            return await GetAsync<CaseDetailModel>(string.Format("api/cases/{0}", caseId), CustomHeaders, new CaseDetailModel(), listener);
        }

        public async Task<DataTransferObject<CaseDetailModel>> DeleteCaseServiceRequest(IServiceResponse listener, string caseId)
        {
            // Issues a PATCH, not a DELETE, to the same service-request URL that GetServiceRequest
            // reads, with null as the extra argument PatchAsync takes.
            return await PatchAsync<CaseDetailModel>(string.Format("api/service_requests/{0}", caseId), CustomHeaders, null, new CaseDetailModel(), listener);
        }

        public async Task<DataTransferObject<CaseDetailModel>> GetServiceRequest(IServiceResponse listener, string caseId)
        {
            return await GetAsync<CaseDetailModel>(string.Format("api/service_requests/{0}", caseId), CustomHeaders, new CaseDetailModel(), listener);
        }
    }
}
