/*
 * Login page bound to a LoginViewModel. Each time it appears it resets the form and the
 * forgot-password guard. The login button checks both entries for errors, shows the app loader
 * while the view model processes the typed credentials, and then hides it. A failed result whose
 * error code is neither 500 nor 599 puts an invalid-credentials message in the password entry's
 * label.
 */
using System;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginView : BaseView, ICustomEntry
	{
		public LoginViewModel loginViewModel = new LoginViewModel();
		/// <summary>
		/// Set on the first forgot-password tap and cleared in OnAppearing, so repeated taps open
		/// the flow only once per visit.
		/// </summary>
		public bool isForgotPasswordTapped;

		public LoginView()
		{
			InitializeComponent();
			Title = Rendator.Resources.AppResources.LOGIN;
			BindingContext = loginViewModel;

			SetupTapGestureRecogizer();

			// Registering as listener lets OnCustomEntryEditingFinish move focus from the user
			// name entry to the password entry.
			UserName.Listener = this;
			LoginButton.Clicked += OnLoginButtonClick;
			// The navigation bar is shown only on Android.
			NavigationPage.SetHasNavigationBar(this, Device.OS == TargetPlatform.Android);
		}

		#region Life Cycle

		protected override void OnAppearing()
		{
			base.OnAppearing();
			NavigationPage.SetTitleIcon(this, null);
			isForgotPasswordTapped = false;
			ClearLoginForm();

			App.CurrentApp.UpdateiOSApplicationBadgeCount(0);
		}

		#endregion

		#region Functions

		private void SetupTapGestureRecogizer()
		{
			var tap = new TapGestureRecognizer();


			tap.Command = new Command(() =>
			{
				if (!isForgotPasswordTapped)
				{
					isForgotPasswordTapped = true;
					OnForgetPasswordButtonClick();
				}
			});
			tap.NumberOfTapsRequired = 1;

			LabelForgetPassword.GestureRecognizers.Add(tap);
		}

		private void OnForgetPasswordButtonClick()
		{
			App.CurrentApp.ShowForgotPassword();
		}
		
		async void OnLoginButtonClick(object sender, EventArgs e)
		{
			if (IsValid())
			{
				App.CurrentApp.ShowLoader();
				// A fresh LoginViewModel carries the typed credentials, and the bound view model
				// performs the login.
				var objectStatus = await loginViewModel.ProcessLogin(new LoginViewModel
				{
					UserName = UserName.Text,
					Password = Password.Text
				});

				if (!objectStatus.IsSuccess &&
					objectStatus.Error.Code != 500 &&
					objectStatus.Error.Code != 599)
				{
					Password.LabelText = Rendator.Resources.AppResources.ERROR_INVALID_USERNAME_AND_PASSWORD;
				}

				App.CurrentApp.HideLoader();
			}
		}

		private bool IsValid()
		{
			return (!UserName.IsError && !Password.IsError);
		}

		private void ClearLoginForm()
		{
			UserName.Text = string.Empty;
			Password.Text = string.Empty;
			UserName.HideErrorMessage();
			Password.HideErrorMessage();
		}

		void OnTermOfUseClick(object sender, EventArgs e)
		{
			OpenUrl("https://www.vendor.example/resources/product-agreements");
		}

		void OnPrivacyPolicyClick(object sender, EventArgs e)
		{
			OpenUrl("http://www.vendor.example/privacy-policy/");
		}

		void OpenUrl(string url)
		{
			Device.OpenUri(new Uri(url));
		}
		#endregion

		#region ICustomEntry implementation

		public void OnCustomEntryEditingFinish(TPEntry entry)
		{
			// The user name entry is recognised by its placeholder, and other entries are ignored.
			if (entry.Placeholder == UserName.Placeholder)
			{
				Password.SetFocus();
			}
		}

		public void OnCustomEntryTextChanged(TPEntry entry)
		{

		}

		#endregion

		#region TopBar implementation

		protected override bool ShouldShowBackButton()
		{
			return false;
		}

		#endregion

	}
}
