/*
 * Acts as the application root: at start-up it picks the first page based on whether an access
 * token is stored, then swaps MainPage as the user moves between login, walkthrough and the main
 * page. Shared state lives in static members (the current app, logged-in user, selected item,
 * theme and last push notification), so other code reaches it through App. One progress dialog is
 * fetched lazily from the dependency service and reused for every show and hide. Push notification
 * events are relayed to subscribers through MessagingCenter under fixed message names.
 */
using System;
using Xamarin.Forms;
using Rendator;
using Rendator.Resources;

namespace  Rendator
{
public class App : Application
{
    public static Boolean testMode = false;
    public static bool IsAppLauncedFromPushNotifation = false;
    public static Message notification = null;
    TPNavigationPage appNavigation;
    IProgressDialog progressDialog;
    public static Theme Theme;
    public static Enum.ThemeType ThemeType;

    public App ()
	{
        this.Log("Rendator.App.App()");
        // CurrentApp is assigned before any page is built, so pages created further down can
        // already reach this instance.
        CurrentApp = this;

        if (testMode)
        {
            // In test mode the login view becomes the root page directly, without the navigation
            // wrapper ShowLoginScreen adds, so appNavigation stays unset.
            this.MainPage = new LoginView();
        }
        else
        {
            // Skip login screen if token is available
            string token = DeviceUtils.GetString("66DHQXHk64vaPS4U");
            if (!string.IsNullOrEmpty(token))
            {
                // A stored token is treated as a returning user, so the default argument goes
                // straight to MainPage rather than the walkthrough.
                this.OnLoginSuccess();
            }
            else
            {
                this.ShowLoginScreen();
            }
        }
	}

    /// <summary>
    /// Maps the enum to a theme instance; a value matching none of the three branches leaves
    /// App.Theme as it was, while ThemeType is still updated.
    /// </summary>
    public static void InitializeTheme(Enum.ThemeType theme)
    {
        if (theme == Enum.ThemeType.Rendator)
        {
            App.Theme = new RendatorTheme();
        }
        else if (theme == Enum.ThemeType.Ellazo)
        {
            App.Theme = new EllazoTheme();
        }
        else if (theme == Enum.ThemeType.Torronix)
        {
            App.Theme = new TorronixTheme();
        }
        App.ThemeType = theme;
    }

	public static App CurrentApp { get; set; }

	public static User LoggedInUser { get; set; }

    /// <summary>
    /// Reads the same stored token key the constructor checks, on every access, so it reflects
    /// tokens saved or cleared after start-up.
    /// </summary>
    public bool IsAccessTokenAvailable
    {
        get
        {
            string token = DeviceUtils.GetString("66DHQXHk64vaPS4U");
            return !string.IsNullOrEmpty(token); 
        }
    }

	/// <summary>
	/// Checks the stored logging flag on each access and returns the real log store when it is set,
	/// otherwise a no-op store, so callers can call Insert without checking first.
	/// </summary>
	public static ILogDb Logger
	{ 
		get 
		{
			var isLoggingEnabled = DeviceUtils.getBoolean("FHcR46A5kYWssFDd");
			if (isLoggingEnabled) {
				return LogDb.Instance;
			}
			return LogDbNOOP.Instance;
			} 
	}


    public static Item selectedItem  { get; set; }

	public void ShowLoginScreen ()
	{
        // The login page is wrapped in a navigation page and kept in appNavigation, which
        // ShowForgotPassword later pushes onto.
        this.appNavigation = this.GetNavigationPage(new LoginView());
        this.MainPage = this.appNavigation;
	}

    public void OnLoginSuccess(bool HasUserLoggedInBefore = true)
	{
        // show walkthrough only for new users
        if (!HasUserLoggedInBefore)
        {
            // First-time users get the walkthrough inside a fresh navigation page; the page field
            // is not assigned on this path.
            var navigationPage = new TPNavigationPage();
            navigationPage.PushAsync(new WalkThroughView(false));
            this.MainPage = navigationPage;
        }
        else
        {
            // The new main page is kept in the page field so showMainPage can restore this same
            // instance later.
            page = new MainPage();
            this.MainPage = page;
        }
	}

