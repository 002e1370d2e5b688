// Stands in for Xamarin.Forms' Android platform services (what Forms.Init sets up on a phone):
// the main thread, timers, opening links, sizes and colours, with nothing drawn.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// Xamarin.Forms' platform services on the main loop: RuntimePlatform is Android.
    /// </summary>
    public class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        readonly Action<string> print;

        public PlatformServices(MainLoop loop, Action<string> print)
        {
            this.loop = loop;
            this.print = print;
        }

        public bool IsInvokeRequired => !loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Header: return 20;
                case NamedSize.Title: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Images are not drawn here, so nothing is downloaded for them.</summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        /// <summary>Only Application.Properties would use it, and the app keeps nothing there.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The phone stand-in has no isolated storage.");

        /// <summary>The phone would open the browser; here the link is printed.</summary>
        public void OpenUriAction(Uri uri) => print("OPEN URL " + uri);

        /// <summary>Calls back on the main thread after each interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => print("APP CLOSED");

        /// <summary>Nothing is measured: every native view asks for the same small size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }
}
