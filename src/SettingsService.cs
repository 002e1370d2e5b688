using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    ///    User's settings Service class
    /// </summary>
    public class SettingsService : BaseService
    {
        public SettingsService()
        {

        }

        /// <summary>
        ///     get user's settings data
        /// </summary>
        /// <param name="listener"></param>
        /// <returns></returns>
        public SettingsModel GetData(IServiceResponse listener)
        {
            return new SettingsModel();
        }
        /// <summary>
        ///  partial update of the user's setting data
        /// </summary>
        /// <param name="clientData"></param>
        /// <returns></returns>
        public async Task<DataTransferObject<SettingsModel>> UpdateSettings(SettingsModel clientData, IServiceResponse listener)
        {
            // The anonymous object limits the body to the two notification flags, so this PUT to
            // the profile route carries only those values and not the whole SettingsModel.
            var requestBody = new { emailAllowed = clientData.EmailAllowed, smsAllowed = clientData.SmsAllowed };
            var apiUrl = "api/profile";
            return await PutAsync<SettingsModel>(apiUrl, CustomHeaders, requestBody, new SettingsModel(), listener);
        }

    }

}
