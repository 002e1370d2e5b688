using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The app's own storage, collection, case and estimate parsing, as the running app uses them.
    /// </summary>
    public class CoreTests : AppTest
    {
        [Fact]
        public void ConfigTableKeepsOneEncryptedValuePerKey()
        {
            Start();
            OnMain(() =>
            {
                Assert.Null(DeviceUtils.GetString("test_key"));
                DeviceUtils.SetString("test_key", "first");
                DeviceUtils.SetString("test_key", "second");
                Assert.Equal("second", DeviceUtils.GetString("test_key"));
                Assert.NotEqual("second", ConfigTable.Instance.Get("test_key").Value);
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

            filter.Address = "Chicago";
            Assert.Null(change);
            filter.IsOpened = !filter.IsOpened;
            Assert.Equal(NotifyCollectionChangedAction.Replace, change.Action);

            change = null;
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

            var open = JObject.Parse("{\"id\":\"7\",\"repairStatus\":\"In Progress\",\"serviceProvider\":{\"id\":\"sp-1\",\"companyName\":\"Shop\"}}");
            var request = JObject.Parse("{\"id\":\"8\",\"requestStatus\":\"Pending\",\"serviceProvider\":{\"id\":\"sp-1\",\"companyName\":\"Shop\"}}");
            var uptime = JObject.Parse("{\"id\":\"9\",\"requestStatus\":\"Pending\",\"serviceProvider\":{\"id\":\" " + oemCallCenter.ToUpperInvariant() + " \",\"companyName\":\"Call center\"}}");

            Assert.Equal(typeof(Case), OnMain(() => CaseFactory.GetCase(open)).GetType());
            Assert.Equal("CaseServiceRequest", OnMain(() => CaseFactory.GetCase(request)).GetType().Name);
            Assert.Equal("CaseUptimeCenter", OnMain(() => CaseFactory.GetCase(uptime)).GetType().Name);
        }

        [Fact]
        public void EstimateReadsItsPOAndComment()
        {
            var estimate = new Estimate();
            estimate.Set("{\"Amount\":\"2450.75\",\"PO\":\"PO-9001\",\"Comment\":\"Go ahead\"}");
            Assert.Equal(new[] { "2450.75", "PO-9001", "Go ahead" }, new[] { estimate.Amount, estimate.PO, estimate.Comment });
        }
    }
}
