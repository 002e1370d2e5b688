// Stand-in for the Rg.Plugins.Popup package, which the registry does not serve: only the members the
// app calls. A popup is shown as a modal page through Xamarin.Forms navigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Whether a tap outside the popup's content closes it.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        /// <summary>
        /// Closes the popup on top of the app's modal stack.
        /// </summary>
        public static Task PopAsync(bool animate = true)
        {
            return Application.Current.MainPage.Navigation.PopModalAsync(animate);
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return navigation.PushModalAsync(page, animate);
        }
    }
}
