/*
 * Tests the app's core helpers, partly inside a started app and partly on plain objects. Tests
 * that touch storage or the logged-in state call Start or LogIn first and work through OnMain,
 * while the parsing and formatting tests call the helpers directly.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The app's own storage, logs, collection, case and estimate parsing and text formats, as the
    /// running app uses them.
    /// </summary>
    public class CoreTests : AppTest
    {
        [Fact]
        public void ConfigTableKeepsOneEncryptedValuePerKey()
        {
            Start();
            OnMain(() =>
            {
                // The key has no value at first. The second set replaces the first rather than
                // adding another value.
                Assert.Null(DeviceUtils.GetString("test_key"));
                DeviceUtils.SetString("test_key", "first");
                DeviceUtils.SetString("test_key", "second");
                Assert.Equal("second", DeviceUtils.GetString("test_key"));
                // The table's raw value differs from the plain text, so the value is stored
                // encoded and GetString decodes it.
                Assert.NotEqual("second", ConfigTable.Instance.Get("test_key").Value);
                // Setting null clears the key, so reading it gives null again.
                DeviceUtils.SetString("test_key", null);
                Assert.Null(DeviceUtils.GetString("test_key"));
                return true;
            });
        }

        [Fact]
        public void CollectionRedrawsOnlyForPropertiesItsItemsName()
        {
            var filter = new SearchFilter();
            var filters = new ExtendedObservableCollection<SearchFilter> { filter };
            NotifyCollectionChangedEventArgs change = null;
            filters.CollectionChanged += (sender, e) => change = e;

            // Changing Address raises no collection event, while changing IsOpened raises a
            // Replace, so only some item properties cause a redraw.
            filter.Address = "Chicago";
            Assert.Null(change);
            filter.IsOpened = !filter.IsOpened;
            Assert.Equal(NotifyCollectionChangedAction.Replace, change.Action);

            change = null;
            // Once the item is removed, its changes no longer reach the collection, and the last
            // event is still the Remove.
            filters.Remove(filter);
            filter.IsOpened = !filter.IsOpened;
            Assert.Equal(NotifyCollectionChangedAction.Remove, change.Action);
        }

        [Fact]
        public void CaseFactoryTellsTheKindsOfCaseApart()
        {
            LogIn();
            var oemCallCenter = OnMain(() => DataListService.OEMCallCenter);
            Assert.False(string.IsNullOrEmpty(oemCallCenter));

            // The case kind is chosen from three JSON shapes. A repairStatus gives a plain Case, a
            // requestStatus gives a service request, and a request whose provider id matches the
            // call center id gives an uptime center case.
            var open = JObject.Parse("{\"id\":\"7\",\"repairStatus\":\"In Progress\",\"serviceProvider\":{\"id\":\"sp-1\",\"companyName\":\"Shop\"}}");
            var request = JObject.Parse("{\"id\":\"8\",\"requestStatus\":\"Pending\",\"serviceProvider\":{\"id\":\"sp-1\",\"companyName\":\"Shop\"}}");
            // The id is padded with spaces and upper-cased, so the match must trim the id and
            // ignore case.
            var uptime = JObject.Parse("{\"id\":\"9\",\"requestStatus\":\"Pending\",\"serviceProvider\":{\"id\":\" " + oemCallCenter.ToUpperInvariant() + " \",\"companyName\":\"Call center\"}}");

            Assert.Equal(typeof(Case), OnMain(() => CaseFactory.GetCase(open)).GetType());
            Assert.Equal("CaseServiceRequest", OnMain(() => CaseFactory.GetCase(request)).GetType().Name);
            Assert.Equal("CaseUptimeCenter", OnMain(() => CaseFactory.GetCase(uptime)).GetType().Name);
        }

        [Fact]
        public void LogCleanupDeletesOnlyLogsOlderThanTheCutoff()
        {
            Start();
            OnMain(() =>
            {
                var db = LogDb.Instance;
                // Logging a failed result inserts a row, and that row's id is taken from the last
                // row.
                var failed = new DataTransferObject<Asset>(null) { Error = new Error { Message = "Not Found", Code = 404 } };
                db.Insert(failed, "api/assets/1");
                var recent = db.GetAll().Last().Id;
                // The row is dated ten days back. With a cutoff of five days it must go, while the
                // new row stays.
                var old = new Log { Method = "api/assets/2", CreatedAtUtc = DateTime.UtcNow.AddDays(-10).ToString("s") };
                db.Insert(old);

                Assert.True(db.DeleteLogsOlderThan(5));
                Assert.Null(db.Get(old.Id));
                Assert.NotNull(db.Get(recent));
                return true;
            });
        }

        [Fact]
        public void LogCsvRowKeepsCommasQuotesAndLineBreaksInTheirField()
        {
            var log = new Log { Id = 3, Method = "api/assets", ErrorMessage = "Bad \"unit\", try\nagain", ErrorCode = 422, CreatedAtUtc = "2026-12-13T20:00:00" };
            // The message holds a quote, a comma and a newline, so it is wrapped in quotes with
            // its quotes doubled. Null fields stay empty between the commas.
            Assert.Equal("3,,api/assets,,\"Bad \"\"unit\"\", try\nagain\",422,2026-12-13T20:00:00", log.GetCSVString());
        }

        [Fact]
        public void UtcTimestampsArePrintedWithTheirLocalDate()
        {
            // The zone is set through TZ, and the cache is cleared so the local zone is read
            // again. The finally block restores both.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/Chicago");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // 03:15 UTC is 9:15 PM on the previous day in Chicago in winter (UTC-6), so the
                // printed date is the local one.
                Assert.Equal(" 01/07/2026   -   9:15 PM ", "2026-01-08T03:15:00".ToHMMTTDashMMDDYYYYDateTimeFormat());
                Assert.Equal("01/07/2026", "2026-01-08T03:15:00".ToTodayDateTimeFormat());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TitleCaseKeepsEmptyWords()
        {
            // Each word keeps only its first letter upper case. Double and trailing spaces are
            // kept, and an empty string stays empty.
            Assert.Equal(new[] { "New  York ", "" }, new[] { "NEW  YORK ".ToTitleCase(), "".ToTitleCase() });
        }

        [Fact]
        public void EstimateReadsItsPOAndComment()
        {
            var estimate = new Estimate();
            // Set parses a JSON object and fills Amount, PO and Comment from its fields of the
            // same names.
            estimate.Set("{\"Amount\":\"2450.75\",\"PO\":\"PO-9001\",\"Comment\":\"Go ahead\"}");
            Assert.Equal(new[] { "2450.75", "PO-9001", "Go ahead" }, new[] { estimate.Amount, estimate.PO, estimate.Comment });
        }
    }
}
