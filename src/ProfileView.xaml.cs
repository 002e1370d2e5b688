/*
 * Shows the user profile through a view model that reloads its data every time the page appears,
 * and opens the edit page with a copy of the user.
 */
using System;

using Xamarin.Forms;


namespace Rendator
{
	public partial class ProfileView : BaseView
	{


		ProfileViewModel viewModel;

		public ProfileView()
		{
			viewModel = new ProfileViewModel();
			BindingContext = viewModel;

			InitializeComponent();
		}


		public async void OnEditClick(object sender, EventArgs e)
		{
			await AwaitedPush(new ProfileEditView(viewModel.User.Copy()), sender as Button);
		}



		protected override async void OnAppearing()
		{
			base.OnAppearing();
		
			await viewModel.GetData();
			
		}

	}
}
