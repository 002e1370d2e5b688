/*
 * Until its token is cancelled, waits 90 minutes and then has a new AuthService update the access
 * token, in a repeating loop, passing itself as the response receiver whose success and failure
 * callbacks do nothing.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Rendator
{
    using System;

    public class RefreshTokenService : IServiceResponse
	{
		public RefreshTokenService()
		{
		}

		public class StartRefreshTokenTaskMessage { }
		public class StopRefreshTokenTaskMessage { }

		/// <summary>
		/// The returned task ends only by cancellation or by an exception from a refresh, because
		/// the loop has no other exit.
		/// </summary>
		public async Task CallRefreshTokenService(CancellationToken token) {
			await Task.Run(async () => {
				while (true) {
					// A stop request ends the wait at once and throws OperationCanceledException,
					// so no refresh runs after it.
					token.ThrowIfCancellationRequested();
					await Task.Delay ((int)TimeSpan.FromMinutes(90).TotalMilliseconds, token);
					await refreshAccessToken ();
				}
			},token);
		}

		private async Task refreshAccessToken()
		{
            var authService = new AuthService();
			await authService.UpdateAccessToken (this);
		}


		public void Success(BaseEntity entity) { }
		public void Failure(Error error) { }
	}
}
