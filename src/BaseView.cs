using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Rendator.Resources;
using Xamarin.Forms;

// Every XAML page is compiled at build time, so a XAML error fails the build.
[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace Rendator
{
    /// <summary>
    /// Base of the app's pages: navigation over the page's NavigationPage, the loader and toasts,
    /// the navigation bar, the asset or case menu, and log out.
    /// </summary>
    public class BaseView : ContentPage
    {
        /// <summary>
        /// Whether the menu of the view model's asset or case commands is added to the toolbar.
        /// </summary>
        protected bool shouldAddPageHeaderMenu = true;

        bool isPageHeaderMenuAdded;

        /// <summary>
        /// When set, the navigation bar's back goes through OnNavigateBack.
        /// </summary>
        public bool ShouldOverrideBackButton { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasBackButton(this, ShouldShowBackButton());
            AddPageHeaderMenu();
            App.Logger.Insert(this, "OnAppearing");
        }

        #region Navigation bar

        protected virtual bool ShouldShowBackButton()
        {
            return true;
        }

        /// <summary>
        /// Called on the navigation bar's back while ShouldOverrideBackButton is set; false keeps
        /// the page.
        /// </summary>
        public virtual bool OnNavigateBack()
        {
            return true;
        }

        /// <summary>
        /// True when leaving for the dashboard must first ask, through ShowHomeNavigationNote.
        /// </summary>
        public virtual bool ShouldShowHomeNavigationNote()
        {
            return false;
        }

        public virtual void ShowHomeNavigationNote()
        {
            NavigateToHome();
        }

        protected virtual void setBlankIcon()
        {
            NavigationPage.SetTitleIcon(this, null);
        }

        protected virtual void setMenuIcon()
        {
            NavigationPage.SetTitleIcon(this, Theme.NavigationAppIcon);
        }

        public void ShowNavigationBar(bool show)
        {
            NavigationPage.SetHasNavigationBar(this, show);
        }

        public void hideHamburgerMenu()
        {
            var mainPage = Application.Current.MainPage as MasterDetailPage;
            if (mainPage != null)
            {
                mainPage.IsPresented = false;
            }
        }

        /// <summary>
        /// The asset or case menu of the view model, once, as secondary toolbar items.
        /// </summary>
        void AddPageHeaderMenu()
        {
            if (!shouldAddPageHeaderMenu || isPageHeaderMenuAdded)
            {
                return;
            }
            isPageHeaderMenuAdded = true;
            var assetViewModel = BindingContext as BaseAssetViewModel;
            if (assetViewModel != null)
            {
                AddMenuItem(AppResources.MENU_ITEM_NEW_SERVICE_REQUEST, assetViewModel.NewServiceRequestCommand);
                AddMenuItem(AppResources.MENU_ITEM_ACTIVE_CASES, assetViewModel.ActiveCasesCommand);
                AddMenuItem(AppResources.MENU_ITEM_DIAGNOSTICS, assetViewModel.DiagonsticsCommand);
                AddMenuItem(AppResources.MENU_ITEM_SERVICE_HISTORY, assetViewModel.ServiceHistoryItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_WARRANTY, assetViewModel.WarrantyItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_QR_CODE, assetViewModel.QRCodeItemCommand);
            }
            var caseViewModel = BindingContext as BaseCaseViewModel;
            if (caseViewModel != null)
            {
                AddMenuItem(AppResources.MENU_ITEM_STATUS, caseViewModel.StatusItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_COMPLAINT, caseViewModel.ComplaintItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_ESTIMATE_SLASH_INVOICE, caseViewModel.EstimateItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_NOTES, caseViewModel.NotesItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_SERVICE_PROVIDER, caseViewModel.ServiceProviderItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_DIAGNOSTICS, caseViewModel.DiagonsticsItemCommand);
                AddMenuItem(AppResources.MENU_ITEM_ASSET_OVERVIEW, caseViewModel.AssetOverviewItemCommand);
            }
        }

        void AddMenuItem(string text, System.Windows.Input.ICommand command)
        {
            if (command != null)
            {
                ToolbarItems.Add(new ToolbarItem { Text = text, Order = ToolbarItemOrder.Secondary, Command = command });
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Pushes the page; the sender is disabled until the push is done, so a second tap does
        /// not push twice.
        /// </summary>
        public async Task AwaitedPush(Page page, View sender = null)
        {
            if (sender != null)
            {
                sender.IsEnabled = false;
            }
            await Navigation.PushAsync(page);
            if (sender != null)
            {
                sender.IsEnabled = true;
            }
        }

        public async Task AwaitedPush(Page page, bool animated)
        {
            await Navigation.PushAsync(page, animated);
        }

        public async Task AwaitedPop(View sender = null)
        {
            if (sender != null)
            {
                sender.IsEnabled = false;
            }
            await Navigation.PopAsync();
            if (sender != null)
            {
                sender.IsEnabled = true;
            }
        }

        /// <summary>
        /// Pops back to the nearest page of the type below this one; false, with nothing popped,
        /// when there is none.
        /// </summary>
        public async Task<bool> AwaitedPopToPage(Type pageType, View sender = null)
        {
            var offset = FindPageOffset(pageType);
            if (offset == 0)
            {
                return false;
            }
            var stack = Navigation.NavigationStack.ToList();
            for (int i = stack.Count - offset; i < stack.Count - 1; i++)
            {
                Navigation.RemovePage(stack[i]);
            }
            await AwaitedPop(sender);
            return true;
        }

        public void Push(Page page)
        {
            Navigation.PushAsync(page);
        }

        public void Pop()
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Removes the page that stands offset places below the top of the stack; after a push,
        /// offset 1 is the page that pushed.
        /// </summary>
        public void RemovePageAtOffset(int offset)
        {
            var stack = Navigation.NavigationStack;
            var index = stack.Count - 1 - offset;
            if (index > 0)
            {
                Navigation.RemovePage(stack[index]);
            }
        }

        /// <summary>
        /// How many pages stand above the nearest page of the type; 0 when it is on top or not in
        /// the stack.
        /// </summary>
        public int FindPageOffset(Type pageType)
        {
            var stack = Navigation.NavigationStack;
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (stack[i].GetType() == pageType)
                {
                    return stack.Count - 1 - i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Shows the dashboard: the main page's detail goes back to it.
        /// </summary>
        public void NavigateToHome()
        {
            var mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
            {
                mainPage.ShowPage(typeof(DashboardView));
            }
        }

        #endregion

        #region Feedback

        /// <summary>
        /// A tap on the header scrolls the list back to its first item.
        /// </summary>
        public void AddTapGestureToPageHeader(PageHeader header, ListView list, IEnumerable items)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                var first = items?.Cast<object>().FirstOrDefault();
                if (first != null)
                {
                    list.ScrollTo(first, ScrollToPosition.Start, true);
                }
            };
            header.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// A short message the phone shows over the page.
        /// </summary>
        public void ShowToast(string message)
        {
            MessagingCenter.Send<Page, string>(this, "ShowToast", message);
        }

        public void ShowLoader()
        {
            App.CurrentApp.ShowLoader();
        }

        public void HideLoader()
        {
            App.CurrentApp.HideLoader();
        }

        #endregion

        #region Session

        /// <summary>
        /// Forgets the session (tokens, stored profile, pending push), stops the token refresh and shows
        /// the login screen.
        /// </summary>
        public void OnLogOut()
        {
            DeviceUtils.SetString("66MHRFEj65toVF0C", string.Empty);
            DeviceUtils.SetString("Ysj2jHSenSXhSq6y", string.Empty);
            DeviceUtils.SetString("66DHQXHk64vaPS4U", string.Empty);
            DeviceUtils.SetString("RPqHVwNHvUGX7z5v", string.Empty);
            DeviceUtils.SetString("push_object", string.Empty);
            MessagingCenter.Send(new RefreshTokenService.StopRefreshTokenTaskMessage(), "StopRefreshTokenTaskMessage");
            App.CurrentApp.ShowLoginScreen();
        }

        /// <summary>
        /// Registers the device again, now with push enabled, as "is_push_allowed" says.
        /// </summary>
        public void shouldEnablePushNotification()
        {
            RegisterDevice();
        }

        /// <summary>
        /// Registers the device again, now with push disabled, as "is_push_allowed" says.
        /// </summary>
        public void shouldDisablePushNotification()
        {
            RegisterDevice();
        }

        async void RegisterDevice()
        {
            await new AuthService().UpdateDeviceID(DeviceUtils.GetDeviceToken(), DeviceUtils.GetOS(), BindingContext as IServiceResponse);
        }

        #endregion
    }
}
