/*
 * Sends a password-reset request for the entered email. The button handler checks the field,
 * disables it and shows a loader while the view model sends the request. It then shows an error
 * dialog, or a sent dialog followed by closing the page.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
	public partial class ForgotPasswordView : BaseView
	{
		ForgotPasswordViewModel forgotPasswordViewModel = new ForgotPasswordViewModel();
		public ForgotPasswordView()
		{
			InitializeComponent ();
			ShowNavigationBar (true);
			BindingContext = forgotPasswordViewModel;
		}

		async void OnForgetPasswordButtonClick (object sender, EventArgs e)
		{
			// A field in error, or one disabled while a request is pending, turns repeated taps
			// into no-ops.
			if (Email.IsError || !Email.IsEnable) {
				return;
			}

			// Stays disabled for the rest of this page once the request is sent, since the page
			// closes at the end; a failed request enables it again.
			Email.IsEnable = false;
			ShowLoader ();
			bool isSent = await forgotPasswordViewModel.ProcessForgetPassword ();
			HideLoader ();
			if (!isSent) {
				Email.IsEnable = true;
				await DialogUtils.instance ().showDialog (Rendator.Resources.AppResources.MODAL_TITLE_ERROR,
					Rendator.Resources.AppResources.ERROR_DEFAULT);
				return;
			}
			// Clears the bound email only after a successful send.
			forgotPasswordViewModel.Email = string.Empty;

			await DialogUtils.instance ().showDialog (Rendator.Resources.AppResources.MODAL_TITLE_EMAIL_SENT,
				string.Format (Rendator.Resources.AppResources.MODAL_MESSAGE_EMAIL_SENT, Email));
			
			OnCancelButtonClick (null, null);
		}

		void ClearAllErrorMessages()
		{
			Email.LabelText = string.Empty;
			Email.UnderlineErrorMessage = ColorUtils.ToColor("#787a7c");
		}

		void ClearForgotPasswordForm()
		{
			ClearAllErrorMessages ();
			Email.Text = string.Empty;
		}

		void OnCancelButtonClick (object sender, EventArgs e)
		{
			// The pop is posted to the main thread.
			Device.BeginInvokeOnMainThread (async () => {
				await AwaitedPop();
			});
		}
	}
}
