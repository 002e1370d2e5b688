// Part of the backend server stand-in (see StubServer.cs): the OAuth tokens it issues and checks.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Rendator.Stubs
{
	/// <summary>
	/// Issued OAuth tokens: access tokens (user and expiry) and refresh tokens (user). With a
	/// token file they are read at start and written after each change, so a restarted phone
	/// keeps its session; without one they live in memory only.
	/// </summary>
	class Auth
	{
		readonly object sync = new();
		readonly string tokenFile;
		readonly Dictionary<string, (int UserId, DateTime Expires)> access = new();
		readonly Dictionary<string, int> refresh = new();

		public Auth(string tokenFile)
		{
			this.tokenFile = tokenFile;
			if (tokenFile == null || !File.Exists(tokenFile))
				return;
			JsonNode root;
			try
			{
				root = JsonNode.Parse(File.ReadAllText(tokenFile));
			}
			catch (JsonException)
			{
				return;
			}
			foreach (var pair in root["access"]?.AsObject() ?? new JsonObject())
				access[pair.Key] = ((int)pair.Value["userId"], DateTime.Parse((string)pair.Value["expires"], null, System.Globalization.DateTimeStyles.AdjustToUniversal));
			foreach (var pair in root["refresh"]?.AsObject() ?? new JsonObject())
				refresh[pair.Key] = (int)pair.Value;
		}

		public TimeSpan Lifetime { get; set; } = TimeSpan.FromHours(2);

		static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

		/// <summary>A new access and refresh token pair for the user, as the token reply.</summary>
		public JsonObject Issue(int userId)
		{
			lock (sync)
			{
				var token = NewToken();
				var refreshToken = NewToken();
				access[token] = (userId, DateTime.UtcNow + Lifetime);
				refresh[refreshToken] = userId;
				Save();
				return new JsonObject
				{
					["access_token"] = token, ["refresh_token"] = refreshToken, ["token_type"] = "bearer",
					["expires_in"] = (long)Lifetime.TotalSeconds
				};
			}
		}

		/// <summary>Revokes the refresh token and returns its user, or null when it is unknown.</summary>
		public int? UseRefresh(string refreshToken)
		{
			lock (sync)
			{
				if (refreshToken == null || !refresh.Remove(refreshToken, out var userId))
					return null;
				Save();
				return userId;
			}
		}

		/// <summary>The user of a Bearer access token; the reason it is refused otherwise.</summary>
		public int? Check(string token, out string reason)
		{
			lock (sync)
			{
				reason = null;
				if (token != null && access.TryGetValue(token, out var entry))
				{
					if (entry.Expires > DateTime.UtcNow)
						return entry.UserId;
					reason = "Access token expired";
					return null;
				}
				reason = "Invalid access token";
				return null;
			}
		}

		void Save()
		{
			if (tokenFile == null)
				return;
			var now = DateTime.UtcNow;
			var root = new JsonObject
			{
				["access"] = new JsonObject(access.Where(a => a.Value.Expires > now.AddDays(-1)).Select(a => KeyValuePair.Create(a.Key,
					(JsonNode)new JsonObject { ["userId"] = a.Value.UserId, ["expires"] = Views.Date(a.Value.Expires) }))),
				["refresh"] = new JsonObject(refresh.Select(r => KeyValuePair.Create(r.Key, (JsonNode)r.Value)))
			};
			var dir = Path.GetDirectoryName(Path.GetFullPath(tokenFile));
			Directory.CreateDirectory(dir);
			var temp = tokenFile + ".tmp";
			File.WriteAllText(temp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
			File.Move(temp, tokenFile, true);
		}

		/// <summary>
		/// Splits an Authorization header: ("Basic", "id", "secret") or ("Bearer", token, null);
		/// the scheme is null when the header is absent or unreadable.
		/// </summary>
		public static (string Scheme, string Value, string Secret) Parse(string header)
		{
			if (string.IsNullOrWhiteSpace(header))
				return (null, null, null);
			var parts = header.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
				return (null, null, null);
			if (parts[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase))
				return ("Bearer", parts[1].Trim(), null);
			if (!parts[0].Equals("Basic", StringComparison.OrdinalIgnoreCase))
				return (null, null, null);
			try
			{
				var pair = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Trim())).Split(':', 2);
				return ("Basic", pair[0], pair.Length > 1 ? pair[1] : "");
			}
			catch (FormatException)
			{
				return ("Basic", null, null);
			}
		}
	}
}
