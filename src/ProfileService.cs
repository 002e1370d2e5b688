using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Rendator
{
  /// <summary>
  /// Profile Service class
  /// </summary>
  public class ProfileService : BaseService
  {
    public ProfileService()
    {

    }

    /// <summary>
    /// get user's profile data
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public async Task<DataTransferObject<ProfileModel>> GetData(IServiceResponse listener)
    {

      var apiUrl = "api/profile";

      return await GetAsync<ProfileModel>(apiUrl, CustomHeaders, new ProfileModel(), listener);

    }

    /// <summary>
    /// Update the user's profile
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public async Task<DataTransferObject<ProfileModel>> PutData(ProfileModel clientData, IServiceResponse listener)
    {
      var apiUrl = "api/profile";

      // Sent as a POST to the same route GetData reads from. The reply goes into a fresh
      // ProfileModel, not back into clientData.
      return await PostAsync<ProfileModel>(apiUrl, CustomHeaders, clientData, new ProfileModel(), listener);
    }

    /// <summary>
    /// Update Password
    /// </summary>
    /// <param name="clientData"></param>
    /// <param name="listener"></param>
    /// <returns></returns>
    public async Task<DataTransferObject<PasswordModel>> UpdatePassword(PasswordModel clientData, IServiceResponse listener)
    {
      // Only these three fields are sent, under the names the server expects; nothing else on
      // PasswordModel goes into the body. The reply is read into a new PasswordModel.
      var requestBody = new { currentPassword = clientData.OldPassword, newPassword = clientData.NewPassword, confirmPassword = clientData.NewPasswordConfirm };
      var apiUrl = "/api/password/reset";
      return await PostAsync<PasswordModel>(apiUrl, CustomHeaders, requestBody, new PasswordModel(), listener);
    }

  }

}
