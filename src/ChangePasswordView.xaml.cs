/*
 * Drives a change-password form with three password inputs whose error flags gate saving. The save
 * handler sends the three texts through the view model and, on success, pops the page and shows a
 * toast. Whenever any of the three fields holds text, hardware back, OnNavigateBack and home
 * navigation all go through a Yes/No alert before the page is left. On iOS the inputs' icons are
 * removed, and tapping their image no longer clears them.
 */
using System;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    public partial class ChangePasswordView : BaseView
    {
        ChangePasswordViewModel changePasswordViewModel = new ChangePasswordViewModel();
        public ChangePasswordView()
        {
            InitializeComponent();
            BindingContext = changePasswordViewModel;
            SaveButton.Clicked += OnSaveButtonClicked;
            // The lone positional action fills the iOS argument of Device.OnPlatform, so these six
            // assignments run only on iOS.
            Device.OnPlatform(() =>
            {
                CurrentPassword.ShouldClearOnImageClick = false;
                CurrentPassword.Icon = null;
                NewPassword.ShouldClearOnImageClick = false;
                NewPassword.Icon = null;
                ConfirmPassword.ShouldClearOnImageClick = false;
                ConfirmPassword.Icon = null;
            });
            setInputFocusListeners();
            ShouldOverrideBackButton = true;

        }

        private void setInputFocusListeners()
        {
            // Pressing return in the current-password field moves focus to the new one, and from
            // there to the confirmation; the confirmation's own Completed event is not handled.
            CurrentPassword.Entry.Completed += (sender, e) => { NewPassword.SetFocus(); };
            NewPassword.Entry.Completed += (sender, e) => { ConfirmPassword.SetFocus(); };
        }

        private async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            // Only the controls' IsError flags are checked here; the three texts reach
            // UpdatePassword exactly as typed.
            if (IsValid())
            {
                ShowLoader();
                var result=await changePasswordViewModel.UpdatePassword(new PasswordModel()
                {
                    NewPassword = NewPassword.Text,
                    OldPassword = CurrentPassword.Text,
                    NewPasswordConfirm = ConfirmPassword.Text,
                });
                // On a false result the page stays open with its input intact, and the loader is
                // hidden either way.
                if (result)
                {
                    Device.BeginInvokeOnMainThread(OnSavedPressed);
                }
                HideLoader();
            }
        }

        private bool IsValid()
        {
            return !(CurrentPassword.IsError || NewPassword.IsError || ConfirmPassword.IsError);
        }

        private async void OnSavedPressed()
        {
            await AwaitedPop();
            ShowToast(AppResources.PASSWORD_CHANGED_SUCCESSFULLY);
        }
         private bool ShouldShowCancelNote()
        {
            // True when at least one of the three fields is non-empty; for example, only
            // ConfirmPassword filled gives true.
            return !(string.IsNullOrEmpty(CurrentPassword.Text) && string.IsNullOrEmpty(NewPassword.Text) && string.IsNullOrEmpty(ConfirmPassword.Text));

        }

        protected override bool OnBackButtonPressed()
        {
            if (ShouldShowCancelNote())
            {
                Device.BeginInvokeOnMainThread(ShowCancelNote);
                // This evaluates to true again, so the back press counts as handled while the
                // alert decides whether to leave.
                return ShouldShowCancelNote();
            }
			var retVal = base.OnBackButtonPressed();
            // After the base handling, the page is also popped explicitly on iOS.
            Device.OnPlatform(()=>{Pop();});
            return retVal;
        }

        async void ShowCancelNote()
        {
            if (await DisplayAlert(AppResources.CHANGE_PASSWORD, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO))
            {
                // On Yes, the base back handling runs, the page is popped, and the view model's
                // busy flag is reset.
                base.OnBackButtonPressed();
                await AwaitedPop();
                changePasswordViewModel.IsBusy = false;
            }
        }

        public override bool OnNavigateBack()
        {
            if (ShouldShowCancelNote())
            {
                // The confirmation is shown through the back handler, and false is returned so
                // this navigation does not go ahead by itself.
                OnBackButtonPressed();
                return false;
            }
            return true;
        }

        public override bool ShouldShowHomeNavigationNote()
        {
            return ShouldShowCancelNote();
        }

        public override async void ShowHomeNavigationNote()
        {
            if (await DisplayAlert(AppResources.CHANGE_PASSWORD, AppResources.WARNING_CANCEL_CHANGE_PASSWORD, AppResources.YES, AppResources.NO))
            {
                NavigateToHome();
            }
        }
    }
}
