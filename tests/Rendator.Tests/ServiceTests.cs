using System;
using System.Threading.Tasks;
using Xunit;

namespace Rendator.Tests
{
    /// <summary>
    /// The app's services against the server stand-in: the refresh after an expired token.
    /// </summary>
    public class ServiceTests : AppTest
    {
        readonly IServiceResponse listener = new RefreshTokenService();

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
    }
}
