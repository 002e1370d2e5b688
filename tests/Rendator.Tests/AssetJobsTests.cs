using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rendator.Stubs;
using Xamarin.Forms;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The dashboard and asset jobs, driven through the phone's screen against the server stand-in.
    /// </summary>
    public class AssetJobsTests : AppTest
    {
        /// <summary>The page shown in the main page's navigation (call on the main thread).</summary>
        static Page CurrentPage()
        {
            // Assumes the logged-in layout; call it only inside OnMain.
            return ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
        }

        int Rows(string prefix)
        {
            // Counts screen lines with "] row " followed by the prefix, escaped so "#" and "|"
            // match literally. An empty prefix counts every row, and "Case | #" counts only case
            // rows.
            return Regex.Matches(Screen, @"\] row " + Regex.Escape(prefix)).Count;
        }

        /// <summary>A list of the server stand-in's store, e.g. its Assets.</summary>
        IList StoreList(string name)
        {
            var store = typeof(StubServer).GetField("store", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Phone.Server);
            var data = store.GetType().GetField("Data").GetValue(store);
            return (IList)data.GetType().GetField(name).GetValue(data);
        }

        /// <summary>Logs in and opens the asset overview of unit #4021 from the Total Assets list.</summary>
        void OpenOverviewOf4021()
        {
            LogIn();
            Tap("link", "Total Assets");
            // The trailing space keeps the tap off units such as #4021A or #4021R.
            Tap("row", "#4021 ");
            Assert.Contains("== Asset Overview ==", Screen);
        }

        [Fact]
        public void DashboardCountsCategoriesAndUnreadMessagesAndOpensListsAndSearch()
        {
            LogIn();
            // The seed data gives two high-severity assets, eight with active cases and eight
            // unread messages.
            Assert.Contains("row High Severity | 2", Screen);
            Assert.Contains("row With Active Cases | 8", Screen);
            Do("menu");
            Assert.Contains("row Messages (8)", Screen);
            Do("menu");

            Tap("row", "High Severity");
            Assert.Contains("== High Severity ==", Screen);
            Assert.Equal(2, Rows("#"));
            Do("back");

            Tap("tool", "Search");
            // A partial number matches every unit that contains it, here both #4021 and #4022.
            Do("type " + Number("search", "") + " 402");
            Assert.Contains("== Search results ==", Screen);
            Assert.Contains("row #4021", Screen);
            Assert.Contains("row #4022", Screen);
            Do("back");

            Tap("button", "Cases");
            Assert.Contains("row Waiting Approval | 2", Screen);
            Tap("row", "Waiting Approval");
            Assert.Contains("== Waiting Approval ==", Screen);
            // The count on the category row must equal the number of case rows it opens.
            Assert.Equal(2, Rows("Case | #"));
        }

        [Fact]
        public void HighSeverityListOpensTheMapWithAPinPerAssetAndTheOverview()
        {
            LogIn();
            Tap("row", "High Severity");
            Tap("button", "globe_icon");
            Assert.Contains("pin UNIT #4021", Screen);
            Assert.Contains("pin UNIT #4108", Screen);
            // The map opens on the first pin's card.
            Assert.Contains("tap #4021 |", Screen);
            // Another run of the pin loading adds no pin twice.
            OnMain(() =>
            {
                ((TotalAssetsMapViewModel)CurrentPage().BindingContext).AddMorePinsCommand.Execute(null);
                return true;
            });
            Do("show");
            // Running the pin loading again must still leave one pin per asset.
            Assert.Equal(2, Regex.Matches(Screen, @"\] pin ").Count);
            // The arrows step the card from one pin to the next and back.
            Tap("button", ">");
            Assert.Contains("tap #4108 |", Screen);
            Tap("button", "<");
            Assert.Contains("tap #4021 |", Screen);

            Tap("button", "list_icon");
            Tap("row", "#4108");
            Assert.Contains("== Asset Overview ==", Screen);
            Assert.Contains("3ELZE15T7PK208812", Screen);
        }

        [Fact]
        public void AssetsAtOneProviderShareItsPinOnAPhoneWithDecimalCommas()
        {
            LogIn();
            var assets = StoreList("Assets");
            // Indexes 0, 2 and 3 are positions in the seed asset list; the comment below names
            // their units.
            var location = assets[0].GetType().GetField("Location");
            // The high severity #4021 and #4108 stand where #4107 does, at Windy City Truck Center.
            location.SetValue(assets[0], location.GetValue(assets[2]));
            location.SetValue(assets[3], location.GetValue(assets[2]));
            // Swedish number format writes decimals with a comma. The test still expects the three
            // assets at one place to collapse into one pin named after the provider.
            OnMain(() => CultureInfo.CurrentCulture = new CultureInfo("sv-SE"));

            Tap("row", "High Severity");
            Tap("button", "globe_icon");
            Assert.Single(Regex.Matches(Screen, @"\] pin "));
            Assert.Contains("pin Windy City Truck Center", Screen);
        }

        [Fact]
        public async Task PullToRefreshReloadsTheAssetList()
        {
            LogIn();
            Tap("link", "Total Assets");
            // Renames the unit on the server without going through the list, so the open list
            // stays stale until refreshed.
            var updated = await new AssetService().UpdateUnitNumber(new PatchModel { unitNumber = "4021R" }, new RefreshTokenService(), 1001);
            Assert.True(updated.IsSuccess);
            Assert.DoesNotContain("#4021R", Do("show"));

            OnMain(() =>
            {
                CurrentPage().FindByName<ListView>("listView").RefreshCommand.Execute(null);
                return true;
            });
            Do("show");
            Assert.Contains("row #4021R", Screen);
            // The refresh replaces the list rather than adding to it: still ten assets.
            Assert.Equal(10, Rows("#"));
        }

        [Fact]
        public void SecondPageIsAppendedWithTheEchoedPage()
        {
            LogIn();
            var assets = StoreList("Assets");
            // MemberwiseClone is shallow, so each copy shares reference fields such as Location
            // and Campaigns with asset 0; only Id and UnitNumber are reset.
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
            for (var i = 1; i <= 15; i++)
            {
                var asset = copy.Invoke(assets[0], null);
                asset.GetType().GetField("Id").SetValue(asset, 9000 + i);
                // Gives units 9001 to 9015, so #9015 is the last copy.
                asset.GetType().GetField("UnitNumber").SetValue(asset, "90" + i.ToString("00"));
                assets.Add(asset);
            }

            Tap("link", "Total Assets");
            // 25 rows are the ten seed assets plus fifteen copies, loaded over two pages as
            // CurrentPage 2 shows.
            Assert.Equal(25, Rows("#"));
            Assert.Contains("row #9015 ", Screen);
            Assert.Equal(2, OnMain(() => ((TotalAssetsViewModel)CurrentPage().BindingContext).CurrentPage));
        }

        [Fact]
        public void DiagnosticsSecondPageOfOneFaultIsAppended()
        {
            LogIn();
            var faults = StoreList("Faults");
            var first = faults.Cast<object>().First(f => (int)f.GetType().GetField("AssetId").GetValue(f) == 1001);
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
            for (var i = 1; i <= 18; i++)
            {
                var fault = copy.Invoke(first, null);
                // Fault ids run from f-9001 to f-9018; every copy keeps asset 1001.
                fault.GetType().GetField("Id").SetValue(fault, "f-90" + i.ToString("00"));
                faults.Add(fault);
            }

            Tap("link", "Total Assets");
            Tap("row", "#4021 ");
            Tap("button", "DIAGNOSTICS");
            Assert.DoesNotContain("== Diagnostic Overview ==", Screen);
            // 21 rows are the asset's three faults plus eighteen copies, again spread over two
            // pages.
            Assert.Equal(21, Rows(""));
            Assert.Equal(2, OnMain(() => ((DiagnosticViewModel)CurrentPage().BindingContext).CurrentPage));
        }

        [Fact]
        public void OverviewShowsTheAssetAndUpdatesItsUnitNumber()
        {
            OpenOverviewOf4021();
            Assert.Contains("1RNDX49X8NK102345", Screen);
            Tap("button", "Campaigns");
            Assert.Contains("row 1. 24V-118 Steering gear inspection", Screen);

            Tap("button", "Update Asset Number");
            // Update with the entry still empty keeps the dialog open and raises no alert.
            Tap("button", "Update");
            Assert.Contains("== UpdateUnitNumberDialog ==", Screen);
            Assert.DoesNotContain("ALERT", Screen);

            Do("type " + Number("entry", "(Unit No)") + " 4021A");
            Tap("button", "Update");
            Assert.Contains("ALERT : Asset No. updated successfully", Screen);
            Do("alert OK");
            Do("back");
            Assert.Contains("row #4021A ", Screen);
        }

        [Fact]
        public void OperationResetIsSavedAndListed()
        {
            OpenOverviewOf4021();
            // A fetch that brings no operations is made again on the next tap.
            var operations = StoreList("Operations");
            var saved = operations.Cast<object>().ToList();
            operations.Clear();
            Tap("button", "Operations (3)");
            Assert.Equal(0, Rows(""));
            saved.ForEach(operation => operations.Add(operation));
            Tap("button", "Operations (3)");
            Assert.Equal(3, Rows(""));
            Assert.Contains("row PM A - Engine oil and filter change | Next PM", Screen);
            // Taps the element numbered right after the PM A row, which opens the reset dialog.
            Do("tap " + (Number("row", "PM A") + 1));
            Assert.Contains("== ResetOperationDialog ==", Screen);

            // Matches the mileage entry by the start of its placeholder text.
            Do("type " + Number("entry", "(e.g.") + " 190000");
            Do("type " + Number("entry", "(Hours at PM)") + " 6500");
            Tap("button", "Update");
            Assert.Contains("Mileage at Last PM | 190,000 mi", Screen);
            // The test expects the next mileage 25,000 above the entered reading, shown with
            // thousands separators.
            Assert.Contains("Next Mileage | 215,000 mi", Screen);
        }

        [Fact]
        public void AssetMenuPagesShowTheAssetsCodeHistoryWarrantyAndActiveCases()
        {
            OpenOverviewOf4021();
            Tap("button", "QR CODE");
            Assert.Contains("== Qr Code ==", Screen);
            // The decoded code is shown from a stream, both at first and after the
            // resumed-connection command.
            Assert.True(OnMain(() => CurrentPage().FindByName<Image>("QRImage").Source is StreamImageSource));
            // A resumed connection reloads the decoded code.
            Assert.True(OnMain(() =>
            {
                ((QRCodeViewModel)CurrentPage().BindingContext).OnNetworkResume.Execute(null);
                return CurrentPage().FindByName<Image>("QRImage").Source is StreamImageSource;
            }));
            Do("back");

            Tap("button", "SERVICE HISTORY");
            // The menu tab shows the count of closed cases, which matches the case rows.
            Assert.Contains("tap Service History | 2", Screen);
            Assert.Equal(2, Rows("Case | #"));
            Tap("row", "#100220");
            Assert.Contains("== Service History for Case ==", Screen);
            Assert.Contains("Crank sensor replaced.", Screen);
            Do("back");
            Do("back");

            Tap("button", "WARRANTY");
            Assert.Contains("tap Warranty | 2", Screen);
            Assert.Contains("row Warranty No | W-RX-2202", Screen);
            Do("back");
            Do("back");

            // Two backs from warranty return to the asset list, from which #4022 is opened.
            Tap("row", "#4022 ");
            Tap("button", "ACTIVE CASES");
            Assert.Contains("tap Active Cases | 2", Screen);
            Assert.Contains("row Unit | #4022", Screen);
            Assert.Contains("row Case | #100235", Screen);
            Do("back");
            Do("back");

            Tap("row", "#6003 ");
            Tap("button", "WARRANTY");
            // Unit #6003 has no warranty, so an alert appears instead of a list.
            Assert.Contains("ALERT Warranty: Message not available", Screen);
        }

        [Fact]
        public void DiagnosticsLeadToSnapshotsRelatedFaultsAndLinks()
        {
            OpenOverviewOf4021();
            Tap("button", "DIAGNOSTICS");
            // Asset 1001 has three faults in the seed.
            Assert.Equal(3, Rows(""));
            Tap("row", "P2463");
            Assert.Contains("== Diagnostic Overview ==", Screen);

            Tap("button", "Snapshot");
            Assert.Contains("-- Engine", Screen);
            Assert.Contains("row Engine Speed | 1450 rpm", Screen);
            Assert.Contains("row Battery Voltage | 13.8 V", Screen);
            Do("back");

            Tap("button", "Related Fault Codes");
            Assert.Contains("tap Related Fault Code | 1", Screen);
            Assert.Contains("| P24A0 |", Screen);
            Do("back");

            Tap("button", "Repair Instruction");
            Assert.Contains("OPEN URL https://service-info.example.com/repair/P2463", Screen);
            Do("back");

            Tap("row", "P24A0");
            Tap("button", "Additional Information");
            // The test expects P24A0 to have no additional-info link, so an alert appears instead
            // of a URL.
            Assert.Contains("ALERT Additional Information: No Additional Info found.", Screen);
        }
    }
}
