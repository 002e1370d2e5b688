/*
 * Lets a signed-in user edit their profile, validate the fields, save them through the view model
 * and guard against leaving with unsaved changes. Field listeners raise an `isProfileEdited` flag
 * that `OnAppearing` clears, and the back button, `OnNavigateBack` and the home navigation note
 * all combine that flag with `ShouldShowCancelEdit` before asking for confirmation. On iOS the
 * masked `PhoneNumber` control supplies the phone value, and on Android the plain `phone` entry
 * does. A successful save replaces `App.LoggedInUser` and pops the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rendator.Resources;

namespace Rendator
{
	public partial class ProfileEditView : BaseView, ICustomEntry, ICustomMaskEntry
	{
		private ProfileEditViewModel viewModel;
		ProfileModel profile;
        bool isProfileEdited =false;

		public ProfileEditView (User userData)
		{
			InitializeComponent ();
			viewModel = new ProfileEditViewModel(userData);
			BindingContext = viewModel;
            setListeners();
            setPhoneNumberMask();
            SaveButton.Clicked += OnSaveClick;
            setInputFocusListeners();
            ShouldOverrideBackButton = true;
            phone.Text = viewModel.UserProfile.PhoneNumber;

        }
        /// <summary>
        /// Pressing Completed moves focus through first name, last name, title, masked phone and
        /// email; `Company` and the Android `phone` entry are not part of this chain.
        /// </summary>
        private void setInputFocusListeners()
        {
            FirstName.Entry.Completed += (sender, e) => LastName.SetFocus();
            LastName.Entry.Completed += (sender, e) => Title.SetFocus();
            Title.Entry.Completed += (sender, e) => PhoneNumber.SetFocus();
            PhoneNumber.tpMaskEntry.Completed += (sender, e) => Email.SetFocus();
        }

        /// <summary>
        /// Registering this page as listener routes each control's text-changed callback into the
        /// handlers below, which set `isProfileEdited`.
        /// </summary>
        void setListeners(){
			FirstName.Listener = this;
			LastName.Listener = this;
			Title.Listener = this;
            Company.Listener = this;
			PhoneNumber.Listener = this;
            phone.Listener = this;
			Email.Listener = this;
        }

		/// <summary>
		/// Three rules keyed by input ranges 0–3, 4–6 and 7–10: short input stays unmasked, and
		/// longer input is split into hyphen-separated groups.
		/// </summary>
		void setPhoneNumberMask(){
            PhoneNumber.tpMaskEntry.FormatCharacters = "-";
            PhoneNumber.tpMaskEntry.Keyboard = Keyboard.Telephone;
            PhoneNumber.tpMaskEntry.Mask = new List<MaskRules>
            {
                new MaskRules { Start = 0, End = 3, Mask = string.Empty },
                new MaskRules { Start = 4, End = 6, Mask = "{0:3}-{3:}" },
                new MaskRules { Start = 7, End = 10, Mask = "{0:3}-{3:3}-{6:}" }
            };
        }

		public async void OnSaveClick(object sender, EventArgs e)
		{
			
			if (IsValid())
			{
                ShowLoader();
                // If `IsSuccess` is false, no toast is shown, the loader is hidden and the page
                // stays open for another attempt.
                DataTransferObject<ProfileModel> userdata = await viewModel.UpdateProfile(viewToModel());
                {
                    if (userdata.IsSuccess)
                    {
                        App.LoggedInUser = new User(userdata.Data);
                        ShowToast(AppResources.PROFILE_UPDATE_MESSAGE);
                        await AwaitedPop();
                    }
                }
                HideLoader();
            }
        }

		/// <summary>
		/// Checks the error flags of the controls visible on the current platform; the company
		/// field is never checked.
		/// </summary>
		bool IsValid() {
            bool isValid = false;

            Device.OnPlatform(iOS:() => {
                isValid = (!(FirstName.IsError || LastName.IsError || Title.IsError ||
                PhoneNumber.IsError || Email.IsError));
            },Android:() => {
                isValid = (!(FirstName.IsError || LastName.IsError || Title.IsError || 
                phone.IsError || Email.IsError));

            });

			return isValid;
		}
				
		/// <summary>
		/// Email and SMS preferences are copied from the current user, so saving from this page
		/// never changes them.
		/// </summary>
		ProfileModel viewToModel(){
			profile =  new ProfileModel();
			profile.FirstName = FirstName.Text;
			profile.LastName =LastName.Text;
			profile.JobTitle = Title.Text;
            profile.Phone = PhoneNumber.Text;
            profile.Company = Company.Text;
			profile.Email = Email.Text;
			profile.EmailAllowed = App.LoggedInUser.EmailAllowed;
			profile.SmsAllowed = App.LoggedInUser.SmsAllowed;
            // Overwrites the iOS value with the plain entry's text, because on Android the masked
            // control is not the one in use.
            Device.OnPlatform(Android:() => {profile.Phone = phone.Text;});
			return profile;
		}
        /// <summary>
        /// True when any field holds text, so an empty form can be left without a prompt even after
        /// edits.
        /// </summary>
        bool ShouldShowCancelEdit()
        {
            bool hasInput = false;

            Device.OnPlatform(iOS: () => {
                hasInput = (
                           !string.IsNullOrEmpty(FirstName.Text) ||
                           !string.IsNullOrEmpty(LastName.Text) ||
                           !string.IsNullOrEmpty(Title.Text) ||
                           !string.IsNullOrEmpty(Company.Text) ||
                           !string.IsNullOrEmpty(PhoneNumber.Text) ||
                           !string.IsNullOrEmpty(Email.Text)
                           );

            }, Android: () => {
                hasInput = (
                    !string.IsNullOrEmpty(FirstName.Text) ||
                    !string.IsNullOrEmpty(LastName.Text) ||
                    !string.IsNullOrEmpty(Title.Text) ||
                    !string.IsNullOrEmpty(Company.Text) ||
                    !string.IsNullOrEmpty(phone.Text) ||
                    !string.IsNullOrEmpty(Email.Text)
                );
            });

            return hasInput;
        }

        protected override bool OnBackButtonPressed()
        {
            if (ShouldShowCancelEdit() && isProfileEdited)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowConfirmationAlert();
                });
                // This branch is entered only when the same check is true, so the press is
                // reported as handled and navigation waits for the alert.
                return ShouldShowCancelEdit();
            }
            var handled = base.OnBackButtonPressed();
            // On iOS the base handler alone does not leave the page, so it is popped explicitly.
            Device.OnPlatform(iOS: () => Pop());
            return handled;
        }
        async void ShowConfirmationAlert()
        {
            // The page is left only on YES; NO keeps the user on the page with their edits.
            var response = await DisplayAlert(AppResources.TITLE_PROFILE, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO);
            if (response)
            {
                base.OnBackButtonPressed();
                await AwaitedPop();
                viewModel.IsBusy = false;
            }
        }

		public void OnCustomEntryEditingFinish(TPEntry entry)
		{
		}

		public void OnCustomEntryTextChanged(TPEntry entry)
		{
            isProfileEdited = true;
        }

		public void OnCustomMaskEntryEditingFinish(TPMaskEntry entry)
		{	}

		public void OnCustomMaskEntryTextChanged(TPMaskEntry entry)
		{
            isProfileEdited = true;
        }
        /// <summary>
        /// Returning false blocks the caller's navigation while the confirmation alert decides
        /// whether to pop.
        /// </summary>
        public override bool OnNavigateBack()
        {
            if (ShouldShowCancelEdit() && isProfileEdited)
            {
                OnBackButtonPressed();
                return false;
            }
            return true;
        }

        public override bool ShouldShowHomeNavigationNote()
        {
            return ShouldShowCancelEdit() && isProfileEdited;
         }
        public async override void ShowHomeNavigationNote()
        {
            var response = await DisplayAlert(AppResources.TITLE_PROFILE, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO);
            if (response)
            {
                NavigateToHome();
            }
        }
        /// <summary>
        /// Clears the flag on every appearance so that change callbacks raised while the fields are
        /// filled before the page shows are not counted as user edits.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            isProfileEdited = false;
       }
    }
}
