/*
 * Registration page that takes its title from the app resources and binds to its own
 * RegistrationViewModel; OnAppearing only calls the base implementation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegistrationView : BaseView
	{
		private RegistrationViewModel registrationViewModel = new RegistrationViewModel();

		public RegistrationView()
		{
			InitializeComponent();
			Title = Rendator.Resources.AppResources.REGISTRATION;
			BindingContext = registrationViewModel;
		}

		#region Lifecycle Override Method

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		#endregion
	}
}
