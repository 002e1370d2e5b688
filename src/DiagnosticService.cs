using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    ///    Diagnostic (Fault Code) Service class
    /// </summary>
    public class DiagnosticService : BaseService
    {
        public DiagnosticService()
        {

        }



        /// <summary>
        /// get all the Diagnostics
        /// </summary>
        /// <param name="listener"></param>
        /// <returns></returns>
        public async Task<DataTransferObject<DiagnosticsModel>> GetAll(IServiceResponse listener, Dictionary<string, string> kvp, bool ifCase = false, int page = 1)
        {
            // ifCase picks the case route over the asset route, so kvp must supply caseId when it
            // is true and assetId otherwise.
            var url = (ifCase == false ? "api/assets/{assetId}/faults" : "api/cases/{caseId}/faults");
            url = GetFormattedApiUrl(url, kvp);

            // The page query is added after the path placeholders are filled; callers that omit
            // page get the first page.
            url = UrlHelper.AddPageQueryParam(url, page);

            return await GetAsync<DiagnosticsModel>(GetFormattedApiUrl(url, kvp), CustomHeaders, new DiagnosticsModel(), listener);
        }

        /// <summary>
        /// get all the related faults code
        /// </summary>
        /// <param name="listener"></param>
        /// <returns></returns>
        public async Task<DataTransferObject<DiagnosticsModel>> GetRelatedFaultCode(IServiceResponse listener)
          {

             var apiUrl = "fault_codes";

             return await GetAsync<DiagnosticsModel>(apiUrl, CustomHeaders, new DiagnosticsModel(), listener);

          }

      }

}
