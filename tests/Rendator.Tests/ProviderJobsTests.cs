/*
 * These tests drive the app through a scripted phone screen: each one logs in, taps, types and
 * picks controls by kind and label, then checks the text dump in Screen. OpenRequestForm and
 * OpenProviderSearch set up the starting page. Number gives the value that "tap", "type" and
 * "pick" commands take to address a control, and adding an offset to it reaches a control that
 * follows. Where the screen can't show something, OnMain runs code on the main thread to reach
 * view models and private fields through the Xamarin.Forms page tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The jobs of a new service request and of the provider search, from the phone's screen:
    /// the request form with its complaint and provider choice, the filter page, the provider
    /// map, list and page, and the filters' query.
    /// </summary>
    public class ProviderJobsTests : AppTest
    {
        /// <summary>Opens the new service request form of asset #6002, which has no active case.</summary>
        void OpenRequestForm()
        {
            LogIn();
            Tap("link", "Total Assets");
            // The control one past the #6002 row opens its request form, so the test breaks if
            // that offset stops matching the list's layout.
            Do("tap " + (Number("row", "#6002") + 1));
            Assert.Contains("== New Service Request ==", Screen);
        }

        /// <summary>
        /// Logs in, then opens the Provider Search page from the side menu.
        /// </summary>
        void OpenProviderSearch()
        {
            LogIn();
            OpenMenu("Provider Search");
        }

        [Fact]
        public void NewServiceRequestWithASearchedProviderShowsAmongTheAssetsActiveCases()
        {
            OpenRequestForm();
            // Submitting the empty form must show the reason-for-repair error with no loader on
            // screen, so validation happens before any request is sent.
            Tap("button", "Submit");
            Assert.Contains("Error: Please describe your reason for repair", Screen);
            Assert.DoesNotContain("LOADER", Screen);

            Do("pick " + Number("picker", "(Reason for Repair)") + " 0");
            Tap("button", "Select complaint");
            // The complaint search entry has an empty label, so it is found by "". Typing "brak"
            // must leave "Brakes noisy" and drop "Air leak".
            Do("type " + Number("entry", "") + " brak");
            Assert.Contains("row Brakes noisy", Screen);
            Assert.DoesNotContain("row Air leak", Screen);
            Tap("row", "Brakes noisy");
            Assert.Contains("entry \"Brakes noisy\" (Complaint)", Screen);
            Do("type " + Number("entry", "(Complaint Description)") + " Brakes squeal at low speed");
            Do("type " + Number("entry", "(Notes)") + " Driver reports noise");

            // With "Other Service Provider" chosen but no provider picked, Submit must fail with
            // the provider error.
            Tap("tap", "Other Service Provider");
            Assert.Contains("✓ | Other Service Provider", Screen);
            Tap("button", "Submit");
            Assert.Contains("Error: Please select service provider.", Screen);
            // Choosing the provider option again hides that error, on the main thread.
            var threads = OnMain(() =>
            {
                // Reaches the picker's private label field by reflection and records the thread
                // name of every property change. The list is returned so the asserts below can
                // check it after the taps.
                var picker = ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage.FindByName<TPCustomEntry>("serviceProviderPicker");
                var label = (Label)typeof(TPCustomEntry).GetField("label", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
                var names = new List<string>();
                label.PropertyChanged += (sender, e) => names.Add(Thread.CurrentThread.Name);
                return names;
            });
            // Switching to Uptime Center and back must clear the error. It must also raise at
            // least one label change, and every change must come on the thread named "main".
            Tap("tap", "Uptime Center");
            Tap("tap", "Other Service Provider");
            Assert.DoesNotContain("Error: Please select service provider.", Screen);
            Assert.NotEmpty(threads);
            Assert.All(threads, name => Assert.Equal("main", name));
            Tap("button", "Select provider");
            Tap("button", "Apply");
            Assert.Contains("tap Milwaukee Fleet Works", Screen);
            // Another run of the pin loading adds no pin twice, the asset's included.
            var pins = Regex.Matches(Screen, @"\] pin ").Count;
            OnMain(() =>
            {
                ((ServiceProviderListMapViewModel)((MasterDetailPage)Application.Current.MainPage)
                    .Detail.Navigation.NavigationStack.Last().BindingContext).AddMorePinsCommand.Execute(null);
                return true;
            });
            // "show" redraws Screen after the command ran outside the scripted taps; otherwise the
            // pin count would be compared against stale text.
            Do("show");
            Assert.Equal(pins, Regex.Matches(Screen, @"\] pin ").Count);
            // Exactly one pin for the asset's own unit, so rerunning the load adds no duplicate of
            // it.
            Assert.Single(Regex.Matches(Screen, @"\] pin UNIT #6002"));
            Tap("button", "Service Providers");
            Tap("row", "Milwaukee Fleet Works");
            Assert.Contains("== SERVICE PROVIDER ==", Screen);
            Tap("button", "Select provider");
            Assert.Contains("entry \"MILWAUKEE FLEET WORKS\" (Provider)", Screen);

            Tap("button", "Submit");
            Assert.Contains("TOAST Thank you! Your service request has been sent.", Screen);
            // The control three past the #6002 row opens the newly sent request's overview, which
            // must show the typed description, the chosen provider and the Pending status.
            Do("tap " + (Number("row", "#6002") + 3));
            Assert.Contains("== Service Request Overview ==", Screen);
            Assert.Contains("Brakes squeal at low speed", Screen);
            Assert.Contains("link Milwaukee Fleet Works", Screen);
            Assert.Contains("Pending", Screen);
        }

        [Fact]
        public void LeavingTheRequestFormWithUnsavedInputAsksFirst()
        {
            // Both ways of leaving the form with typed text must ask first. Answering No to the
            // back alert keeps the text; answering Yes to the menu alert reaches the Dashboard.
            OpenRequestForm();
            Do("type " + Number("entry", "(Complaint Description)") + " Oil leak");
            Do("back");
            Assert.Contains("ALERT Cancel Service Request", Screen);
            Do("alert No");
            Assert.Contains("entry \"Oil leak\" (Complaint Description)", Screen);

            OpenMenu("Dashboard");
            Assert.Contains("ALERT Cancel Service Request", Screen);
            Do("alert Yes");
            Assert.Contains("== Dashboard ==", Screen);
        }

        [Fact]
        public void ProviderSearchFromTheMenuShowsMapListAndProvider()
        {
            OpenProviderSearch();
            // Clear All leaves the radius picker empty, and the Chicago search after it must give
            // 22 pins on the map and 22 rows in the list.
            Tap("button", "Clear All");
            Assert.Contains("picker \"\" (Within mi)", Screen);
            Do("type " + Number("entry", "(Address/Intersection)") + " Chicago");
            Tap("button", "Apply");
            Assert.Equal(22, Regex.Matches(Screen, @"\] pin ").Count);
            Assert.Contains("tap Pilsen Fleet Service", Screen);

            Tap("button", "Service Providers");
            Assert.Contains("tap Service Providers | 22", Screen);
            Assert.Equal(22, Regex.Matches(Screen, @"\] row ").Count);
            Tap("row", "Rockford Diesel & Tire");
            Assert.Contains("3600 N Main St , Rockford, IL 61103", Screen);
            Assert.Contains("80.59", Screen);
            // The phone button opens a tel: URL. The control after it must reveal text containing
            // "SAT".
            Tap("button", "815-555-0250");
            Assert.Contains("OPEN URL tel:815-555-0250", Screen);
            Do("tap " + (Number("button", "815-555-0250") + 1));
            Assert.Contains("SAT", Screen);

            Do("back");
            Tap("button", "Provider Search");
            Do("type " + Number("entry", "(Address/Intersection)") + " Milwaukee");
            Do("pick " + Number("picker", "(Within mi)") + " 0");
            Tap("tap", "Network");
            Tap("tap", "Rendator");
            Tap("button", "Apply");
            // Milwaukee with the first radius option and the Rendator network must end in an alert
            // carrying the provider error.
            Assert.Contains("ALERT Provider Search: Error: Please select service provider.", Screen);
        }

        [Fact]
        public void ProviderPageOfACaseGivesWayToTheAssetOverview()
        {
            // Going from a case's provider page to the asset overview pushes a page, so back must
            // return to the Case Overview.
            LogIn();
            Tap("button", "Cases");
            Tap("link", "Total Cases");
            Tap("row", "Case | #100231");
            Tap("more", "SERVICE PROVIDER");
            Tap("more", "ASSET OVERVIEW");
            Assert.Contains("== Asset Overview ==", Screen);
            Do("back");
            Assert.Contains("== Case Overview ==", Screen);
        }

        [Fact]
        public void EachFilterReachesTheServerAndNarrowsTheResult()
        {
            OpenProviderSearch();
            Do("type " + Number("entry", "(Address/Intersection)") + " Chicago");
            Do("pick " + Number("picker", "(Within mi)") + " 0");
            // Four filters, each with one option, are tapped in this order, which is the order the
            // query must keep.
            foreach (var (filter, option) in new[] { ("Network", "Rendator"), ("Services", "Brakes"), ("Payment Types", "Credit Card"), ("Tires", "Michelin") })
            {
                Tap("tap", filter);
                Tap("tap", option);
            }
            Tap("button", "Apply");
            // All four filters with Chicago must narrow the result to a single pin, Windy City
            // Truck Center.
            Assert.Single(Regex.Matches(Screen, @"\] pin "));
            Assert.Contains("tap Windy City Truck Center", Screen);

            var query = OnMain(() => ((ServiceProviderListMapViewModel)((MasterDetailPage)Application.Current.MainPage)
                .Detail.Navigation.NavigationStack.Last().BindingContext).QueryString);
            var pairs = query.Split('&');
            // The query lists the filters in tap order, then location and radius. Radius option 0
            // appears as radius=10.
            Assert.Equal(new[] { "Network=Rendator", "Services=Brakes", "Payment Types=Credit Card", "Tires=Michelin", "location=Chicago", "radius=10" }, pairs);
        }
    }
}
