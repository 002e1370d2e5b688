/*
 * Fetches the shared lookup lists (search filters, repair reasons, complaints and the OEM call
 * center) from api/data_lists and keeps the first successful response in a static cache.
 * GetAllDataList is the only method that makes a request. The three typed getters call it and
 * rewrap one list with the same success flag and error. The static properties read the cache
 * directly, so a successful GetAllDataList call must come first.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Rendator
{
    public class DataListService : BaseService
    {
        #region #Constructor

        public DataListService()
        {
        }

        #endregion

        //get cache data.
        static DataTransferObject<DataList> _cacheDataList = null;


        /// <summary>
        /// Valid only after GetAllDataList has succeeded; before that the cache is null and reading
        /// this, or any of the three properties below, throws a NullReferenceException.
        /// </summary>
        public static ExtendedObservableCollection<SearchFilter> SearchFilterList
        {
            get
            {
                return _cacheDataList.Data.SearchFilters;
            }
        }

        public static List<ReasonsForRepairData> RepairReasonList
        {
            get
            {
                return _cacheDataList.Data.ReasonsForRepair;
            }
        }

        public static List<ComplaintData> ComplaintSuggestionList
        {
            get
            {
                return _cacheDataList.Data.Complaints;
            }
        }

        public static string OEMCallCenter { get { return _cacheDataList.Data.OEMCallCenter;}}

        public async Task<DataTransferObject<DataList>> GetAllDataList(IServiceResponse listener)
        {
            if (_cacheDataList == null)
            {
                DataTransferObject<DataList> result;

                result = await GetAsync<DataList>("api/data_lists", CustomHeaders, new DataList(), listener);

                // Only successful responses are cached, so a failed call returns its error now and
                // the next call sends the request again.
                if (result.IsSuccess)
                {
                    _cacheDataList = result;
                }

                return result;

            }

            // Once the cache is filled, later calls return the same object without a request,
            // whatever listener they pass.
            return _cacheDataList;
        }

        public async Task<DataTransferObject<ObservableCollection<SearchFilter>>> GetSearchFilterDataList(IServiceResponse listener)
        {
            DataTransferObject<DataList> result;
            DataTransferObject<ObservableCollection<SearchFilter>> _result;

            result = await GetAllDataList(listener);

            // The null-conditional access stops a failed load from throwing; the wrapper then
            // holds null data with the original IsSuccess and Error. The two methods below follow
            // the same pattern.
            _result = new DataTransferObject<ObservableCollection<SearchFilter>>(result.Data?.SearchFilters);
            _result.IsSuccess = result.IsSuccess;
            _result.Error = result.Error;
            return _result;
        }

        public async Task<DataTransferObject<List<ReasonsForRepairData>>> GetReasonsForRepairDataList(IServiceResponse listener)
        {
            DataTransferObject<DataList> result;
            DataTransferObject<List<ReasonsForRepairData>> _result;

            result = await GetAllDataList(listener);

            _result = new DataTransferObject<List<ReasonsForRepairData>>(result.Data?.ReasonsForRepair);
            _result.IsSuccess = result.IsSuccess;
            _result.Error = result.Error;
            return _result;
        }

        public async Task<DataTransferObject<List<ComplaintData>>> GetComplaintDataList(IServiceResponse listener)
        {
            DataTransferObject<DataList> result;
            DataTransferObject<List<ComplaintData>> _result;

            result = await GetAllDataList(listener);

            _result = new DataTransferObject<List<ComplaintData>>(result.Data?.Complaints);
            _result.IsSuccess = result.IsSuccess;
            _result.Error = result.Error;
            return _result;

        }
    }
}
