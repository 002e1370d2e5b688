/*
 * Tests the app's start-up flows through the phone's screen text: login, password reset, tutorial,
 * menu, log out, pushes and session expiry. Restarting on the same DataFolder is how the tests
 * check what the app keeps between runs, such as a kept or forgotten session. One test replaces
 * Phone with an app pointed at an address where nothing answers, to see how a failed request is
 * reported.
 */
using System.IO;
using System.Linq;
using Rendator.Phone;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The jobs of the app's start: login, forgot password, tutorial, the main menu, log out,
    /// push notifications and the session, from the phone's screen.
    /// </summary>
    public class PhoneJobsTests : AppTest
    {
        [Fact]
        public void FirstStartShowsLoginAndARestartKeepsTheSession()
        {
            // A fresh start lands on Login. After logging in, a restart goes straight to the
            // Dashboard.
            Assert.Contains("== Login ==", Start().Show());
            Assert.Contains("== Dashboard ==", LogIn());
            Assert.Contains("== Dashboard ==", Start().Show());
        }

        [Fact]
        public void WrongPasswordShowsTheInvalidCredentialsText()
        {
            LogIn(password: "Wrong2026!");
            Assert.Contains("== Login ==", Screen);
            Assert.Contains("Error: Please enter username and password.", Screen);
        }

        [Fact]
        public void EmptyFieldShowsItsErrorAndSendsNothing()
        {
            Start();
            // Only the password is typed, so the login must be refused before any request is made
            // and no LOADER shows.
            Do("type " + Number("entry", "(Password)") + " " + Password);
            Tap("button", "Login");
            Assert.Contains("Error: Please enter username.", Screen);
            Assert.DoesNotContain("LOADER", Screen);
        }

        [Fact]
        public void ForgotPasswordSendsTheResetRequest()
        {
            Start();
            Tap("link", "Forgot password");
            // The entry's element number is kept for the typing further down.
            var email = Number("entry", "(");
            Tap("button", "Send");
            Assert.Contains("Please enter email.", Screen);
            Do("type " + email + " not-an-email");
            Tap("button", "Send");
            Assert.Contains("Please enter a valid email.", Screen);
            Do("type " + email + " " + User);
            Tap("button", "Send");
            Assert.Contains("ALERT Email Sent", Screen);
            // The server recorded exactly one reset request, for the test user.
            Assert.Equal(new[] { User }, Phone.Server.PasswordResetRequests);
            Do("alert OK");
            Assert.Contains("== Login ==", Screen);

            // A request the server never gets is told as an error, and the page stays.
            Phone.Stop();
            Phone = PhoneApp.Start(apiUrl: "http://127.0.0.1:9/", dataFolder: DataFolder);
            Screen = Phone.Show();
            Tap("link", "Forgot password");
            Do("type " + Number("entry", "(") + " " + User);
            Tap("button", "Send");
            Assert.Contains("ALERT Error: Something went wrong, please try again later.", Screen);
            Assert.DoesNotContain("Email Sent", Screen);
            Do("alert OK");
            // After OK the page stays on Forgot password.
            Assert.Contains("== Forgot password ==", Screen);
        }

        [Fact]
        public void TutorialComesAfterAFirstLoginAndFromAboutAndHelp()
        {
            Start();
            Do("type " + Number("entry", "(Username)") + " " + User);
            Do("type " + Number("entry", "(Password)") + " " + Password);
            Tap("button", "Login");
            // A first login shows the tutorial before the Dashboard, and SKIP ends it.
            Assert.Contains("== App Tutorial ==", Screen);
            Tap("button", "›");
            Tap("button", "SKIP");
            Assert.Contains("== Dashboard ==", Screen);

            OpenMenu("About");
            Tap("link", "App Tutorial");
            Assert.Contains("== App Tutorial ==", Screen);
            // Skipping the tutorial opened from About returns to About, not to the Dashboard.
            Tap("button", "SKIP");
            Assert.Contains("== About ==", Screen);
        }

        [Fact]
        public void EveryMenuEntryOpensItsPage()
        {
            LogIn();
            // Pairs each menu entry with text its page must show. For Provider Search and Profile,
            // other text on the page is checked instead of a title line.
            var pages = new[] { ("Messages", "== Messages =="), ("Alerts", "== Alerts =="), ("Events", "== Events =="), ("Provider Search", "Location"), ("Profile", "Dana Whitfield"), ("Settings", "== Settings =="), ("About", "== About =="), ("Dashboard", "== Dashboard ==") };
            foreach (var (entry, shown) in pages)
            {
                OpenMenu(entry);
                Assert.Contains(shown, Screen);
            }
        }

        [Fact]
        public void LogOutReturnsToLoginAndForgetsTheSession()
        {
            LogIn();
            OpenMenu("Logout");
            Assert.Contains("== Login ==", Screen);
            // Logout also clears the stored session, so a restart shows Login.
            Assert.Contains("== Login ==", Start().Show());
        }

        [Fact]
        public void PushNotificationOpensWhatItPointsAt()
        {
            LogIn();
            OpenMenu("Dashboard");
            // Pairs each navigateTo value with the page it must open. A service_request push opens
            // the case overview.
            var screens = new[] { ("case", "== Case Overview =="), ("asset", "== Asset Overview =="), ("note", "== Note =="), ("estimate", "== Estimate =="), ("service_request", "== Case Overview ==") };
            foreach (var (navigateTo, page) in screens)
            {
                OpenMenu("Messages");
                // The push arrives while Messages is open, and back must then return to the
                // Dashboard.
                Do("notify {\"id\":\"9001\",\"type\":\"message\",\"title\":\"Push\",\"caseId\":\"100231\",\"assetId\":\"1001\",\"navigateTo\":\"" + navigateTo + "\"}");
                Assert.Contains(page, Screen);
                Do("back");
                Assert.Contains("== Dashboard ==", Screen);
            }
            // A push for another case with no asset id must not crash, must turn the loader off
            // and leaves the Dashboard shown.
            Do("notify {\"id\":\"9002\",\"type\":\"message\",\"title\":\"Push\",\"caseId\":\"100233\",\"navigateTo\":\"note\"}");
            Assert.DoesNotContain("CRASH", Screen);
            Assert.Contains("LOADER off", Screen);
            Assert.Contains("== Dashboard ==", Screen);
        }

        [Fact]
        public void RefusedRefreshShowsSessionExpiredAndLeadsToLogin()
        {
            LogIn();
            Phone.Stop();
            // The app restarts without its token file. The single ALERT line must mention the
            // session, and OK leads to Login.
            File.Delete(Path.Combine(DataFolder, "tokens.json"));
            Start();
            Assert.Contains("ALERT", Screen);
            Assert.Contains("session", Screen.Split('\n').Single(line => line.StartsWith("ALERT")));
            Do("alert OK");
            Assert.Contains("== Login ==", Screen);
        }
    }
}
