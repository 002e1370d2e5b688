/*
 * Popup page whose close handler pops the top popup off the popup navigation stack, run on the
 * main UI thread.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	public partial class BasePopupView : Rg.Plugins.Popup.Pages.PopupPage
	{     
		public BasePopupView()
		{
			InitializeComponent();
		}

      protected async void OnClose(object sender, EventArgs e)
      {
         Device.BeginInvokeOnMainThread(async () =>
         {
            await PopupNavigation.PopAsync();
         });
      }

   }
}
