using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The jobs of messages, alerts and events, search, profile, settings and about &amp; help,
    /// from the phone's screen, against the server stand-in.
    /// </summary>
    public class AccountJobsTests : AppTest
    {
        /// <summary>
        /// Listener handed to every service call these tests make outside the app's pages.
        /// </summary>
        readonly IServiceResponse listener = new RefreshTokenService();

        /// <summary>
        /// Reads page 1 of the scope and picks the message with that id, or null if it is not on
        /// that page; because the continuation reads t.Result, a failed fetch makes the returned
        /// task fail too.
        /// </summary>
        Task<Message> ServerMessage(string scope, string id) =>
            new NotificationService().GetAllMessages(listener, 1, scope).ContinueWith(t => t.Result.Data.Messages.FirstOrDefault(m => m.MessageId == id));

        /// <summary>
        /// Runs on the main thread and assumes the logged-in layout: a MasterDetailPage whose
        /// Detail is a NavigationPage; any other layout throws on the casts.
        /// </summary>
        Page CurrentPage() =>
            OnMain(() => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage);

        /// <summary>Taps the switch on the line after the label.</summary>
        void Toggle(string label)
        {
            // IndexOf needs a line exactly equal to the label. The next line holds the switch,
            // such as "[3] switch off": cutting at ']' gives "[3", and trimming '[' leaves "3", so
            // the command becomes "tap 3".
            var lines = Screen.Split('\n').ToList();
            Do("tap " + lines[lines.IndexOf(label) + 1].Split(']')[0].TrimStart('['));
        }

        [Fact]
        public async Task TappedMessageIsReadOnTheServerOpensItsTargetAndLowersTheCount()
        {
            LogIn();
            // The menu shows the unread count in the entry text, eight before any message is
            // opened.
            OpenMenu("Messages (8)");
            Tap("row", "Estimate of $415.20");
            Assert.Contains("== Estimate ==", Screen);
            Assert.Contains("#100234", Screen);
            Do("back");
            // After going back, the list line of the tapped message ends in its read status.
            Assert.EndsWith("| read", Screen.Split('\n').Single(line => line.Contains("$415.20")));
            // The read mark must also reach the server, not just the local list.
            Assert.Equal("read", (await ServerMessage("message", "5003")).Status);
            Do("menu");
            // Reopening the menu recounts unread messages, one fewer than before.
            Assert.Contains("row Messages (7)", Screen);
        }

        [Fact]
        public void AlertsAndEventsOpenTheAssetCaseOrServiceRequestTheyPointAt()
        {
            LogIn();
            OpenMenu("Alerts");
            Tap("row", "Engine overheating");
            Assert.Contains("== Asset Overview ==", Screen);
            Assert.Contains("#4108", Screen);
            Do("back");
            Tap("row", "Past due ETR");
            Assert.Contains("== Case Overview ==", Screen);
            Assert.Contains("#100232", Screen);

            // Events are opened straight from the case overview, so the menu is reachable from a
            // pushed page.
            OpenMenu("Events");
            Tap("row", "Service request received");
            Assert.Contains("== Service Request Overview ==", Screen);
            Assert.Contains("#6001", Screen);
        }

        [Fact]
        public async Task DeletedAlertsLeaveTheServerAndTheListUntilNoneFoundShows()
        {
            LogIn();
            OpenMenu("Alerts");
            // Each pass taps the first Delete left on the screen. The success alert must be
            // dismissed before the next screen lists the remaining actions, so the loop ends when
            // no Delete is shown.
            while (Screen.Contains("action Delete"))
            {
                Tap("action", "Delete");
                Assert.Contains("Message deleted successfully.", Screen);
                Do("alert OK");
            }
            Assert.Contains("No Alerts found.", Screen);
            // The server's alert scope must be empty too, not just the screen.
            Assert.Empty((await new NotificationService().GetAllMessages(listener, 1, "alert")).Data.Messages);
            // Deleting alerts leaves the message scope alone: message 5003 is still there.
            Assert.NotNull(await ServerMessage("message", "5003"));
        }

        [Fact]
        public void SearchFindsAssetsByUnitOnTheDashboardAndCasesByVinOnTheirListAndSaysWhenNothingMatches()
        {
            LogIn();
            Tap("tool", "Search");
            // An empty text matches any line, so Number picks the first search element on the
            // screen.
            Do("type " + Number("search", "") + " 4022");
            Assert.Contains("== Search results ==", Screen);
            Tap("row", "#4022");
            Assert.Contains("== Asset Overview ==", Screen);
            Assert.Contains("1RNDX49X1NK102346", Screen);
            Do("back");
            Do("type " + Number("search", "") + " 9999");
            Assert.Contains("No search results", Screen);
            Do("back");

            Tap("button", "Cases");
            Tap("link", "Total Cases");
            Tap("tool", "Search");
            Tap("button", "VIN");
            Do("type " + Number("search", "") + " 3ELZE15T7PK208812");
            // A VIN search on the case list must leave exactly one case row.
            Assert.Single(Screen.Split('\n'), line => line.Contains("] row Case"));
            Tap("row", "#100232");
            Assert.Contains("== Case Overview ==", Screen);
        }

        [Fact]
        public async Task EditedProfileIsKeptByTheServerAndShownOnTheProfile()
        {
            LogIn();
            OpenMenu("Profile");
            Tap("button", "Edit");
            Do("type " + Number("entry", "(First Name)") + " Danielle");
            Do("type " + Number("entry", "(Last Name)") + " Whitford");
            Do("type " + Number("entry", "(Title)") + " Fleet Director");
            Do("type " + Number("entry", "(Company)") + " GL Freight Co");
            Do("type " + Number("entry", "(Phone number)") + " 312-555-0199");
            Do("type " + Number("entry", "(Email Address)") + " danielle@glfreight.example");
            Tap("button", "Save");
            Assert.Contains("TOAST Your profile has been updated successfully.", Screen);
            // The profile page shows the name on one line, then the job title and company joined
            // by " AT ", then the phone and email under their labels.
            Assert.Contains("Danielle Whitford\nFleet Director AT GL Freight Co\nPhone Number\n312-555-0199\nEmail\ndanielle@glfreight.example", Screen);

            // Reads the saved profile back through the app's ProfileService to check that each
            // edited field reached the server.
            var profile = (await new ProfileService().GetData(listener)).Data;
            Assert.Equal(new[] { "Danielle", "Whitford", "Fleet Director", "GL Freight Co", "312-555-0199", "danielle@glfreight.example" },
                new[] { profile.FirstName, profile.LastName, profile.JobTitle, profile.Company, profile.Phone, profile.Email });
            // Leaving for Settings and coming back makes the profile page load again, so the new
            // name comes from a fresh read.
            OpenMenu("Settings");
            OpenMenu("Profile");
            Assert.Contains("Danielle Whitford", Screen);
        }

        [Fact]
        public void BackAfterEditingOnlyThePhoneAsksBeforeDroppingTheChange()
        {
            LogIn();
            OpenMenu("Profile");
            Tap("button", "Edit");
            // Only one field changes, which is enough for back to ask before dropping it.
            Do("type " + Number("entry", "(Phone number)") + " 312-555-0100");
            Do("back");
            Assert.Contains("ALERT Edit Profile: If you click cancel then the changes will not be saved.", Screen);
        }

        [Fact]
        public async Task InvalidEmailOrEmptyNameShowsItsErrorAndSendsNothing()
        {
            LogIn();
            OpenMenu("Profile");
            Tap("button", "Edit");
            Do("type " + Number("entry", "(Email Address)") + " dana.glfreight");
            Tap("button", "Save");
            // The email check fires before the name is looked at.
            Assert.Contains("Error: Please enter a valid email.", Screen);
            Do("type " + Number("entry", "(Email Address)") + " dana@glfreight.example");
            Do("type " + Number("entry", "(First Name)") + " ");
            Tap("button", "Save");
            Assert.Contains("Error: Please enter first name.", Screen);
            // No loader appears, so no request was started for the invalid form.
            Assert.DoesNotContain("LOADER", Screen);
            // The server still holds the seed email, which equals the login name.
            Assert.Equal(User, (await new ProfileService().GetData(listener)).Data.Email);
        }

        [Fact]
        public async Task SwitchesAreSavedToTheServerAndReadBackOnTheNextVisit()
        {
            LogIn();
            OpenMenu("Settings");
            // The first three switches start as: email on, SMS on, notifications off.
            Assert.Contains("Email\n[1] switch on\nSMS\n[2] switch on\nEnable notification\n[3] switch off", Screen);
            Toggle("Email");
            Toggle("Enable notification");
            // The toast shows only when leaving Settings, so the switches are saved then and not
            // on each tap.
            OpenMenu("Dashboard");
            Assert.Contains("TOAST Your changes are successfully saved!", Screen);
            var profile = (await new ProfileService().GetData(listener)).Data;
            Assert.False(profile.EmailAllowed);
            Assert.True(profile.SmsAllowed);
            // Turning notifications on registers the phone's push token and sets the push status
            // on the server.
            Assert.Equal(new[] { "phone-stand-in-push-token" }, Phone.Server.PushTokens(User));
            Assert.Equal("enable", Phone.Server.PushStatus(User));

            OpenMenu("Settings");
            // The second visit shows the saved values read back: email off, notifications on.
            Assert.Contains("Email\n[1] switch off\nSMS\n[2] switch on\nEnable notification\n[3] switch on", Screen);
            Toggle("Enable notification");
            OpenMenu("Dashboard");
            // Turning notifications off again sets the server status to disable.
            Assert.Equal("disable", Phone.Server.PushStatus(User));
        }

        [Fact]
        public void ColourBlindModeChangesTheStatusColoursOfTheLists()
        {
            LogIn();
            Tap("button", "Cases");
            Tap("link", "Total Cases");
            // Before colour-blind mode, the follow-up icon uses the plain red file name.
            Assert.Contains("File: followup_icon_red\n", Screen);
            // Reads the view model's list on the main thread; an approved estimate is green
            // (#417505) before the mode changes.
            var approved = OnMain(() => ((TotalCasesViewModel)CurrentPage().BindingContext).ListItems.First(c => c.EstimateStatus == "Approved"));
            Assert.Equal(Color.FromHex("#417505"), approved.EstimateStatusColor);

            OpenMenu("Settings");
            Toggle("Colorblind Mode");
            Assert.Contains("Colorblind Mode\n[4] switch on", Screen);
            OpenMenu("Dashboard");
            Tap("button", "Cases");
            Tap("link", "Total Cases");
            // With the mode on, the icon file gains the _blind suffix and approved turns blue
            // (#0072b2).
            Assert.Contains("File: followup_icon_red_blind", Screen);
            approved = OnMain(() => ((TotalCasesViewModel)CurrentPage().BindingContext).ListItems.First(c => c.EstimateStatus == "Approved"));
            Assert.Equal(Color.FromHex("#0072b2"), approved.EstimateStatusColor);
        }

        [Fact]
        public void LoggingRecordsThePagesShownAndSendLogsMailsThem()
        {
            LogIn();
            OpenMenu("Settings");
            // Send log only appears once logging is on.
            Assert.DoesNotContain("Send log", Screen);
            Toggle("Do you want to turn on logging?");
            // Opening Messages after logging is on gives a page to record.
            OpenMenu("Messages");
            OpenMenu("Settings");
            Tap("button", "Send log");
            Assert.Contains("MAIL written to", Screen);
            // The mail is written into this test's data folder as mail.txt.
            var mail = File.ReadAllLines(Path.Combine(DataFolder, "mail.txt"));
            Assert.Contains(mail, line => line.Contains("Rendator.MessagesView,OnAppearing"));
            // The dashboard was shown before logging was turned on, so it must not appear in the
            // log.
            Assert.DoesNotContain(mail, line => line.Contains("DashboardView"));
        }

        [Fact]
        public void ChangePasswordRefusesAWrongOrUnmatchedOneAndTheNewOneLogsIn()
        {
            LogIn();
            OpenMenu("Settings");
            Tap("button", "Edit");
            Do("type " + Number("entry", "(Current Password)") + " Wrong2026!");
            Do("type " + Number("entry", "(New Password)") + " Newpass2026!");
            Do("type " + Number("entry", "(Confirm Password)") + " Other2026!");
            Tap("button", "Save");
            // The mismatch between the new and confirm passwords is reported first, even though
            // the current password is also wrong.
            Assert.Contains("Error: Passwords don't match.", Screen);
            Do("type " + Number("entry", "(Confirm Password)") + " Newpass2026!");
            Tap("button", "Save");
            // Once the new passwords match, the wrong current password is reported in an alert,
            // not inline.
            Assert.Contains("ALERT Change Password: Error: Please enter old password.", Screen);
            Do("alert OK");
            Do("type " + Number("entry", "(Current Password)") + " " + Password);
            Tap("button", "Save");
            Assert.Contains("TOAST Password changed successfully.", Screen);

            Tap("button", "Logout");
            Do("alert Yes");
            Assert.Contains("== Login ==", Screen);
            Assert.DoesNotContain("ALERT", Screen);
            // The old password must now leave the login page showing, and the new one must reach
            // the dashboard; Tap returns the screen after the login attempt.
            foreach (var (password, page) in new[] { (Password, "== Login =="), ("Newpass2026!", "== Dashboard ==") })
            {
                Do("type " + Number("entry", "(Username)") + " " + User);
                Do("type " + Number("entry", "(Password)") + " " + password);
                Assert.Contains(page, Tap("button", "Login"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensTheLinksOfTheTheme()
        {
            // Starts the phone directly with a theme, so the login steps of LogIn are repeated by
            // hand here.
            Phone = Rendator.Phone.PhoneApp.Start(dataFolder: DataFolder, theme: "Ellazo");
            Screen = Phone.Show();
            Do("type " + Number("entry", "(Username)") + " " + User);
            Do("type " + Number("entry", "(Password)") + " " + Password);
            Tap("button", "Login");
            // SKIP is tapped without checking, so a fresh data folder must always show the
            // tutorial on first login.
            Tap("button", "SKIP");
            OpenMenu("About");
            Assert.Contains("Version 1.0.0 (1)", Screen);
            // Each link prints the address it opens, taken from the chosen theme.
            Assert.Contains("OPEN URL https://support.ellazo.example/android", Tap("link", "Support"));
            Assert.Contains("OPEN URL https://www.vendor.example/resources/product-agreements", Tap("link", "Terms of use"));
            Assert.Contains("OPEN URL http://www.vendor.example/privacy-policy/", Tap("link", "Privacy policy"));
        }
    }
}
