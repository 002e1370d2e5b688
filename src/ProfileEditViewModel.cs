/*
 * Holds a user's profile for editing and sends updates through a ProfileService it creates itself,
 * passing itself as the callback target that receives Success or Failure.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Rendator.Resources;

namespace Rendator
{
    public class ProfileEditViewModel : BaseViewModel, IServiceResponse
    {
        private readonly ProfileService profileService;

        private User _userProfile;

        public ProfileEditViewModel(User userData)
        {
            UserProfile = userData;
            profileService = new ProfileService();
        }

        public override String Title
        {
            get { return AppResources.TITLE_PROFILE; }
        }

        public User UserProfile
        {
            get { return _userProfile; }
            set
            {
                if (Equals(_userProfile, value))
                {
                    return;
                }
                _userProfile = value;
                OnPropertyChanged("UserProfile");
            }
        }

        /// <summary>
        /// Update Profile data
        /// </summary>
        /// <param name="profileModel"></param>
        /// <returns></returns>
        public async Task<DataTransferObject<ProfileModel>> UpdateProfile(ProfileModel profileModel)
        {
             // Hands this object to the service as its IServiceResponse, alongside awaiting the
             // returned transfer object.
             return await profileService.PutData(profileModel, this);
        }

        public void Success(BaseEntity entity)
        {
            IsBusy = false;
           // The cast assumes the entity is a Profile; any other BaseEntity throws
           // InvalidCastException here.
           setData((Profile)entity);
        }

        public void Failure(Error error)
        {
            // Clears the busy flag before showing the error, and stores the message in Error so
            // bound text shows it.
            IsBusy = false;
            Error = error.Message;
            ShowError(error);
        }

        private void setData(Profile profile)
        {
        }
    }
}
