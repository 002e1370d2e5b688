// Part of the backend server stand-in (see StubServer.cs): replies and reading requests.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace Rendator.Stubs
{
	/// <summary>
	/// A reply: status, human reason phrase (the app shows the reason phrase, never the body),
	/// optional JSON body and headers.
	/// </summary>
	class Reply
	{
		public int Status = 200;
		public string Reason;
		public JsonNode Body;
		public readonly Dictionary<string, string> Headers = new();

		public static Reply Json(JsonNode body) => new() { Body = body };

		/// <summary>An empty object: the app skips parsing it, which suits its array parsers.</summary>
		public static Reply Empty() => new() { Body = new JsonObject() };

		public static Reply Fail(int status, string reason) => new()
		{
			Status = status, Reason = reason, Body = new JsonObject { ["error"] = reason }
		};

		public async Task Write(HttpContext context)
		{
			context.Response.StatusCode = Status;
			if (Reason != null)
				context.Features.Get<IHttpResponseFeature>().ReasonPhrase = Clean(Reason);
			foreach (var pair in Headers)
				context.Response.Headers[pair.Key] = pair.Value;
			if (Body != null)
			{
				context.Response.ContentType = "application/json; charset=utf-8";
				await context.Response.WriteAsync(Body.ToJsonString(options), Encoding.UTF8);
			}
		}

		static readonly JsonSerializerOptions options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string Clean(string reason) => new string(reason.Select(c => c < ' ' || c > '~' ? ' ' : c).ToArray());
	}

	/// <summary>One request as a route handler sees it: the caller, the JSON body and the query.</summary>
	class Call
	{
		public HttpContext Context;
		public User User;
		public JsonNode Body;

		public string Route(string name) => Context.Request.RouteValues[name]?.ToString();

		public string Query(string name)
		{
			var values = Context.Request.Query[name];
			return values.Count == 0 ? null : values.ToString();
		}

		/// <summary>A body value as text, whether the client sent a string or a number; null when absent.</summary>
		public string Text(string key)
		{
			var node = Body is JsonObject obj ? obj[key] : null;
			if (node is not JsonValue value)
				return null;
			return value.TryGetValue(out string text) ? text : value.ToJsonString();
		}

		public bool Has(string key) => Body is JsonObject obj && obj.ContainsKey(key);

		public bool? Bool(string key)
		{
			var text = Text(key);
			return bool.TryParse(text, out var value) ? value : null;
		}

		/// <summary>
		/// Slices a list by the page (1-based) and per_page parameters and adds X-Total-Count (all
		/// matches) and X-Page (the requested page).
		/// </summary>
		public Reply Page<T>(IEnumerable<T> items, Func<T, JsonNode> view)
		{
			var all = items.ToList();
			int page = int.TryParse(Query("page"), out var p) && p > 0 ? p : 1;
			int perPage = int.TryParse(Query("per_page"), out var n) && n > 0 ? Math.Min(n, 500) : 20;
			var reply = Reply.Json(new JsonArray(all.Skip((int)Math.Min(int.MaxValue, (long)(page - 1) * perPage)).Take(perPage).Select(view).ToArray()));
			reply.Headers["X-Total-Count"] = all.Count.ToString();
			reply.Headers["X-Page"] = page.ToString();
			return reply;
		}
	}
}