    MainPage page ; 

    public void showMainPage()
    {
        this.MainPage = page;
    }

    public void ShowWalkThroughView()
	{
        this.MainPage = new WalkThroughView(false);
	}

    public void ShowForgotPassword()
	{
        // Pushes onto the navigation stack created by ShowLoginScreen, so it depends on that
        // method having run first.
        appNavigation.PushAsync(new ForgotPasswordView());
	}

    public void ShowLoader()
	{
		this.CreateProgressDialogIfNotExists ();
		this.progressDialog.Show ();
	}

    public void ShowLoader( string message)
    {
        this.CreateProgressDialogIfNotExists();
        this.progressDialog.Show(message);
    }


    public void HideLoader()
	{
		// Ensuring the dialog exists keeps Dismiss from running on null when HideLoader is called
		// before any ShowLoader.
		this.CreateProgressDialogIfNotExists ();
		this.progressDialog.Dismiss ();
	}	

	protected override void OnStart ()
	{
	}

	protected override void OnSleep ()
	{
	}

	protected override void OnResume ()
	{
	}
		

	/// <summary>
	/// Fetches the platform dialog once from the dependency service and caches it, so every show
	/// and dismiss targets the same instance.
	/// </summary>
	private void CreateProgressDialogIfNotExists()
	{
		if (this.progressDialog == null) {
			this.progressDialog = DependencyService.Get<IProgressDialog> ();
		}
	}
		

	private TPNavigationPage GetNavigationPage(Page view)
	{
		// The view is pushed as the stack's root before the page is returned, and the bar text is
		// set to white.
		var navigationPage = new TPNavigationPage ();
		navigationPage.PushAsync (view);
		navigationPage.BarTextColor = Color.White;

		return navigationPage;
	}

	// deprecated
	private NavigationPage GetLoginViewNavigation()
	{
		var loginView = this.GetNavigationPage (new LoginView ());
		loginView.Title = AppResources.LOGIN;
		loginView.Icon = "icon_login.png";
		return loginView;
	}
		

	/// <summary>
	/// Gets the registration view navigation.
	/// </summary>
	/// <returns>The registration view navigation.</returns>
	// deprecated
	private NavigationPage GetRegistrationViewNavigation()
	{
		var registrationView = this.GetNavigationPage (new RegistrationView ());
		registrationView.Title = AppResources.REGISTRATION;
		registrationView.Icon = "icon_registration.png";
		return registrationView;
	}
		
	/// <summary>
	/// Log the specified methodName.
	/// </summary>
	/// <param name="methodName">Method name.</param>
	private void Log(string methodName)
	{
		// Builds an entry from the method name, this object's full type name and the current UTC
		// time in the sortable "s" format, then inserts it into whichever store Logger returns at
		// that moment.
		var logger = Logger;
		var log = new Log
		{
			Method = methodName,
			ClassName = this.GetType().FullName,
			CreatedAtUtc = DateTime.UtcNow.ToString("s")
		};
		logger.Insert (log);
	}

    public void HandlePushNotificationNavigation()
    {
        // Publishes the static notification under "push_navigate"; subscribers registered for that
        // name with sender type App receive it.
        MessagingCenter.Send<App, Message>(this, "push_navigate", notification);
    }

    public void UpdatePushNotificationToken()
    {
        MessagingCenter.Send<App>(this, "push_token");
    }

    public void UpdatePushNotificationCount()
    {
        // Sends the same static notification, this time under "push_counter".
        MessagingCenter.Send<App, Message>(this, "push_counter", notification);
    }

    public void UpdateiOSApplicationBadgeCount(int count)
    {
        // The badge message goes out only on iOS; on other platforms the count is dropped.
        if(Device.OS == TargetPlatform.iOS)
        {
            MessagingCenter.Send<App, int>(this, "push_notification_ios_badge", count);
        }
    }
}
}
