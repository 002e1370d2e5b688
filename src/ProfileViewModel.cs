/*
 * Presents the logged-in user's profile as display strings, using localized fallbacks for blank
 * values. The constructor starts from App.LoggedInUser. GetData reuses that cached user when its
 * FullName is non-empty; otherwise it fetches the profile through ProfileService and writes the
 * new User back to App.LoggedInUser so other screens share it. Setting User also raises notices
 * for the derived properties. A resumed network connection runs GetData again.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace Rendator
{
	public class ProfileViewModel : BaseViewModel, IServiceResponse
    {
        ProfileService profileService;
        User user;

		public ProfileViewModel ()
		{
            profileService = new ProfileService();
            User = App.LoggedInUser;
		}

        public User User
        {
            get { return user; }
            set
            {
                if (Equals(user, value))
                {
                    return;
                }
                user = value;
                // Designation, PhoneNumber and Email are computed from User and have no fields of
                // their own, so they must be notified here or bound views keep showing old text.
                OnPropertyChanged("Designation");
                OnPropertyChanged("PhoneNumber");
                OnPropertyChanged("Email");
                OnPropertyChanged("User");
            }
        }

        public string Designation {
            get
            {
                // Title "Manager" with an empty Company gives "Manager " with a trailing space.
                // With a company it gives "Manager", a space, the localized AT text, a space, then
                // the company.
                return User.Title + " " + (string.IsNullOrEmpty(User.Company) ? string.Empty : Resources.AppResources.AT + " " + User.Company);
            }
        }

        public string PhoneNumber {
            get { return !string.IsNullOrEmpty(User.PhoneNumber) ? User.PhoneNumber : Resources.AppResources.NOT_AVAILABLE; }
        }

        public string Email {
            get { return !string.IsNullOrEmpty(User.Email) ? User.Email : Resources.AppResources.NOT_AVAILABLE; }
        }

        public override string Title {
            get
            {
                return Resources.AppResources.TITLE_PROFILE;
            }
        }

        public async Task GetData()
        {
            // A non-empty FullName is taken to mean the cached user is already complete, so no
            // request is made.
            if (App.LoggedInUser.FullName != string.Empty)
            {
                User = App.LoggedInUser;
            }
            else
            {
                // Busy is set before the await so the indicator covers the request, and it is
                // cleared below on both success and error.
                IsBusy = true;
                DataTransferObject<ProfileModel> profileData = await profileService.GetData(this);
                if (profileData.IsSuccess)
                {
                    User = new User(profileData.Data);
                    // Writing back to the app-wide user lets the next GetData take the cached
                    // branch.
                    App.LoggedInUser = User;

                }
                else
                {
                    ShowError(profileData.Error);
                }
                IsBusy = false;
            }
        }

        protected override async void OnNetworkConnectionResume()
        {
            base.OnNetworkConnectionResume();
            await GetData();
        }

		public void Success (BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
            // This callback clears busy and exposes the message through Error for the view.
            IsBusy = false;
			Error = error.Message;
        }
	}
}
