/*
 * Drives the app's case screens through text commands and checks both the rendered screen text and
 * the server's JSON answers. Most tests start from OpenCases, then tap elements by kind and label
 * and read results from lines such as "[n] row ...", where the bracketed number is the handle a
 * command takes. Top reaches the view model behind the page on top of the detail stack, so a test
 * can run a command that no button on the screen offers. Access to pages and view models goes
 * through OnMain. Api talks to the server directly with its own token, which lets a test seed
 * extra data or confirm what the app sent.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The case jobs from the phone's screen: the case list and map, a request's cancel, the case
    /// pages, the estimate and its PDFs, and the notes, each checked against the server stand-in.
    /// </summary>
    public class CaseJobsTests : AppTest
    {
        /// <summary>
        /// Logs in, opens the Cases dashboard and picks a category. "Total Cases" is tapped as a
        /// link while every other category is tapped as a row, which is why there are two tap
        /// kinds. Returns whatever the final Tap returns.
        /// </summary>
        string OpenCases(string category = "Total Cases")
        {
            LogIn();
            Tap("button", "Cases");
            return category == "Total Cases" ? Tap("link", category) : Tap("row", category);
        }

        /// <summary>The page on top of the detail's navigation stack.</summary>
        T Top<T>() where T : Page
        {
            // The chain of casts throws InvalidCastException if the main page is not a
            // MasterDetailPage whose detail is a NavigationPage, or if the top page is not T, for
            // example before login.
            return OnMain(() => (T)((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage);
        }

        /// <summary>Calls the server stand-in as the seed user and returns its JSON answer.</summary>
        JToken Api(string path, object body = null)
        {
            // A new client is made for each call and disposed at the end, so no token or header
            // carries over from one call to the next.
            using (var http = new HttpClient { BaseAddress = new Uri(Phone.Server.Url) })
            {
                // Serializes the object as a JSON body, posts it and blocks on Result for the
                // response text. The status code is not checked here, so the caller gets whatever
                // body the server sent.
                Func<string, object, string> post = (url, json) => http.PostAsync(url, new StringContent(JObject.FromObject(json).ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
                // Uses the password grant against oauth/token, and the reply's access_token field
                // becomes the bearer token for the real request.
                var token = JObject.Parse(post("oauth/token", new { grant_type = "password", username = User, password = Password }))["access_token"];
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.ToString());
                // With no body the path is fetched with GET, otherwise the body is POSTed. Either
                // answer is parsed as JSON, so it can be an object or an array.
                return JToken.Parse(body == null ? http.GetStringAsync(path).Result : post(path, body));
            }
        }

        /// <summary>Taps the first element whose line matches the pattern after its number.</summary>
        string TapLine(string pattern)
        {
            // The pattern must follow a bracketed number and a space. Group 1 captures that number
            // for the tap command, and the first matching line on the screen wins.
            var match = Regex.Match(Screen, @"\[(\d+)\] " + pattern, RegexOptions.Multiline);
            // On failure the whole screen goes into the message, so the missing element can be
            // seen.
            Assert.True(match.Success, "no " + pattern + " on the screen:\n" + Screen);
            return Do("tap " + match.Groups[1].Value);
        }

        [Fact]
        public void CaseListShowsItsCardsAndPagesAfterARefresh()
        {
            OpenCases();
            // The seeded data gives nine cases. The card for #100231 is a single screen line, so
            // its fields are checked within that line only.
            Assert.Contains("Total Cases | 9", Screen);
            var card = Screen.Split('\n').Single(line => line.Contains("row Case | #100231"));
            Assert.Contains("Unit | #4021", card);
            Assert.Contains("Repair Status | Hold Auth. | Estimate Total | Waiting for approval", card);
            Assert.Contains("button $2450.75", Screen);

            // Twelve new requests through the API bring the server total to 21 (9 + 12). The open
            // list does not show them until the refresh below.
            for (var i = 0; i < 12; i++)
            {
                Api("api/service_requests", new { assetId = "1003", serviceProviderId = "sp-102", reasonForRepair = "INS" });
            }
            // Runs the list's refresh command directly on the view model. The lambda returns true
            // only to give OnMain a result.
            OnMain(() => { ((BaseViewModel)Top<TotalCaseView>().BindingContext).OnRefresh.Execute(null); return true; });
            // The show command re-renders the screen after a command that did not come from a tap.
            Do("show");
            Assert.Contains("Total Cases | 21", Screen);
            // Counting the row lines checks that the list itself holds all 21 entries, not just
            // that the header number changed.
            Assert.Equal(21, Screen.Split('\n').Count(line => line.Contains("] row ")));
        }

        [Fact]
        public void CaseMapStepsThroughItsPinsAndListsAProvidersCases()
        {
            OpenCases();
            Tap("button", "globe_icon");
            // The map starts with six pins.
            Assert.Equal(6, Screen.Split('\n').Count(line => line.Contains("] pin ")));
            // Another run of the pin loading adds no pin twice.
            OnMain(() => { ((TotalCasesMapViewModel)Top<TotalCaseMapView>().BindingContext).AddMorePinsCommand.Execute(null); return true; });
            Do("show");
            Assert.Equal(6, Screen.Split('\n').Count(line => line.Contains("] pin ")));
            // Carriage returns are removed so the check matches across the label's line break
            // whatever line endings the screen uses.
            Assert.Contains("Case\n#100236", Screen.Replace("\r", ""));
            // After > the callout shows an entry that offers Active Cases, and < steps back to
            // case #100236.
            Tap("button", ">");
            Assert.Contains("button Active Cases", Screen);
            Tap("button", "<");
            Assert.Contains("#100236", Screen);
            Tap("pin", "UNIT #100232");
            Assert.Contains("Joliet Diesel & Tire", Screen);

            Tap("pin", "Windy City Truck Center");
            Tap("button", "Active Cases");
            Assert.Contains("Total Cases | 4", Screen);
            // The provider's list holds exactly these four cases.
            Assert.All(new[] { "#100231", "#100233", "#100234", "#4022" }, id => Assert.Contains(id, Screen));

            // A list opened afterwards for a filter shows each case once.
            Do("back");
            // The three backs return to the page with the category rows.
            Do("back");
            Do("back");
            Tap("row", "Downtime > 2 days");
            Assert.Contains("Downtime > 2 days | 3", Screen);
            // The row count equals the header's 3, so no case is listed twice after the earlier
            // provider list was loaded.
            Assert.Equal(3, Screen.Split('\n').Count(line => line.Contains("] row ")));
        }

        [Fact]
        public void CancelledRequestLeavesTheServiceRequests()
        {
            // The Service Requests category starts with two requests.
            OpenCases("Service Requests");
            Assert.Contains("Service Requests | 2", Screen);
            Tap("button", "Cancel Request");
            Assert.Contains("ALERT : Are you sure you want to cancel this request?", Screen);
            Do("alert PROCEED");
            // The one request left is opened at once, as a list of one is.
            Assert.Contains("== Service Request Overview ==", Screen);
            Assert.Contains("#4022", Screen);
            // The server records request 100237 as Canceled.
            Assert.Equal("Canceled", (string)Api("api/service_requests/100237")["requestStatus"]);
            Do("back");
            // Back on the category page the count has dropped to one.
            Assert.Contains("row Service Requests | 1", Screen);
        }

        [Fact]
        public void CancelledRequestsLeaveAProvidersCaseList()
        {
            LogIn();
            // Adds a second request for this provider before the list is opened, so the provider's
            // list starts at two.
            Api("api/service_requests", new { assetId = "1005", serviceProviderId = "sp-104", reasonForRepair = "INS" });
            Tap("button", "Cases");
            Tap("link", "Total Cases");
            Tap("button", "globe_icon");
            Tap("pin", "Naperville Truck & Trailer");
            Tap("button", "Active Cases");
            Assert.Contains("Total Cases | 2", Screen);
            // Cancels both requests and checks the header and the row count after each cancel:
            // first 1, then 0.
            for (var left = 1; left >= 0; left--)
            {
                Tap("button", "Cancel Request");
                Do("alert PROCEED");
                Assert.Contains("Total Cases | " + left, Screen);
                Assert.Equal(left, Screen.Split('\n').Count(line => line.Contains("] row ")));
            }
            // After the last cancel the list must not be left in its busy state.
            Assert.False(OnMain(() => ((BaseViewModel)Top<TotalCaseView>().BindingContext).IsBusy));
            // Tapping the provider label afterwards must not crash, and the Total Cases page stays
            // shown.
            Tap("tap", "Naperville Truck & Trailer");
            Assert.DoesNotContain("CRASH", Screen);
            Assert.Contains("== Total Cases ==", Screen);
        }

        [Fact]
        public void CaseDetailOpensEachPageOfTheCase()
        {
            OpenCases();
            Tap("row", "Case | #100231");
            Assert.Contains("== Case Overview ==", Screen);
            Assert.Contains("DEF warning light, engine derate", Screen);

            // Each "more" link opens one sub page of the case, and back returns to the overview
            // before the next one is opened.
            Tap("more", "STATUS");
            Assert.Contains("Repair Status\nHold Auth.\nDowntime", Screen.Replace("\r", ""));
            Assert.Contains("Follow Up", Screen);
            Do("back");
            Tap("more", "COMPLAINT");
            Assert.Contains("Component\nAftertreatment", Screen.Replace("\r", ""));
            Do("back");
            Tap("more", "SERVICE PROVIDER");
            // The open or closed link text depends on the current time, so the pattern accepts
            // either word.
            TapLine("link (Open|Closed)");
            Assert.Contains("MON", Screen);
            Tap("button", "773-555-0100");
            // Tapping the phone number asks the platform to open a tel: link, which the phone
            // reports as OPEN URL.
            Assert.Contains("OPEN URL tel:773-555-0100", Screen);
            Do("back");
            // The back raises an alert that is answered Yes before the next back.
            Do("alert Yes");
            Do("back");
            Tap("more", "DIAGNOSTICS");
            Assert.Contains("row P2463", Screen);
            Do("back");
            Tap("more", "ASSET OVERVIEW");
            Assert.Contains("== Asset Overview ==", Screen);
            Assert.Contains("1RNDX49X8NK102345", Screen);
        }

        [Fact]
        public void ApprovedAndDeclinedEstimatesChangeTheCaseOnTheServer()
        {
            OpenCases();
            Tap("button", "$2450.75");
            // The first empty editor takes the PO number. Once it holds PO-9001 it can be found by
            // that text, and the comment editor is the element numbered one after it.
            Do("type " + Number("editor", "") + " PO-9001");
            Do("type " + (Number("editor", "PO-9001") + 1) + " Go ahead");
            Tap("button", "Approve");
            Do("alert OK");
            Assert.Contains("Estimate\nApproved", Screen.Replace("\r", ""));
            Assert.DoesNotContain("button Decline", Screen);
            var approved = Api("api/cases/100231");
            // After the approval the server holds the approval status, the PO, the comment, the
            // new repair status and a version of 4.
            Assert.Equal(new[] { "Approved", "PO-9001", "Go ahead", "In Progress", "4" },
                new[] { "approvalStatus", "poNumber", "approvalComment", "repairStatus", "version" }.Select(key => (string)approved[key]));

            Do("back");
            Tap("button", "$415.20");
            // Here the comment goes into the editor one after the first empty one, and the PO is
            // left blank.
            Do("type " + (Number("editor", "") + 1) + " Too expensive");
            Tap("button", "Decline");
            Do("alert OK");
            Assert.Contains("Estimate\nDeclined", Screen.Replace("\r", ""));
            var declined = Api("api/cases/100234");
            // A decline stores its status and comment, and the version becomes 2.
            Assert.Equal(new[] { "Declined", "Too expensive", "2" }, new[] { "approvalStatus", "approvalComment", "version" }.Select(key => (string)declined[key]));
            Do("back");
            // The list card shows the decline after returning.
            Assert.Contains("Repair Status | Estimate Declined | Estimate Total | Declined", Screen);
        }

        [Fact]
        public void PdfButtonsOpenTheirOwnLinkOrShowThePdfError()
        {
            OpenCases();
            Tap("link", "#4021");
            Tap("button", "SERVICE HISTORY");
            Tap("link", "$1875.40");
            Tap("button", "Repair Order");
            // Repair Order and Invoice each open their own document link.
            Assert.Contains("OPEN URL https://docs.example.com/ro/RO-54410.pdf", Screen);
            Tap("button", "Invoice");
            Assert.Contains("OPEN URL https://docs.example.com/invoice/INV-40121.pdf", Screen);

            Do("back");
            Do("back");
            Do("back");
            Tap("button", "$415.20");
            // This estimate has no invoice button, so the command is run on the view model to
            // reach the failing download.
            Assert.DoesNotContain("button Invoice", Screen);
            OnMain(() => { ((EstimateViewModel)Top<EstimateView>().BindingContext).Invoice_PDFClicked.Execute(null); return true; });
            // Do returns the screen text, and the error alert must be in it.
            Assert.Contains("ALERT Error: Error: Pdf download failed, Please try later.", Do("show"));
        }

        [Fact]
        public void OpeningAnUnreadNoteMarksItReadAndReplyAddressesItsSender()
        {
            OpenCases();
            Tap("row", "Case | #100231");
            Tap("more", "NOTES");
            // The case has four notes, and the server counts two of them as unread.
            Assert.Equal(4, Screen.Split('\n').Count(line => line.Contains("] row ")));
            Assert.Equal(2, (int)Api("api/cases/100231")["unreadNotesCount"]);
            // Opening a note that is still unread marks it read on the server, so the unread count
            // drops from 2 to 1.
            Tap("row", "<Raj");
            // In the sender's name the first and last name are joined by a no-break space.
            Assert.Contains("== Note ==\nWindy City Truck Center\nRaj\u00a0Patel", Screen.Replace("\r", ""));
            Assert.Equal(1, (int)Api("api/cases/100231")["unreadNotesCount"]);
            Assert.Equal("read", (string)Api("api/cases/100231/notes").Single(n => n["sender"]["user"]["firstName"].ToString() == "Raj")["status"]);

            Tap("button", "Reply");
            Assert.Contains("== Reply ==", Screen);
            // The reply comes with the sender's group already chosen, holding one recipient, and
            // the group title is shortened on the button.
            Assert.Contains("button Windy Cit...enter (1)", Screen);
            Assert.Contains("row Raj Patel", Screen);
            Do("back");
            Do("alert Yes");
            Do("back");
            // After going back, the notes count is still four, and the view model's unread count
            // matches the server's 1.
            Assert.Contains("tap Note | 4", Screen);
            Assert.Equal(1, OnMain(() => ((NoteViewModel)Top<NotesView>().BindingContext).Case.UnReadNoteCount));
        }

        [Fact]
        public void ComposedNoteGoesToTheChosenRecipientsAndJoinsTheList()
        {
            OpenCases();
            Tap("row", "Case | #100231");
            Tap("more", "NOTES");
            Tap("button", "Add New");
            Assert.Contains("== New Note ==", Screen);
            // The second Add New opens the recipient picker.
            Tap("button", "Add New");
            Tap("row", "Windy City Truck Center");
            // Typing into the entry filters the group's people and hides the others. Clearing the
            // entry brings them back before Select.
            Do("type " + Number("entry", "") + " raj");
            Assert.DoesNotContain("Tom Becker", Screen);
            Do("type " + Number("entry", ""));
            Tap("button", "Select");
            // Select ticks three boxes, and ADD then puts two recipients on the group's button.
            Assert.Equal(3, Screen.Split('\n').Count(line => line.Contains("check [x]")));
            Tap("button", "ADD");
            Assert.Contains("button Windy Cit...enter (2)", Screen);

            Tap("button", "Send");
            // An empty message is refused with a toast, and nothing is sent.
            Assert.Contains("TOAST Note Cannot be empty", Screen);
            Do("type " + Number("editor", "") + " Call me when the sensor is in.");
            Tap("button", "Send");
            Assert.Contains("TOAST Note Sent Successfully", Screen);
            // The sent note joins the list under the sender's name, dated today.
            Assert.Contains("Great Lakes Freight | Today", Screen);
            Assert.Contains("Call me when the sensor is in.", Screen);
            var note = Api("api/cases/100231/notes").Last();
            Assert.Equal("Call me when the sensor is in.", (string)note["message"]);
            Assert.Equal(new[] { "Tom", "Raj" }, note["recipients"].Select(r => (string)r["user"]["firstName"]));
        }

        [Fact]
        public void NoteToSeveralPreselectedGroupsKeepsEachGroupsRecipients()
        {
            OpenCases();
            Tap("row", "Case | #100231");
            Tap("more", "NOTES");
            Tap("button", "Add New");
            OnMain(() =>
            {
                var viewModel = (ComposeNoteViewModel)Top<ComposeNoteView>().BindingContext;
                // Builds one group for each loaded group, holding only that group's first
                // recipient, and passes all of them as preselected.
                viewModel.SetPreSelectedGroups(viewModel.AllGroups.Select(loaded =>
                {
                    var group = new Group { Title = loaded.Title, GroupId = loaded.GroupId };
                    group.AddRecepient(new Recepient { RecepientGroupId = loaded.GroupId, RecepientId = loaded.Recepients[0].RecepientId });
                    return group;
                }).ToList());
                return true;
            });
            Do("show");
            // Opens the first group's picker. The two ADD taps follow, so each group keeps its own
            // recipient.
            Tap("button", "Great Lak");
            Tap("button", "ADD");
            Tap("button", "ADD");
            Do("type " + Number("editor", "") + " Both groups, please.");
            Tap("button", "Send");
            Assert.Contains("TOAST Note Sent Successfully", Screen);
            // The sent note carries exactly one recipient from each group, two in all.
            Assert.Equal(new[] { "Marco", "Tom" }, Api("api/cases/100231/notes").Last()["recipients"].Select(r => (string)r["user"]["firstName"]));
        }

        [Fact]
        public void SelectAllIsRefusedOverFifteenRecipients()
        {
            OpenCases();
            Tap("row", "Case | #100231");
            Tap("more", "NOTES");
            Tap("button", "Add New");
            Tap("button", "Add New");
            OnMain(() =>
            {
                var group = ((ComposeNoteViewModel)Top<ComposeNoteView>().BindingContext).AllGroups.Single(g => g.Title == "Windy City Truck Center");
                // Adds fourteen recipients, taking the group past fifteen.
                for (var i = 0; i < 14; i++)
                {
                    group.AddRecepient(new Recepient { Name = "Mechanic " + i, Title = group.Title, RecepientGroupId = group.GroupId, RecepientId = 100 + i });
                }
                return true;
            });
            Tap("row", "Windy City Truck Center");
            Tap("button", "Select");
            // Select refuses with an alert, and after OK no box is ticked.
            Assert.Contains("ALERT : Error: Please fill message field.", Screen);
            Do("alert OK");
            Assert.DoesNotContain("check [x]", Screen);
        }
    }
}
