/*
 * Requests one page of an asset's warranty records through the BaseService GET helper, reporting
 * to the supplied listener.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    ///    Warranty Service class
    /// </summary>
    public class WarrantyService : BaseService
    {
        public WarrantyService()
        {

        }

        /// <summary>
        /// Get all Warranty
        /// </summary>
        /// <param name="listener"></param>
        /// <returns></returns>
        public async Task<DataTransferObject<WarrantyModel>> getAllWaranty(IServiceResponse listener, Dictionary<string, string> kvp, int page)
        {
            // kvp supplies the assetId value; the page query parameter is appended afterwards,
            // once the template is formatted.
            var url = GetFormattedApiUrl("api/assets/{assetId}/warranty", kvp);
            url = UrlHelper.AddPageQueryParam(url, page);

            return await GetAsync<WarrantyModel>(url, CustomHeaders, new WarrantyModel(), listener);
        }

    }

}
