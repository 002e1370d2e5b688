/*
 * Holds the three password fields bound by a change-password screen and sends a PasswordModel to
 * ProfileService, turning the outcome into a bool plus an error dialog. Each setter raises a
 * change notification only when the new text differs by ordinal comparison. UpdatePassword awaits
 * the service and reports a 422 error code as a wrong current password; any other failure goes
 * through the base error display.
 */
using System;
using System.Threading.Tasks;
using Rendator.Resources;

namespace Rendator
{
    public class ChangePasswordViewModel : BaseViewModel, IServiceResponse
    {
        #region Variables
        /// <summary>
        /// Created in the constructor and owned by this view model; every password update goes
        /// through it.
        /// </summary>
        private readonly ProfileService profileService;

        #endregion


        #region Constructors

        public ChangePasswordViewModel()
        {
            profileService = new ProfileService();
        }

        #endregion

        public string Password { get => AppResources.PASSWORD; }

        string currentPassword;
        public string CurrentPassword
        {
            get { return currentPassword; }
            set
            {
                // Ordinal comparison means a value that differs only in letter case still counts
                // as a change and notifies.
                if (string.Equals(currentPassword, value, StringComparison.Ordinal))
                    return;

                currentPassword = value;
                OnPropertyChanged(nameof(CurrentPassword));
            }
        }


        string newPassword;
        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                if (string.Equals(newPassword, value, StringComparison.Ordinal))
                    return;

                newPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        string confirmPassword;
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                if (string.Equals(confirmPassword, value, StringComparison.Ordinal))
                    return;

                confirmPassword = value;
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        #region Command Implementation

      
        /// <summary>
        /// Returns true only when the response reports success; any failure shows one dialog and
        /// returns false, so the caller decides what happens next. The bound password properties
        /// are not read here; the caller builds the model.
        /// </summary>
        public async Task<bool> UpdatePassword(PasswordModel passwordModel)
        {
            DataTransferObject<PasswordModel> response = await profileService.UpdatePassword(passwordModel,this);

            if ( response.IsSuccess == true)
            {
                return true;
            }
            else
            {
                // The null check sends a failure that carries no Error object to ShowError instead
                // of this branch.
                if (response.Error != null && response.Error.Code == 422)
                {
                    DialogUtils.instance().show(AppResources.CHANGE_PASSWORD, AppResources.ERROR_INVALID_CURRENT_PASSWORD);
                }
                else
                {
                    ShowError(response.Error);
                }

                return false;

            }
        }

        #endregion


        #region Service Implementation

        /// <summary>
        /// Both callbacks are empty; the outcome is handled from the awaited response in
        /// UpdatePassword.
        /// </summary>
        public void Success(BaseEntity entity)
        {

        }

        public void Failure(Error error)
        {

        }


        #endregion


        public override string Title
        {
            get
            {
                return AppResources.SETTINGS;
            }
        }
    }
}
