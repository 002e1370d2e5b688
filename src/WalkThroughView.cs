/*
 * Shows a fixed list of slide texts with numbered images, one at a time. The next button steps
 * forward, and on the last slide it finishes, as skip does. Finishing pops the modal page when the
 * tutorial was opened from About & help and otherwise calls the app's login-success handler.
 */
using System.Collections.Generic;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// The app tutorial: a slide for each part of the app, and skip. After a first login it leads
    /// to the main page; opened from About &amp; help it closes back there.
    /// </summary>
    public class WalkThroughView : ContentPage
    {
        readonly bool isOpenedFromAbout;
        readonly List<string> slides = new List<string>
        {
            AppResources.WELCOME.Trim(),
            AppResources.DASHBOARD,
            AppResources.TOTAL_ASSETS,
            AppResources.TOTAL_CASES,
            AppResources.PROVIDER_SEARCH,
            AppResources.MESSAGES
        };
        readonly Label slideLabel;
        readonly Image slideImage;
        readonly Button nextButton;
        int slideIndex;

        public WalkThroughView(bool isOpenedFromAbout)
        {
            this.isOpenedFromAbout = isOpenedFromAbout;
            Title = AppResources.APP_TUTORIAL;
            NavigationPage.SetHasNavigationBar(this, false);
            slideLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 20 };
            slideImage = new Image { HeightRequest = 300 };
            nextButton = new Button();
            nextButton.Clicked += (sender, e) => OnNext();
            var skipButton = new Button { Text = AppResources.SKIP_TUTORIAL };
            skipButton.Clicked += (sender, e) => Finish();
            Content = new StackLayout
            {
                Padding = 20,
                Children = { slideLabel, slideImage, nextButton, skipButton }
            };
            // Runs last, after the label, image and button exist, since ShowSlide writes to all
            // three.
            ShowSlide(0);
        }

        void ShowSlide(int index)
        {
            slideIndex = index;
            slideLabel.Text = slides[index];
            // Image names are 1-based: slide 0 shows walkthrough_1.png and the sixth slide shows
            // walkthrough_6.png, so a new slide needs a file with the next number.
            slideImage.Source = string.Format("walkthrough_{0}.png", index + 1);
            // The last slide labels the button DONE, which matches OnNext finishing instead of
            // advancing there.
            nextButton.Text = index == slides.Count - 1 ? AppResources.DONE : "›";
        }

        void OnNext()
        {
            if (slideIndex == slides.Count - 1)
            {
                Finish();
            }
            else
            {
                ShowSlide(slideIndex + 1);
            }
        }

        /// <summary>
        /// Is async void and is called from click handlers, which do not await it.
        /// </summary>
        async void Finish()
        {
            if (isOpenedFromAbout)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                App.CurrentApp.OnLoginSuccess();
            }
        }
    }
}
