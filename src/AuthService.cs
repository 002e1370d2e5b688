using System;
using System.Threading.Tasks;

namespace Rendator
{
    public class AuthService : BaseService
    {
        public AuthService() { }

        /// <summary>
        /// login to the application
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="password">password</param>
        /// <returns>User object with login information</returns>
        public async Task<DataTransferObject<User>> login(string userName, string password,IServiceResponse listener)
        {
            var post_data = new
            {
                username = userName,
                password,
                device_id = DeviceUtils.GetDeviceId(),// Android device_id,
                device_os = DeviceUtils.GetOS(),// iOS or Android,
                grant_type = "password"
            };

            return await PostAsync<User>("oauth/token", CustomHeaders, post_data, new User(),listener);
        }

        public async Task<DataTransferObject<ProfileModel>> ResetPassword(string emailAddress, IServiceResponse listener)
        {
            var post_data = new
            {
                email = emailAddress

            };

            return await PostAsync<ProfileModel>("/api/password/reset", CustomHeaders, post_data, new ProfileModel(), listener);
        }
		// Calling push service to register device token with provided Device Type (Android or Ios)
		public async Task<DataTransferObject<ProfileModel>> UpdateDeviceID(string deviceToken,string Dtype, IServiceResponse iServiceReponse)
		{
			bool pushNotifications = DeviceUtils.getBoolean ("is_push_allowed");
			string status = "enable";
			// The service takes the literal strings "enable" or "disable", so a false push
			// preference is sent as "disable".
			status = !pushNotifications ? "disable" : "enable"; //as in registerpush status field enable/disable;
			        var post_data = new
			        {
			            push_token = deviceToken,
                        type = Dtype.ToLower(), //what ever os type android (or) ios
                        status = status
						
			        };
					return await PostAsync<ProfileModel>("/api/devices", CustomHeaders, post_data, new ProfileModel(), iServiceReponse);
		    	
		}
    }
}
