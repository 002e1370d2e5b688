using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rendator.Phone;
using Xunit;

namespace Rendator.Tests
{
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// Base of the tests: each test starts the phone stand-in as the program does, on its own data
    /// folder and its own server stand-in on a free loopback port, and drives the app's screen.
    /// The app's state is static, so these tests run one at a time.
    /// </summary>
    [Collection("App")]
    public abstract class AppTest : IDisposable
    {
        protected const string User = "dana.whitfield@glfreight.example";
        protected const string Password = "Dispatch2026!";

        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "rendator-tests", Guid.NewGuid().ToString("N"));
        protected PhoneApp Phone;
        protected string Screen;

        protected PhoneApp Start()
        {
            Phone?.Stop();
            Phone = PhoneApp.Start(dataFolder: DataFolder);
            Screen = Phone.Show();
            return Phone;
        }

        /// <summary>
        /// Starts the phone and logs in; the tutorial of a first login is skipped.
        /// </summary>
        protected string LogIn(string user = User, string password = Password)
        {
            Start();
            Do("type " + Number("entry", "(Username)") + " " + user);
            Do("type " + Number("entry", "(Password)") + " " + password);
            Tap("button", "Login");
            if (Screen.Contains("== App Tutorial =="))
            {
                Tap("button", "SKIP");
            }
            return Screen;
        }

        /// <summary>
        /// Runs a screen command and keeps what it printed: toasts, alerts and the screen.
        /// </summary>
        protected string Do(string command)
        {
            Screen = Phone.Do(command);
            return Screen;
        }

        protected string Tap(string kind, string text)
        {
            return Do("tap " + Number(kind, text));
        }

        /// <summary>Opens the main menu and chooses the entry.</summary>
        protected string OpenMenu(string entry)
        {
            Do("menu");
            return Tap("row", entry);
        }

        /// <summary>
        /// The number of the first element of the kind whose line contains the text.
        /// </summary>
        protected int Number(string kind, string text)
        {
            var match = Regex.Matches(Screen, @"\[(\d+)\] " + kind + " (.*)").Cast<Match>()
                .FirstOrDefault(m => m.Groups[2].Value.Contains(text));
            Assert.True(match != null, "no " + kind + " \"" + text + "\" on the screen:\n" + Screen);
            return int.Parse(match.Groups[1].Value);
        }

        /// <summary>Runs app code on the app's main thread.</summary>
        protected T OnMain<T>(Func<T> function)
        {
            return Phone.Invoke(function);
        }

        public void Dispose()
        {
            Phone?.Stop();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
