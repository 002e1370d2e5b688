/*
 * Wraps the asset endpoints. Each method builds a relative path from ids or a filter and passes it
 * to the base GetAsync or PatchAsync, together with the shared CustomHeaders, a fresh empty model
 * instance and the caller's listener. It then returns the resulting DataTransferObject.
 * GetAssetDetails makes no request and just returns its argument.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;


namespace Rendator
{

	public class AssetService : BaseService
    {
        public AssetService(){}

       
        public Asset GetAssetDetails(Asset asset, IServiceResponse listener)
        {
            return asset;
        }

        public async Task<DataTransferObject<AssetModel>> GetAll(Item filter, IServiceResponse listener, int page, int itemsPerPage = 20)
        {
            String url;
            // A filter URL is reused only when it holds a "?" after its first character, as in
            // "api/assets?status=open". A null or empty URL, one with no "?", or one starting with
            // "?" falls back to the plain listing path. A null filter itself throws here.
            if (!String.IsNullOrEmpty(filter.Url) && filter.Url.IndexOf("?") >= 1)
            {
                url = filter.Url;
            }
            else
            {
                url = "api/assets";
            }

            // Paging is applied after the choice, so it is added to both a reused filter URL and
            // the default path.
            url = UrlHelper.AddPageQueryParam(url, page, itemsPerPage); //let's add pagination parameters;

            return await GetAsync<AssetModel>(url, CustomHeaders, new AssetModel(), listener);
        }


        public async Task<DataTransferObject<OpeartionModel>> GetAssetOperations(int id, IServiceResponse listener)
        {

            string url = String.Format("api/assets/{0}/scheduled_maintenances/", id);
            return await GetAsync<OpeartionModel>(url, CustomHeaders, new OpeartionModel(), listener);
        }


        public async Task<DataTransferObject<AssetModel>> UpdateUnitNumber(PatchModel clientData, IServiceResponse listener, int assetId)
        {

           return await PatchAsync<AssetModel>(String.Format("api/assets/{0}", assetId), CustomHeaders, clientData, new AssetModel(), listener);
        }

        public async Task<DataTransferObject<OpeartionModel>> UpdateAssetOperation(OpeartionPactchModel clientData, IServiceResponse listener, int assetId, int opearationId)
        {
            // The asset id fills the first path slot and the operation id the second.
            return await PatchAsync<OpeartionModel>(String.Format("api/assets/{0}/scheduled_maintenances/{1}", assetId, opearationId), CustomHeaders,clientData, new OpeartionModel(), listener);
        }

        public async Task<DataTransferObject<Asset>> GetAsset(IServiceResponse listener, string assetId)
        {
            return await GetAsync<Asset>(String.Format("api/assets/{0}", assetId), CustomHeaders, new Asset(), listener);
        }


    }
}
