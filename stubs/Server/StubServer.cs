// Stands in for the app's backend server, which can't be had here: a small ASP.NET Core
// minimal-API server on a loopback address that serves every endpoint the app's services call
// from an in-memory store loaded from seed.json.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Rendator.Stubs
{
	/// <summary>
	/// The server stand-in, started in-process by the phone program and the tests.
	/// </summary>
	public class StubServer : IDisposable
	{
		readonly WebApplication app;
		readonly Store store;
		readonly Auth auth;

		StubServer(WebApplication app, Store store, Auth auth, string url)
		{
			this.app = app;
			this.store = store;
			this.auth = auth;
			Url = url;
		}

		/// <summary>The root the server answers on, with a trailing "/" (the real port when 0 was asked for).</summary>
		public string Url { get; }

		/// <summary>
		/// Lifetime of access tokens issued from now on. Defaults to RENDATOR_TOKEN_LIFETIME
		/// (seconds) when set, else 2 hours.
		/// </summary>
		public TimeSpan AccessTokenLifetime
		{
			get { return auth.Lifetime; }
			set { auth.Lifetime = value; }
		}

		/// <summary>
		/// Starts the server on url (e.g. "http://127.0.0.1:5123/"; port 0 picks a free one) and
		/// returns once it listens. Only loopback hosts are accepted. With tokenFile, issued tokens
		/// are kept in that JSON file so a restarted phone stays signed in; the data itself lives
		/// in memory only.
		/// </summary>
		public static StubServer Start(string url, string tokenFile = null)
		{
			var uri = new Uri(url);
			if (!uri.IsLoopback)
				throw new ArgumentException("The server stand-in listens on a loopback address only: " + url, nameof(url));
			var address = uri.Host == "localhost" ? IPAddress.Loopback : IPAddress.Parse(uri.Host.Trim('[', ']'));

			var store = Store.Load();
			var auth = new Auth(tokenFile);
			if (int.TryParse(Environment.GetEnvironmentVariable("RENDATOR_TOKEN_LIFETIME"), out var seconds) && seconds > 0)
				auth.Lifetime = TimeSpan.FromSeconds(seconds);

			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
			{
				ApplicationName = typeof(StubServer).Assembly.GetName().Name,
				ContentRootPath = AppContext.BaseDirectory,
				EnvironmentName = "Production"
			});
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrel(options => options.Listen(address, uri.Port));
			var app = builder.Build();
			// "//api/x" (a base url and a path that both bring a slash) is taken as "/api/x".
			app.Use((context, next) =>
			{
				var path = context.Request.Path.Value ?? "";
				if (path.Contains("//"))
					context.Request.Path = System.Text.RegularExpressions.Regex.Replace(path, "/{2,}", "/");
				return next(context);
			});
			app.UseRouting();
			new Routes(store, auth).Map(app);
			app.StartAsync().GetAwaiter().GetResult();

			var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault();
			var root = bound == null ? uri.GetLeftPart(UriPartial.Authority) : bound.Replace("://localhost", "://127.0.0.1");
			return new StubServer(app, store, auth, root.TrimEnd('/') + "/");
		}

		/// <summary>Emails for which a password reset was asked, oldest first.</summary>
		public IReadOnlyList<string> PasswordResetRequests
		{
			get { lock (store.Sync) return store.PasswordResets.Select(r => r.Email).ToList(); }
		}

		/// <summary>Push tokens registered through /api/devices by the user with that login name.</summary>
		public IReadOnlyList<string> PushTokens(string username)
		{
			lock (store.Sync)
			{
				var user = store.Data.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
				return user != null && store.Devices.TryGetValue(user.Id, out var list) ? list.Select(d => (string)d["push_token"]).ToList() : new List<string>();
			}
		}

		/// <summary>The status ("enable" or "disable") of the device the user with that login name registered last; null when none.</summary>
		public string PushStatus(string username)
		{
			lock (store.Sync)
			{
				var user = store.Data.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
				return user != null && store.Devices.TryGetValue(user.Id, out var list) ? (string)list.LastOrDefault()?["status"] : null;
			}
		}

		public void Stop()
		{
			app.StopAsync().GetAwaiter().GetResult();
			app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
