/*
 * Settings page that shows SMS, email, push, color-blind and logging preferences as switches,
 * seeded in the constructor from the logged-in user and from booleans kept in device storage. Most
 * changes are not saved when toggled but when the page disappears: SMS and email differences go to
 * the server through the view model, while push and color preferences are written to device
 * storage. The logging switch is the exception and is stored as soon as it is toggled.
 * IsSettingUpdated is set during OnDisappearing so the push branch skips its own toast when the
 * server update will show one.
 */
using System;
using System.Threading.Tasks;
using Rendator.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Rendator
{
	public partial class SettingsView : BaseView
	{
		SettingsViewModel settingsViewModel = new SettingsViewModel(new SettingsService());
		SettingsModel settingsModel;
		bool IsSettingUpdated;
		public SettingsView()
		{
			InitializeComponent();

			var userInfo = App.LoggedInUser;
			BindingContext = settingsViewModel;
			SMSSwitch.IsToggled = userInfo.SmsAllowed;
			EmailSwitch.IsToggled = userInfo.EmailAllowed;
			PushNotificationSwitch.IsToggled = DeviceUtils.getBoolean("is_push_allowed");
			ColorSwitch.IsToggled = DeviceUtils.getBoolean("color_blind");
			// The chained assignment seeds both the switch and the view model's IsLogging from the
			// same stored value.
			LoggingSwitch.IsToggled = settingsViewModel.IsLogging = DeviceUtils.getBoolean("FHcR46A5kYWssFDd");

			// On iOS only, the password field is hidden and tapping the password label opens the
			// change-password view, as the edit button does.
			Device.OnPlatform(() =>
				{
					Password.IsVisible = false;
					var gesture = new TapGestureRecognizer();
					gesture.Tapped += (sender, e) =>
					{
						OnEditButtonClicked(EditButton, e);
					};
					PasswordLabel.GestureRecognizers.Add(gesture);
					EditButton.Image = "right_arrow";
				});
		}
		void OnLogoutButtonClick(object sender, EventArgs e)
		{
            Device.BeginInvokeOnMainThread(OnLogoutSelection);
		}

		async void OnLogoutSelection()
		{
			bool answer = await DisplayAlert(AppResources.DIALOG_TITLE_LOGOUT, AppResources.DIALOG_MESSAGE_LOGUT, AppResources.YES, AppResources.NO);
			if (answer)
				OnLogOut();


		}

		void OnEditButtonClicked(object sender, EventArgs e)
		{
			OpenChangePasswordView(sender);
		}

		void ColorSwitchToggle(object sender, ToggledEventArgs e)
		{
			// Only a change from the current theme value marks the dashboard as dirty.
			if (Theme.ColorBlindIndex != e.Value)
			{
				DashboardView.isDirty = true;
			}
			Theme.ColorBlindIndex = e.Value;
		}

		void LoggingPreferenceLogging(object sender, ToggledEventArgs e)
		{
			DeviceUtils.setBoolean("FHcR46A5kYWssFDd", e.Value);
			settingsViewModel.IsLogging = e.Value;
		}

		async void OpenChangePasswordView(object sender)
		{
			await Task.Delay(10);
			// The sender is cast to a Button; when the label tap forwards the call, the sender is
			// EditButton.
			await AwaitedPush(new ChangePasswordView(), sender as Button);

		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			var userInfo = App.LoggedInUser;
			// The server is called only if SMS or email differs from the logged-in user's current
			// values.
			if (SMSSwitch.IsToggled != userInfo.SmsAllowed ||
			    EmailSwitch.IsToggled != userInfo.EmailAllowed)
			{
				IsSettingUpdated = true;
				// updateSettings is async void, so it returns at its first await and its toast
				// appears later.
				updateSettings();
			}
			// The push choice is compared with the stored value before that value is overwritten,
			// so an unchanged switch triggers nothing.
			if (PushNotificationSwitch.IsToggled != DeviceUtils.getBoolean("is_push_allowed"))
			{
				DeviceUtils.setBoolean("is_push_allowed", PushNotificationSwitch.IsToggled);
				shouldEnableDisablePush();
				if (!IsSettingUpdated)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						ShowToast(AppResources.SETTINGS_UPDATED);
					});
				}
			}
			// The color preference is saved and applied on every exit, whether or not it changed.
			DeviceUtils.setBoolean("color_blind", ColorSwitch.IsToggled);
			Theme.ColorBlindIndex = ColorSwitch.IsToggled;
			settingsViewModel.IsBusy = false;
			IsSettingUpdated = false;
		}

        async void updateSettings()
        {
            // The boolean returned by the view model selects the success toast or the error toast.
            bool isResponseOk = await settingsViewModel.UpdateSettings(viewToModel());
            if (isResponseOk)
                ShowToast(AppResources.SETTINGS_UPDATED);
            else
                ShowToast(AppResources.ERROR_SETTINGS_UPDATED);
        }

		void shouldEnableDisablePush()
		{
			if (!PushNotificationSwitch.IsToggled)
			{
				shouldDisablePushNotification();
			}
			else
			{
				shouldEnablePushNotification();
			}
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		SettingsModel viewToModel()
		{
			// Only the two server-side preferences are copied into a new model.
			settingsModel = new SettingsModel();
			settingsModel.SmsAllowed = SMSSwitch.IsToggled;
			settingsModel.EmailAllowed = EmailSwitch.IsToggled;
			return settingsModel;
		}
		void OnSendLogsClicked(object sender, EventArgs e)
		{
			var emailServ = DependencyService.Get<IEmailSender>();
			emailServ.Send();
		}
	}

}
