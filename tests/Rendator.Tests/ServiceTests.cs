/*
 * These tests call the app's services directly after Start, each passing a RefreshTokenService as
 * the listener. They log in through AuthService and store the returned tokens with DeviceUtils
 * under fixed keys before calling other services. The checks cover a token refresh followed by a
 * retry, an estimate fetch, an escaped filter URL, and failed data-list loads.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The app's services against the server stand-in: the refresh after an expired token, a case's
    /// estimate, a filter URL with escapes, a failed load of the data lists.
    /// </summary>
    public class ServiceTests : AppTest
    {
        /// <summary>
        /// The same listener is passed to every service call in these tests.
        /// </summary>
        readonly IServiceResponse listener = new RefreshTokenService();

        [Fact]
        public async Task ExpiredTokenIsRefreshedOnceAndTheCallRetried()
        {
            Start();
            // A one-second lifetime makes the first access token expire. The lifetime is then
            // raised so the refreshed token stays valid, and the 1.5-second delay passes the
            // expiry.
            Phone.Server.AccessTokenLifetime = TimeSpan.FromSeconds(1);
            var login = await new AuthService().login(User, Password, listener);
            DeviceUtils.SetString("66CIYCDj36ghGA2R", login.Data.AccessToken);
            DeviceUtils.SetString("Ysj2jHSenSXhSq6y", login.Data.RefreshToken);
            Phone.Server.AccessTokenLifetime = TimeSpan.FromHours(1);
            await Task.Delay(1500);

            var assets = await new AssetService().GetAll(new Item(), listener, 1);
            Assert.True(assets.IsSuccess);
            // Both stored tokens must differ from the login's, so the refresh replaced them before
            // GetAll succeeded.
            Assert.NotEqual(login.Data.AccessToken, DeviceUtils.GetString("66CIYCDj36ghGA2R"));
            Assert.NotEqual(login.Data.RefreshToken, DeviceUtils.GetString("Ysj2jHSenSXhSq6y"));
        }

        [Fact]
        public async Task EstimateIsFetchedForTheGivenCase()
        {
            Start();
            var login = await new AuthService().login(User, Password, listener);
            DeviceUtils.SetString("66CIYCDj36ghGA2R", login.Data.AccessToken);

            var estimate = await new EstimateService().GetEstimate(listener, "100231");
            Assert.True(estimate.IsSuccess);
            Assert.Equal("2450.75", estimate.Data.Amount);
        }

        [Fact]
        public async Task FilterUrlIsSentWithItsEscapesKept()
        {
            Start();
            var login = await new AuthService().login(User, Password, listener);
            DeviceUtils.SetString("66CIYCDj36ghGA2R", login.Data.AccessToken);
            var service = new AssetService();
            // Unit 1001 is renamed to "40&B". The %26 in the URL must reach the server escaped, so
            // it filters on the whole value and doesn't split it at "&".
            Assert.True((await service.UpdateUnitNumber(new PatchModel { unitNumber = "40&B" }, listener, 1001)).IsSuccess);

            var assets = await service.GetAll(new Item { Url = "api/assets?unit_no=40%26B" }, listener, 1);
            Assert.Equal(new[] { "40&B" }, assets.Data.Items.Select(a => a.UnitId));
        }

        [Fact]
        public async Task FailedDataListLoadIsReportedAsAFailure()
        {
            Start();
            // Clearing the static cache by reflection forces a real load. With no login stored,
            // each of the three calls must fail with code 401.
            typeof(DataListService).GetField("_cacheDataList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var service = new DataListService();

            var filters = await service.GetSearchFilterDataList(listener);
            var reasons = await service.GetReasonsForRepairDataList(listener);
            var complaints = await service.GetComplaintDataList(listener);
            Assert.False(filters.IsSuccess || reasons.IsSuccess || complaints.IsSuccess);
            Assert.Equal(new[] { 401, 401, 401 }, new[] { filters.Error.Code, reasons.Error.Code, complaints.Error.Code });
        }
    }
}
