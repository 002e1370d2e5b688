/*
 * Builds search URLs for cases or assets and fetches them through the base service. The filter URL
 * or a default path gets paging parameters, then the escaped query is added as either unit_no or
 * vin.
 */
using System;
using System.Threading.Tasks;

namespace Rendator
{
	public class SearchService : BaseService
	{
		public SearchService()
		{
		}

		private string AddQueryParmenter(string url, string searchQuery, bool isUnitSelected)
		{
         string urlWithQuery = string.Empty;
         // The unit flag picks which field is searched; the query is escaped so spaces or
         // ampersands do not break the URL.
         if (isUnitSelected)
         {
            urlWithQuery = UrlHelper.AddQueryParameter(url, "unit_no=", Uri.EscapeDataString(searchQuery));
         }
         else
         {
				 urlWithQuery = UrlHelper.AddQueryParameter(url, "vin=", Uri.EscapeDataString(searchQuery));
          }
			 return urlWithQuery;


		}

		public async Task<DataTransferObject<CaseModel>> GetCases(Item filter, bool IsUnitSelected, IServiceResponse listener,string searchQuery, int page, int count = 20)
		{
			// The filter URL is used only when it contains a question mark after its first
			// character; otherwise the default cases path is used.
			var url = !string.IsNullOrEmpty(filter.Url) && filter.Url.IndexOf("?") >= 1 ? filter.Url : "api/cases";
			url = UrlHelper.AddPageQueryParam(url, page, count);			
			url = AddQueryParmenter(url, searchQuery, IsUnitSelected);
			return await base.GetAsync<CaseModel>(url,CustomHeaders, new CaseModel(), listener);
		}

		public async Task<DataTransferObject<AssetModel>> GetAssets(Item filter,bool IsUnitSelected, IServiceResponse listener,string searchQuery, int page, int itemsPerPage = 20)
		{
			var url = !string.IsNullOrEmpty(filter.Url) && filter.Url.IndexOf("?") >= 1 ? filter.Url : "api/assets";
			url = UrlHelper.AddPageQueryParam(url, page, itemsPerPage);			
			url = AddQueryParmenter(url, searchQuery, IsUnitSelected);
			return await base.GetAsync<AssetModel>(url,CustomHeaders, new AssetModel(), listener);
		}
	}
}
