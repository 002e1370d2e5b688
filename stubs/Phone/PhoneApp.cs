// Stands in for the Android head's start (MainActivity.OnCreate and Forms.Init): it sets up
// Xamarin.Forms and the platform services, the server stand-in, and creates and starts the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rendator.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// The running phone: the app on its main loop, the screen, and the server stand-in when the
    /// phone started one. The program and the tests start the app through Start.
    /// </summary>
    public class PhoneApp
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(15);
        static bool startedBefore;

        readonly Action<string> output;
        readonly List<string> transcript = new List<string>();
        readonly RefreshTokenTask refreshTokenTask = new RefreshTokenTask();

        PhoneApp(string dataFolder, Action<string> output)
        {
            DataFolder = dataFolder;
            this.output = output;
            Loop = new MainLoop();
        }

        public MainLoop Loop { get; }

        public Screen Screen { get; private set; }

        /// <summary>The server stand-in; null when the phone talks to RENDATOR_API_URL.</summary>
        public StubServer Server { get; private set; }

        public string DataFolder { get; }

        public App App { get; private set; }

        /// <summary>
        /// Starts the phone as the program does: apiUrl null starts the server stand-in on a free
        /// loopback port; dataFolder null is .phone-data in the working folder; theme null is
        /// Rendator. Returns once the app is idle; output receives every printed line.
        /// </summary>
        public static PhoneApp Start(string apiUrl = null, string dataFolder = null, string theme = null, Action<string> output = null)
        {
            dataFolder = Path.GetFullPath(string.IsNullOrEmpty(dataFolder) ? ".phone-data" : dataFolder);
            Directory.CreateDirectory(dataFolder);
            var phone = new PhoneApp(dataFolder, output);
            if (string.IsNullOrEmpty(apiUrl))
            {
                phone.Server = StubServer.Start("http://127.0.0.1:0/", Path.Combine(dataFolder, "tokens.json"));
                apiUrl = phone.Server.Url;
            }
            var themeType = (Enum.ThemeType)System.Enum.Parse(typeof(Enum.ThemeType), string.IsNullOrEmpty(theme) ? "Rendator" : theme, true);
            phone.Loop.Invoke(() => phone.Boot(apiUrl.TrimEnd('/') + "/", themeType));
            phone.WaitIdle();
            return phone;
        }

        /// <summary>
        /// What the head does before and when it loads the app, on the main thread.
        /// </summary>
        bool Boot(string apiUrl, Enum.ThemeType theme)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            if (startedBefore)
            {
                ForgetPreviousStart();
            }
            startedBefore = true;
            Loop.Crashed = error =>
            {
                Print("CRASH " + error.GetType().Name + ": " + error.Message);
                System.Console.Error.WriteLine(error);
            };

            // Forms.Init without a renderer.
            Device.PlatformServices = new PlatformServices(Loop, Print);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            Ticker.SetDefault(null);
            Loop.Animating = () => (Ticker.Default as PhoneTicker)?.IsRunning == true;

            // The platform services the app gets through DependencyService.
            DependencyService.RegisterSingleton<Rendator.Interfaces.ISqlLite>(new SqlLite(DataFolder));
            DependencyService.RegisterSingleton<ISharedPreference>(new SharedPreference(DataFolder));
            DependencyService.RegisterSingleton<IInfoService>(new InfoService());
            DependencyService.RegisterSingleton<IProgressDialog>(new ProgressDialog(Print));
            DependencyService.RegisterSingleton<IAnalyticsManager>(new AnalyticsManager());
            DependencyService.RegisterSingleton<ILocalize>(new Localize());
            DependencyService.RegisterSingleton<IKeyboardInteractions>(new KeyboardInteractions());
            DependencyService.RegisterSingleton<IEmailSender>(new EmailSender(DataFolder, Print));

            DeviceUtils.SetOS("ANDROID");
            DeviceUtils.SetDeviceId("phone-stand-in");
            // The push service's token, as the head stores it when the service hands one out.
            DeviceUtils.SetDeviceToken("phone-stand-in-push-token");
            DeviceUtils.SetScreenWidth(PhoneDeviceInfo.Width);
            DeviceUtils.SetScreenHeight(PhoneDeviceInfo.Height);
            App.InitializeTheme(theme);
            refreshTokenTask.Subscribe();
            Constant.API_URL = apiUrl;

            Screen = new Screen(Print);
            Loop.WaitingForUser = () => Screen.HasOpenAlert;
            Loop.AfterEach = Screen.Update;
            App = new App();
            App.SendStart();
            Screen.Update();
            return true;
        }

        /// <summary>
        /// A phone starts each time as a new process; a second start in this process first drops
        /// what the first left behind: the app's open database and the messages' subscribers.
        /// </summary>
        static void ForgetPreviousStart()
        {
            const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var connection = typeof(SqlLitePortable).GetField("_connection", Static);
            (connection.GetValue(null) as SQLite.SQLiteConnection)?.Close();
            connection.SetValue(null, null);
            typeof(ConfigTable).GetField("_instance", Static).SetValue(null, null);
            typeof(LogDb).GetField("_instance", Static).SetValue(null, null);
            typeof(MessagingCenter).GetMethod("ClearSubscribers", Static).Invoke(null, null);
        }

        void Print(string line)
        {
            lock (transcript)
            {
                transcript.Add(line);
            }
            output?.Invoke(line);
        }

        /// <summary>
        /// Waits until the app is idle; false when it was still busy after 15 seconds.
        /// </summary>
        public bool WaitIdle()
        {
            return Loop.WaitIdle(IdleTimeout);
        }

        /// <summary>Runs the function on the main thread, as app code must run.</summary>
        public T Invoke<T>(Func<T> function)
        {
            return Loop.Invoke(function);
        }

        /// <summary>
        /// Carries out one command line (tap N, type N TEXT, pick N INDEX, back, menu,
        /// alert BUTTON, notify JSON, show), waits until the app is idle and prints the screen.
        /// Returns everything printed meanwhile.
        /// </summary>
        public string Do(string command)
        {
            int start;
            lock (transcript)
            {
                start = transcript.Count;
            }
            command = command.Trim();
            if (command.StartsWith("notify "))
            {
                Loop.Post(() => PushReceiver.Tapped(command.Substring(7)));
            }
            else if (command.Length > 0 && command != "show")
            {
                Loop.Post(() => Screen.Execute(command));
            }
            Show();
            lock (transcript)
            {
                return string.Join(Environment.NewLine, transcript.Skip(start));
            }
        }

        /// <summary>
        /// Prints the visible page once the app is idle. Reading a list's rows may load its next
        /// page, so the page is read again until reading it changes nothing.
        /// </summary>
        public string Show()
        {
            var idle = WaitIdle();
            string screen = null;
            for (var round = 0; round < 10; round++)
            {
                long processed = 0;
                screen = Loop.Invoke(() =>
                {
                    processed = Loop.Processed;
                    return Screen.Render();
                });
                idle = WaitIdle();
                if (Loop.Processed <= processed + 1)
                    break;
            }
            Print(idle ? screen : screen + Environment.NewLine + "(the app is still busy)");
            return screen;
        }

        /// <summary>Stops the token refresh, the main loop and the server stand-in.</summary>
        public void Stop()
        {
            refreshTokenTask.Stop();
            Loop.Stop();
            Server?.Stop();
        }
    }
}
