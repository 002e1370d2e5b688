using System;
using System.Threading.Tasks;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The app's services against the server stand-in: login, the stored tokens, the refresh
    /// after an expired token, and paged lists.
    /// </summary>
    public class ServiceTests : AppTest
    {
        readonly IServiceResponse listener = new RefreshTokenService();

        [Fact]
        public async Task LoginStoresTheTokenThatLaterCallsUse()
        {
            Start();
            var login = await OnMain(() => new LoginViewModel().ProcessLogin(new LoginViewModel { UserName = User, Password = Password }));
            Assert.True(login.IsSuccess);

            var profile = await new ProfileService().GetData(listener);
            Assert.True(profile.IsSuccess);
            Assert.Equal("Dana", profile.Data.FirstName);
        }

        [Fact]
        public async Task WrongPasswordFailsWithTheCodeLoginShowsAsInvalid()
        {
            Start();
            var login = await new AuthService().login(User, "not-the-password", listener);
            Assert.False(login.IsSuccess);
            Assert.Equal(401, login.Error.Code);
            Assert.Null(DeviceUtils.GetString("66MHRFEj65toVF0C"));
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshedOnceAndTheCallRetried()
        {
            Start();
            Phone.Server.AccessTokenLifetime = TimeSpan.FromSeconds(1);
            var login = await new AuthService().login(User, Password, listener);
            DeviceUtils.SetString("66MHRFEj65toVF0C", login.Data.AccessToken);
            DeviceUtils.SetString("Ysj2jHSenSXhSq6y", login.Data.RefreshToken);
            Phone.Server.AccessTokenLifetime = TimeSpan.FromHours(1);
            await Task.Delay(1500);

            var assets = await new AssetService().GetAll(new Item(), listener, 1);
            Assert.True(assets.IsSuccess);
            Assert.NotEqual(login.Data.AccessToken, DeviceUtils.GetString("66MHRFEj65toVF0C"));
            Assert.NotEqual(login.Data.RefreshToken, DeviceUtils.GetString("Ysj2jHSenSXhSq6y"));
        }

        [Fact]
        public async Task ListReturnsItsPageAndTheTotalFromTheHeaders()
        {
            Start();
            var login = await new AuthService().login(User, Password, listener);
            DeviceUtils.SetString("66MHRFEj65toVF0C", login.Data.AccessToken);

            var page = await new AssetService().GetAll(new Item(), listener, 2, 3);
            Assert.True(page.IsSuccess);
            Assert.Equal(2, page.Data.CurrentPage);
            Assert.Equal(10, page.Data.Count);
            Assert.Equal(3, page.Data.Items.Count);
        }
    }
}
