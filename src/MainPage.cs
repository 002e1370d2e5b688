/*
 * Builds the side menu from a fixed list of entries, shows the dashboard first, and swaps the
 * detail page when an entry is tapped. Taps go through OnMenuItemSelected, which lets the page on
 * screen stop the move, treats the entry without a target type as log out, and otherwise calls
 * ShowPage. ShowPage builds a fresh navigation page and page instance for each type except the
 * dashboard, whose navigation page is kept after its first build and reused. Two MessagingCenter
 * subscriptions act on shared state: a push navigation brings the kept dashboard forward, and an
 * unread count rewrites the messages entry's title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// The app after login: the menu, and the chosen page in a navigation page beside it.
    /// </summary>
    public class MainPage : MasterDetailPage
    {
        /// <summary>
        /// The entries ShowPage walks to mark the selected one.
        /// </summary>
        readonly ObservableCollection<MasterPageItem> menuItems;
        /// <summary>
        /// Held apart from the list so the unread count handler can rewrite its title.
        /// </summary>
        readonly MasterPageItem messagesItem;
        /// <summary>
        /// Null until ShowPage first builds the dashboard; from then on that same navigation page
        /// is reused.
        /// </summary>
        TPNavigationPage dashboardPage;

        public MainPage()
        {
            messagesItem = new MasterPageItem { Title = AppResources.MESSAGES, IconSource = "message_icon.png", TargetType = typeof(MessagesView) };
            menuItems = new ObservableCollection<MasterPageItem>
            {
                new MasterPageItem { Title = AppResources.DASHBOARD, IconSource = "home_icon.png", TargetType = typeof(DashboardView) },
                messagesItem,
                new MasterPageItem { Title = AppResources.ALERTS, IconSource = "artwork_icon.png", TargetType = typeof(AlertsView) },
                new MasterPageItem { Title = AppResources.EVENTS, IconSource = "calander_icon.png", TargetType = typeof(EventsView) },
                new MasterPageItem { Title = AppResources.PROVIDER_SEARCH, IconSource = "search_icon.png", TargetType = typeof(ProviderSearchFilterView) },
                new MasterPageItem { Title = AppResources.PROFILE, IconSource = "profile_icon.png", TargetType = typeof(ProfileView) },
                new MasterPageItem { Title = AppResources.SETTINGS, IconSource = "settings_icon.png", TargetType = typeof(SettingsView) },
                new MasterPageItem { Title = AppResources.ABOUT_AND_HELP, IconSource = "about_icon.png", TargetType = typeof(AboutAndHelpView) },
                new MasterPageItem { Title = AppResources.LOG_OUT, IconSource = "logout_icon.png" }
            };

            var menu = new ListView
            {
                ItemsSource = menuItems,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new ImageCell();
                    cell.SetBinding(TextCell.TextProperty, "Title");
                    cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                    return cell;
                })
            };
            // The tapped entry is cast to MasterPageItem and handed on; every entry in the list is
            // of that type.
            menu.ItemTapped += (sender, e) => OnMenuItemSelected((MasterPageItem)e.Item);

            // Falls back to the DASHBOARD text when Theme.ThemeTitle is null.
            Master = new ContentPage
            {
                Title = Theme.ThemeTitle ?? AppResources.DASHBOARD,
                Icon = "hamburger_icon.png",
                Content = menu
            };
            // Showing the dashboard first also sets dashboardPage, so later returns reuse it.
            ShowPage(typeof(DashboardView));

            // The one dashboard opens a tapped push, so it is brought on screen first.
            MessagingCenter.Subscribe<App, Message>(this, "push_navigate", (sender, notification) =>
            {
                // Skipped when the kept dashboard is already the detail; otherwise ShowPage pops
                // it to its root before showing it.
                if (Detail != dashboardPage)
                    ShowPage(typeof(DashboardView));
            });
            MessagingCenter.Subscribe<DashboardViewModel, UnReadMessages>(this, "ShouldUpdateMessagesIcon", (sender, unread) =>
            {
                // With a count of 3 the title becomes the MESSAGES text followed by " (3)"; a
                // count of zero or less restores the plain text.
                messagesItem.Title = unread.TotalUnReadCount > 0
                    ? string.Format("{0} ({1})", AppResources.MESSAGES, unread.TotalUnReadCount)
                    : AppResources.MESSAGES;
            });
        }

        /// <summary>
        /// A page with unsaved input asks first; its answer then leads home.
        /// </summary>
        void OnMenuItemSelected(MasterPageItem item)
        {
            // The menu closes before any branch, even when the move is stopped.
            IsPresented = false;
            // Null when the detail is not a navigation page or its current page is not a BaseView;
            // then neither the note nor the log out call happens.
            var currentPage = (Detail as NavigationPage)?.CurrentPage as BaseView;
            if (currentPage != null && currentPage.ShouldShowHomeNavigationNote())
            {
                currentPage.ShowHomeNavigationNote();
                return;
            }
            // Only the log out entry is built without a TargetType.
            if (item.TargetType == null)
            {
                // Log out is left to the page on screen.
                currentPage?.OnLogOut();
                return;
            }
            ShowPage(item.TargetType);
        }

        /// <summary>
        /// Shows a new page of the type as the detail, and marks its menu entry. The dashboard is
        /// made once; it comes back at its root and refreshes its counts.
        /// </summary>
        public void ShowPage(Type pageType)
        {
            // An entry is marked only when its TargetType equals pageType, so the log out entry,
            // with a null type, is never marked.
            foreach (var menuItem in menuItems)
            {
                menuItem.IsSelected = menuItem.TargetType == pageType;
            }
            // Second and later visits to the dashboard take this branch.
            if (pageType == typeof(DashboardView) && dashboardPage != null)
            {
                // The pop runs without animation so the dashboard comes back at its root.
                dashboardPage.PopToRootAsync(false);
                // The static flag is raised on each return to the kept dashboard.
                DashboardView.isDirty = true;
                Detail = dashboardPage;
                IsPresented = false;
                return;
            }
            var navigationPage = new TPNavigationPage();
            // Activator.CreateInstance needs a public parameterless constructor on pageType.
            navigationPage.PushAsync((Page)Activator.CreateInstance(pageType));
            Detail = navigationPage;
            // Only the first dashboard instance is remembered.
            if (pageType == typeof(DashboardView))
                dashboardPage = navigationPage;
            IsPresented = false;
        }
    }
}
