/*
 * Builds the about and help page: four tappable elements each get a single-tap recognizer, three
 * of which open a web page in the device browser while the fourth shows the walkthrough modally.
 * The view model is created with the page and becomes the binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class AboutAndHelpView : BaseView
    {
        AboutAndHelpViewModel aboutAndHelpViewModel = new AboutAndHelpViewModel();

        public AboutAndHelpView()
        {
            InitializeComponent();

            this.BindingContext = aboutAndHelpViewModel; 

            TermUse.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OpenUrl("https://www.vendor.example/resources/product-agreements");
                }),
                NumberOfTapsRequired = 1
            });

            PrivacyPolicy.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OpenUrl("http://www.vendor.example/privacy-policy/");
                }),
                NumberOfTapsRequired = 1
            });

            Support.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The support address is read when the tap happens, not when the page is
                    // built.
                    OpenUrl(UtilityHelper.GetSupportURL());
                }),
                NumberOfTapsRequired = 1
            });

            AppTutorial.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {   Device.BeginInvokeOnMainThread(async () =>
                    {
                        if( Navigation.ModalStack.Count == 0)
                        await Navigation.PushModalAsync(new WalkThroughView(true), Device.OS != TargetPlatform.Android);
                    });
                    
                }),
                NumberOfTapsRequired = 1
            });
        }

        /// <summary>
        /// new Uri throws for a malformed or relative address, so callers must pass an absolute
        /// URL.
        /// </summary>
        private void OpenUrl(string url)
        {

            Device.OpenUri(new Uri(url));
  
        }
    }
}
