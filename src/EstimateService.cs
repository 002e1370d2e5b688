/*
 * Fetches a case's estimate and sends a partial update to a case version, both through BaseService
 * request helpers that take the shared CustomHeaders and report to the given listener.
 */
namespace Rendator
{
  using System.Collections.Generic;
  using System.Net.Http;
  using System.Threading.Tasks;

  public class EstimateService : BaseService
  {
    public EstimateService()
    {

    }

    /// <summary>
    /// get the estimate
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public async Task<DataTransferObject<Estimate>> GetEstimate(IServiceResponse listener, string caseId)
    {
      return await GetAsync<Estimate>(string.Format("api/cases/{0}/estimate", caseId), CustomHeaders, new Estimate(), listener);
    }

    /// <summary>
    /// updates an estimate of a case
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public async Task<DataTransferObject<Case>> UpdateEstimate(PatchModel clientData, IServiceResponse listener, Dictionary<string, string> kvp, Case entity)
    {
      // The {caseId} and {versionId} placeholders are filled from kvp by GetFormattedApiUrl, so
      // kvp is expected to carry both keys.
      var url = GetFormattedApiUrl("api/cases/{caseId}/versions/{versionId}", kvp);
      // The result is typed as Case, with entity as the object to fill.
      return await PatchAsync<Case>(url, CustomHeaders, clientData, entity, listener);
    }
  }

}
