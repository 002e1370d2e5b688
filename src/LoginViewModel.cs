using System;
using System.Threading.Tasks;

namespace Rendator
{
    /// <summary>
    /// Logs in with the user name and password, keeps the tokens the service layer and App read,
    /// and opens the app.
    /// </summary>
    public class LoginViewModel : BaseViewModel, IServiceResponse
    {
        string userName;
        string password;

        public string UserName
        {
            get { return userName; }
            set
            {
                if (string.Equals(userName, value, StringComparison.Ordinal))
                    return;
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;
                password = value;
                OnPropertyChanged("Password");
            }
        }

        public override string Title
        {
            get { return Resources.AppResources.LOGIN; }
        }

        /// <summary>
        /// On success the tokens are stored, the next setup registers the device, and the app
        /// opens; the tutorial comes first when this user never logged in on this phone before.
        /// </summary>
        public async Task<DataTransferObject<User>> ProcessLogin(LoginViewModel credentials)
        {
            var response = await new AuthService().login(credentials.UserName, credentials.Password, this);
            if (response.IsSuccess)
            {
                DeviceUtils.SetString("66MHRFEj65toVF0C", response.Data.AccessToken);
                DeviceUtils.SetString("Ysj2jHSenSXhSq6y", response.Data.RefreshToken);
                DeviceUtils.SetString("66DHQXHk64vaPS4U", response.Data.AccessToken);
                DeviceUtils.setBoolean("new_login", true);

                var loggedInBeforeKey = "logged_in_" + credentials.UserName.ToLowerInvariant();
                var hasLoggedInBefore = DeviceUtils.getBoolean(loggedInBeforeKey);
                DeviceUtils.setBoolean(loggedInBeforeKey, true);
                App.CurrentApp.OnLoginSuccess(hasLoggedInBefore);
            }
            return response;
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
    }
}
