/*
 * View model for the forgot-password screen: it holds the bound email, sends it to AuthService for
 * a reset, and returns only whether the request succeeded.
 */
using System;
using System.Threading.Tasks;

namespace Rendator
{
	public class ForgotPasswordViewModel : BaseViewModel, IServiceResponse
    {
        string _email;

        public ForgotPasswordViewModel()
        {
        }
        
		public string Email {
			get { return _email; }
			set
			{
				// Ordinal comparison, so notifications are raised only on a real change.
				if (string.Equals(_email, value, StringComparison.Ordinal))
					return;
				_email = value;
				OnPropertyChanged ("Email");
			}
		}    

        public async Task<bool> ProcessForgetPassword()
        {
            // A new AuthService is created for each call, and the response is reduced to its
            // success flag, so error details are not passed back to the caller.
            AuthService authService = new AuthService();
            var response = await authService.ResetPassword(Email, this);
            return response.IsSuccess;
        }

        public void Failure(Error error)
        {
            
        }

        public void Success(BaseEntity entity)
        {
            
        }

        public override string Title
        {
            get
            {
                return Resources.AppResources.FORGOT_PASSWORD;
            }
        }
		
    }
}
