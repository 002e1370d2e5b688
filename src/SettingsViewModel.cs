/*
 * Loads a SettingsModel from SettingsService at construction and sends edited settings back. On a
 * successful update, the email and SMS flags are copied to App.LoggedInUser and into the profile
 * JSON kept in device storage, so the in-memory user and the stored copy agree. On failure, the
 * error is shown and false is returned.
 */
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Rendator
{
    public class SettingsViewModel : BaseViewModel, IServiceResponse
    {
        #region Variables

        private SettingsService settingsService;

        public SettingsModel model;

        #endregion


        #region Constructors

        public SettingsViewModel(SettingsService settingsService)
        {
            this.settingsService = settingsService;
            // GetData is called synchronously here, and its result is exposed through the public
            // model field.
            this.model = settingsService.GetData(this);

        }

        #endregion


        #region Service Implementation

        public void Success(BaseEntity entity)
        {

        }

        public void Failure(Error error)
        {

        }

        #endregion

        bool isLogging;
        public bool IsLogging
        {
            get
            {
                return isLogging;
            }
            set
            {
                if (isLogging == value)
                    return;
                isLogging = value;
                OnPropertyChanged(nameof(IsLogging));

            }
        }

        #region Command Implementation

        /// <summary>
        /// Delegates directly, so both methods give the same result.
        /// </summary>
        public async Task<bool> UpdateSettings(SettingsModel settingsModel)
        {
            return await UpdateProfileSettings(settingsModel);
        }

        public async Task<bool> UpdateProfileSettings(SettingsModel settingsModel)
        {

            var response = await settingsService.UpdateSettings(settingsModel,this);

            if (response.IsSuccess == true)
            {
                App.LoggedInUser.EmailAllowed = settingsModel.EmailAllowed;
                App.LoggedInUser.SmsAllowed = settingsModel.SmsAllowed;

                // Reached only after success, and only after the in-memory user has been updated.
                onSettingsUpdate(settingsModel);

                return true;

            }
            else
            {
                ShowError(response.Error);
                return false;
            }

        }

        private void onSettingsUpdate(SettingsModel settingsModel)
        {
            // The stored string is profile JSON loaded into a ProfileModel through Set; when
            // nothing is stored, no entry is created.
            string data = DeviceUtils.GetString("RPqHVwNHvUGX7z5v");

            if (!string.IsNullOrEmpty(data))
            {
                ProfileModel user = new ProfileModel();
                user.Set(data);

                user.EmailAllowed = settingsModel.EmailAllowed;
                user.SmsAllowed = settingsModel.SmsAllowed;

                string userJsonString = JsonConvert.SerializeObject(user);

                // Written back under the same key it was read from, with the two flags replaced.
                DeviceUtils.SetString("RPqHVwNHvUGX7z5v", userJsonString);
            }
        }

        #endregion


        public override string Title
        {
            get
            {
                return Rendator.Resources.AppResources.SETTINGS;
            }
        }
    }
}
