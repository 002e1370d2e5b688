// Part of the backend server stand-in (see StubServer.cs): every endpoint the app calls.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Rendator.Stubs
{
	/// <summary>
	/// Every endpoint the app's services call, each doing its work on the store. Paths may
	/// come with or without a leading "/"; updates take PUT and PATCH (both of which the app sends).
	/// </summary>
	class Routes
	{
		readonly Store store;
		readonly Auth auth;
		readonly Views views;

		public Routes(Store store, Auth auth)
		{
			this.store = store;
			this.auth = auth;
			views = new Views(store);
		}

		static readonly string[] get = { "GET" }, post = { "POST" }, update = { "PUT", "PATCH" }, delete = { "DELETE" };

		public void Map(IEndpointRouteBuilder app)
		{
			void map(string[] verbs, string pattern, Func<Call, Reply> handler, bool bearer = true) =>
				app.MapMethods(pattern, verbs, context => Handle(context, handler, bearer));

			map(post, "oauth/token", Token, false);
			map(post, "api/password/reset", PasswordReset, false);
			map(post, "api/devices", Device);
			map(get, "api/profile", c => Reply.Json(views.Profile(c.User)));
			map(post, "api/profile", SaveProfile);
			map(update, "api/profile", SaveSettings);
			map(get, "api/dashboard", c => Reply.Json(store.Dashboard()));
			map(get, "api/data_lists", c => Reply.Json(views.DataLists()));

			map(get, "api/messages/status", MessageStatus);
			map(get, "api/messages", Messages);
			map(update, "api/messages/{id}", ReadMessage);
			map(delete, "api/messages/{id}", DeleteMessage);

			map(get, "api/assets", Assets);
			map(get, "api/assets/{id}", c => WithAsset(c, a => Reply.Json(views.Asset(a))));
			map(update, "api/assets/{id}", UpdateUnitNumber);
			map(get, "api/assets/{id}/scheduled_maintenances", Operations);
			map(update, "api/assets/{id}/scheduled_maintenances/{opId}", ResetOperation);
			map(get, "api/assets/{id}/cases", AssetCases);
			map(get, "api/assets/{id}/faults", c => WithAsset(c, a => c.Page(SortFaults(store.FaultsOfAsset(a.Id)), f => views.Fault(f))));
			map(get, "api/assets/{id}/warranty", c => WithAsset(c, a => c.Page(store.WarrantyOf(a.Id).OrderByDescending(w => w.EndDate), views.Warranty)));

			map(get, "api/cases", Cases);
			map(get, "api/cases/{id}", c => WithCase(c, k => Reply.Json(views.Case(k, c.User))));
			map(get, "api/cases/{id}/faults", c => WithCase(c, k => c.Page(SortFaults(store.FaultsOfCase(k.Id)), f => views.Fault(f))));
			map(get, "api/cases/{id}/notes", c => WithCase(c, k => Reply.Json(new JsonArray(
				store.Data.Notes.Where(n => n.CaseId == k.Id).OrderBy(n => n.SentAt).ThenBy(n => n.Id).Select(n => (JsonNode)views.Note(n, c.User)).ToArray()))));
			map(post, "api/cases/{id}/notes", SendNote);
			map(update, "api/cases/{id}/notes/{noteId}", ReadNote);
			map(get, "api/cases/{id}/recipients", Recipients);
			map(update, "api/cases/{id}/versions/{version}", UpdateEstimate);
			map(get, "api/cases/{id}/estimate", c => WithCase(c, k => string.IsNullOrEmpty(k.EstimateTotal)
				? Reply.Fail(404, "No estimate for this case") : Reply.Json(views.Estimate(k))));

			map(post, "api/service_requests", NewServiceRequest);
			map(get, "api/service_requests/{id}", c => WithCase(c, k => Reply.Json(views.Case(k, c.User))));
			map(update, "api/service_requests/{id}", CancelServiceRequest);

			map(get, "api/service_providers", Providers);
			map(get, "api/service_providers/{id}", c => store.ProviderById(c.Route("id")) is Provider p
				? Reply.Json(views.Provider(p)) : Reply.Fail(404, "Service provider not found"));

			map(get, "fault_codes", c => c.Page(SortFaults(store.Data.Faults.GroupBy(f => f.FaultCode).Select(g => g.First())), f => views.Fault(f)));
		}

		/// <summary>
		/// Checks the Bearer token (when the route needs one), reads the JSON body, runs the
		/// handler under the store's lock and writes its reply.
		/// </summary>
		async Task Handle(HttpContext context, Func<Call, Reply> handler, bool bearer)
		{
			var call = new Call { Context = context };
			Reply reply = null;
			if (bearer)
			{
				var header = Auth.Parse(context.Request.Headers.Authorization);
				string reason = "Missing access token";
				var userId = header.Scheme == "Bearer" ? auth.Check(header.Value, out reason) : null;
				call.User = userId == null ? null : store.UserById(userId.Value);
				if (call.User == null)
					reply = Reply.Fail(401, userId == null ? reason : "Unknown user");
			}
			if (reply == null)
			{
				var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
				try
				{
					call.Body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
				}
				catch (JsonException)
				{
					reply = Reply.Fail(400, "Malformed JSON body");
				}
			}
			if (reply == null)
			{
				try
				{
					lock (store.Sync)
						reply = handler(call);
				}
				catch (Exception ex)
				{
					reply = Reply.Fail(500, "Server error: " + ex.Message);
				}
			}
			await reply.Write(context);
		}

		#region Auth, profile, devices
		/// <summary>
		/// Password and refresh grants. A Basic header must name a seed client; a Bearer header
		/// (the app sends its stale token here) or none is accepted.
		/// </summary>
		Reply Token(Call c)
		{
			var header = Auth.Parse(c.Context.Request.Headers.Authorization);
			if (header.Scheme == "Basic" && !store.Data.Clients.Any(k => k.Id == header.Value && k.Secret == header.Secret))
				return Reply.Fail(401, "Invalid client credentials");
			switch (c.Text("grant_type") ?? c.Text("grantType"))
			{
				case "password":
					var username = c.Text("username");
					var user = store.Data.Users.FirstOrDefault(u => u.Password != null && string.Equals(u.Username, username?.Trim(), StringComparison.OrdinalIgnoreCase));
					if (user == null || user.Password != c.Text("password"))
						return Reply.Fail(401, "Invalid username or password");
					return Reply.Json(auth.Issue(user.Id));
				case "refresh_token":
					var userId = auth.UseRefresh(c.Text("refresh_token") ?? c.Text("refreshToken"));
					return userId == null ? Reply.Fail(401, "Invalid refresh token") : Reply.Json(auth.Issue(userId.Value));
				default:
					return Reply.Fail(400, "Unsupported grant type");
			}
		}

		/// <summary>
		/// One path, two uses: {email} asks for a reset link (before login, with client Basic
		/// credentials); {currentPassword,newPassword,confirmPassword} changes the signed-in user's
		/// password, 422 when the current one is wrong.
		/// </summary>
		Reply PasswordReset(Call c)
		{
			var header = Auth.Parse(c.Context.Request.Headers.Authorization);
			if (!c.Has("currentPassword") && c.Has("email"))
			{
				if (header.Scheme == "Basic" && !store.Data.Clients.Any(k => k.Id == header.Value && k.Secret == header.Secret))
					return Reply.Fail(401, "Invalid client credentials");
				var email = c.Text("email")?.Trim() ?? "";
				if (!email.Contains('@'))
					return Reply.Fail(422, "Invalid email address");
				var known = store.Data.Users.Any(u => u.Password != null && string.Equals(u.Username, email, StringComparison.OrdinalIgnoreCase));
				store.PasswordResets.Add((email, Store.Now, known));
				return Reply.Empty();
			}
			string reason = "Missing access token";
			var userId = header.Scheme == "Bearer" ? auth.Check(header.Value, out reason) : null;
			if (userId == null)
				return Reply.Fail(401, reason);
			var user = store.UserById(userId.Value);
			if (user.Password != c.Text("currentPassword"))
				return Reply.Fail(422, "Current password is incorrect");
			var password = c.Text("newPassword");
			if (string.IsNullOrEmpty(password))
				return Reply.Fail(400, "New password is required");
			if (c.Has("confirmPassword") && c.Text("confirmPassword") != password)
				return Reply.Fail(400, "New passwords do not match");
			user.Password = password;
			return Reply.Empty();
		}

		Reply Device(Call c)
		{
			var token = c.Text("push_token");
			if (!store.Devices.TryGetValue(c.User.Id, out var list))
				store.Devices[c.User.Id] = list = new List<JsonObject>();
			list.RemoveAll(d => (string)d["push_token"] == token);
			list.Add(new JsonObject { ["push_token"] = token, ["type"] = c.Text("type"), ["status"] = c.Text("status"), ["at"] = Views.Date(Store.Now) });
			return Reply.Empty();
		}

		Reply SaveProfile(Call c)
		{
			var p = c.User.Profile;
			var email = c.Has("email") ? c.Text("email")?.Trim() : p.Email;
			if (string.IsNullOrEmpty(email) || !email.Contains('@'))
				return Reply.Fail(422, "Invalid email address");
			if (c.Has("firstName") && string.IsNullOrWhiteSpace(c.Text("firstName")))
				return Reply.Fail(422, "First name is required");
			p.Email = email;
			p.FirstName = c.Has("firstName") ? c.Text("firstName") : p.FirstName;
			p.LastName = c.Has("lastName") ? c.Text("lastName") : p.LastName;
			p.JobTitle = c.Has("jobTitle") ? c.Text("jobTitle") : p.JobTitle;
			p.CompanyName = c.Has("companyName") ? c.Text("companyName") : p.CompanyName;
			p.Phone = c.Has("phone") ? c.Text("phone") : p.Phone;
			p.EmailAllowed = c.Bool("emailAllowed") ?? p.EmailAllowed;
			p.SmsAllowed = c.Bool("smsAllowed") ?? p.SmsAllowed;
			return Reply.Json(views.Profile(c.User));
		}

		Reply SaveSettings(Call c)
		{
			if ((c.Has("emailAllowed") && c.Bool("emailAllowed") == null) || (c.Has("smsAllowed") && c.Bool("smsAllowed") == null))
				return Reply.Fail(422, "Settings must be true or false");
			c.User.Profile.EmailAllowed = c.Bool("emailAllowed") ?? c.User.Profile.EmailAllowed;
			c.User.Profile.SmsAllowed = c.Bool("smsAllowed") ?? c.User.Profile.SmsAllowed;
			return Reply.Json(views.Profile(c.User));
		}
		#endregion

		#region Messages
		IEnumerable<Message> MessagesOf(User user) => store.Data.Messages.Where(m => !m.DeletedBy.Contains(user.Id));

		Reply MessageStatus(Call c) =>
			Reply.Json(new JsonObject { ["totalUnReadCount"] = MessagesOf(c.User).Count(m => !m.ReadBy.Contains(c.User.Id)) });

		Reply Messages(Call c)
		{
			var scope = c.Query("scope");
			if (!string.IsNullOrEmpty(scope) && scope != "message" && scope != "event" && scope != "alert")
				return Reply.Fail(400, "Unknown message scope");
			var list = MessagesOf(c.User).Where(m => string.IsNullOrEmpty(scope) || m.Type == scope).OrderByDescending(m => m.SentAt);
			return c.Page(list, m => views.Message(m, c.User));
		}

		Reply ReadMessage(Call c)
		{
			var message = MessagesOf(c.User).FirstOrDefault(m => m.Id == c.Route("id"));
			if (message == null)
				return Reply.Fail(404, "Message not found");
			var status = c.Text("status") ?? "read";
			if (status != "read" && status != "unread")
				return Reply.Fail(422, "Status must be read or unread");
			message.ReadBy.Remove(c.User.Id);
			if (status == "read")
				message.ReadBy.Add(c.User.Id);
			return Reply.Empty();
		}

		Reply DeleteMessage(Call c)
		{
			var message = MessagesOf(c.User).FirstOrDefault(m => m.Id == c.Route("id"));
			if (message == null)
				return Reply.Fail(404, "Message not found");
			message.DeletedBy.Add(c.User.Id);
			return Reply.Empty();
		}
		#endregion

		#region Assets
		Reply WithAsset(Call c, Func<Asset, Reply> then) =>
			int.TryParse(c.Route("id"), out var id) && store.AssetById(id) is Asset asset ? then(asset) : Reply.Fail(404, "Asset not found");

		static IEnumerable<Fault> SortFaults(IEnumerable<Fault> faults) =>
			faults.OrderByDescending(f => f.IsActive).ThenByDescending(f => f.Severity.Level).ThenByDescending(f => f.ReportedAt);

		Reply Assets(Call c)
		{
			var filter = store.AssetFilter(c.Query);
			if (filter == null)
				return Reply.Fail(400, "Unknown asset filter");
			return c.Page(store.Data.Assets.Where(filter).OrderBy(a => a.UnitNumber, StringComparer.OrdinalIgnoreCase), views.Asset);
		}

		Reply UpdateUnitNumber(Call c) => WithAsset(c, asset =>
		{
			var unit = c.Text("unitNumber")?.Trim();
			if (string.IsNullOrEmpty(unit))
				return Reply.Fail(422, "Unit number is required");
			if (store.Data.Assets.Any(a => a != asset && string.Equals(a.UnitNumber, unit, StringComparison.OrdinalIgnoreCase)))
				return Reply.Fail(409, "Unit number already in use");
			asset.UnitNumber = unit;
			return Reply.Empty();
		});

		Reply Operations(Call c) => WithAsset(c, asset =>
		{
			var reply = Reply.Json(new JsonArray(store.OperationsOf(asset.Id).Select(o => (JsonNode)views.Operation(o)).ToArray()));
			reply.Headers["X-Total-Count"] = reply.Body.AsArray().Count.ToString();
			reply.Headers["X-Page"] = "1";
			return reply;
		});

		/// <summary>
		/// Records a service as done: lastService takes the date, reading and engine hours sent
		/// (each defaulting to now / the asset's current value); nextService and the status
		/// follow from the operation's interval.
		/// </summary>
		Reply ResetOperation(Call c) => WithAsset(c, asset =>
		{
			var op = store.OperationsOf(asset.Id).FirstOrDefault(o => o.Id.ToString() == c.Route("opId"));
			if (op == null)
				return Reply.Fail(404, "Scheduled maintenance not found");
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			var date = Store.Now;
			var text = c.Text("date");
			if (!string.IsNullOrEmpty(text) && !DateTime.TryParse(text, inv, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out date))
				return Reply.Fail(422, "Invalid service date");
			if (date > Store.Now.AddDays(1))
				return Reply.Fail(422, "Service date is in the future");
			long reading = asset.Odometer.Reading;
			text = c.Text("reading");
			if (!string.IsNullOrEmpty(text))
			{
				if (!double.TryParse(text.Replace(",", ""), System.Globalization.NumberStyles.Float, inv, out var value) || value < 0)
					return Reply.Fail(422, "Invalid odometer reading");
				reading = (long)Math.Round(value);
			}
			double hours = asset.EngineHours;
			text = c.Text("engineHours");
			if (!string.IsNullOrEmpty(text) && (!double.TryParse(text.Replace(",", ""), System.Globalization.NumberStyles.Float, inv, out hours) || hours < 0))
				return Reply.Fail(422, "Invalid engine hours");
			op.LastService = new Service { Date = date, Reading = reading, EngineHours = hours };
			if (reading > asset.Odometer.Reading)
				asset.Odometer = new Odometer { Reading = reading, Unit = asset.Odometer.Unit, ReadAt = date };
			asset.EngineHours = Math.Max(asset.EngineHours, hours);
			return Reply.Empty();
		});

		Reply AssetCases(Call c) => WithAsset(c, asset =>
		{
			var filter = store.CaseFilter(c.Query);
			if (filter == null)
				return Reply.Fail(400, "Unknown case filter");
			return c.Page(store.SortCases(store.CasesOf(asset.Id).Where(filter)), k => views.Case(k, c.User));
		});
		#endregion

		#region Cases and notes
		Reply WithCase(Call c, Func<Case, Reply> then) =>
			store.CaseById(c.Route("id")) is Case found ? then(found) : Reply.Fail(404, "Case not found");

		Reply Cases(Call c)
		{
			var filter = store.CaseFilter(c.Query);
			if (filter == null)
				return Reply.Fail(400, "Unknown case filter");
			return c.Page(store.SortCases(store.Data.Cases.Where(filter)), k => views.Case(k, c.User));
		}

		Reply SendNote(Call c) => WithCase(c, k =>
		{
			var text = c.Text("message");
			if (string.IsNullOrWhiteSpace(text))
				return Reply.Fail(422, "Note text is required");
			var recipients = new List<Party>();
			foreach (var item in ((c.Body as JsonObject)?["recipients"] as JsonArray) ?? new JsonArray())
			{
				int.TryParse(item?["userId"]?.ToString(), out var userId);
				int.TryParse(item?["groupId"]?.ToString(), out var groupId);
				var user = store.UserById(userId);
				if (user == null)
					return Reply.Fail(422, "Unknown recipient");
				if (!recipients.Any(r => r.UserId == userId))
					recipients.Add(new Party { UserId = userId, GroupId = store.GroupById(groupId) != null ? groupId : user.GroupId });
			}
			if (recipients.Count == 0)
				return Reply.Fail(422, "Select at least one recipient");
			var note = new Note
			{
				Id = store.Data.Notes.Select(n => n.Id).DefaultIfEmpty(0).Max() + 1, CaseId = k.Id, Message = text.Trim(),
				Sender = new Party { UserId = c.User.Id, GroupId = c.User.GroupId }, Recipients = recipients, SentAt = Store.Now,
				ReadBy = new List<int> { c.User.Id }
			};
			store.Data.Notes.Add(note);
			return Reply.Json(views.Note(note, c.User));
		});

		Reply ReadNote(Call c) => WithCase(c, k =>
		{
			var note = store.Data.Notes.FirstOrDefault(n => n.CaseId == k.Id && n.Id.ToString() == c.Route("noteId"));
			if (note == null)
				return Reply.Fail(404, "Note not found");
			var status = c.Text("status") ?? "read";
			if (status != "read" && status != "unread")
				return Reply.Fail(422, "Status must be read or unread");
			note.ReadBy.Remove(c.User.Id);
			if (status == "read")
				note.ReadBy.Add(c.User.Id);
			return Reply.Empty();
		});

		/// <summary>Everyone on the case but the caller, each with a user and a group.</summary>
		Reply Recipients(Call c) => WithCase(c, k => Reply.Json(new JsonArray(k.Recipients
			.Where(r => r.UserId != c.User.Id && store.UserById(r.UserId) != null && store.GroupById(r.GroupId) != null)
			.GroupBy(r => r.UserId).Select(g => (JsonNode)views.Party(g.First())).ToArray())));

		/// <summary>
		/// Approves or declines the estimate of the given version; a stale version gets 409. The
		/// reply is the updated case, which the app parses into the case on screen.
		/// </summary>
		Reply UpdateEstimate(Call c) => WithCase(c, k =>
		{
			if (c.Route("version") != k.Version.ToString() || (c.Has("versionNumber") && c.Text("versionNumber") != k.Version.ToString()))
				return Reply.Fail(409, "The estimate has changed; refresh and try again");
			if (!store.IsWaitingApproval(k))
				return Reply.Fail(409, "The estimate is not waiting for approval");
			var decision = c.Text("approvalStatus")?.Trim().ToLowerInvariant();
			if (decision != "approved" && decision != "declined")
				return Reply.Fail(422, "Approval status must be approved or declined");
			k.ApprovalStatus = decision == "approved" ? "Approved" : "Declined";
			k.ApprovalComment = c.Text("comments");
			var po = c.Text("pOnumber") ?? c.Text("poNumber");
			if (!string.IsNullOrWhiteSpace(po))
				k.PoNumber = po.Trim();
			k.RepairStatus = decision == "approved" ? "In Progress" : "Estimate Declined";
			k.Version++;
			return Reply.Json(views.Case(k, c.User));
		});
		#endregion

		#region Service requests and providers
		Reply NewServiceRequest(Call c)
		{
			var asset = int.TryParse(c.Text("assetId"), out var assetId) ? store.AssetById(assetId) : null;
			if (asset == null)
				return Reply.Fail(422, "Unknown asset");
			var provider = store.ProviderById(c.Text("serviceProviderId"));
			if (provider == null)
				return Reply.Fail(422, "Unknown service provider");
			var reason = store.Data.DataLists.ReasonsForRepair.FirstOrDefault(r => r.Code == c.Text("reasonForRepair"));
			if (reason == null)
				return Reply.Fail(422, "Choose a reason for repair");
			var code = c.Text("complaint");
			var complaint = store.Data.DataLists.Complaints.FirstOrDefault(x => x.Code == code);
			if (!string.IsNullOrEmpty(code) && complaint == null)
				return Reply.Fail(422, "Unknown complaint");
			var description = c.Text("complaintDescription");
			var recipients = store.Data.Users.Where(u => u.GroupId == c.User.GroupId).Select(u => new Party { UserId = u.Id, GroupId = u.GroupId })
				.Concat(provider.ContactIds.Select(store.UserById).Where(u => u != null).Select(u => new Party { UserId = u.Id, GroupId = u.GroupId })).ToList();
			var k = new Case
			{
				Id = (store.Data.Cases.Select(x => long.TryParse(x.Id, out var n) ? n : 0).DefaultIfEmpty(100000).Max() + 1).ToString(),
				AssetId = asset.Id, ServiceProviderId = provider.Id, State = "open", RequestStatus = "Pending", ReasonForRepair = reason.Code,
				Complaint = new Complaint
				{
					Component = complaint?.Description ?? reason.Description,
					Description = string.IsNullOrWhiteSpace(description) ? complaint?.Description ?? "" : description.Trim()
				},
				Description = c.Text("notes"), OpenedAt = Store.Now, Recipients = recipients,
				DefaultRecipient = recipients.FirstOrDefault(r => provider.ContactIds.Contains(r.UserId))
			};
			store.Data.Cases.Add(k);
			return Reply.Json(new JsonObject
			{
				["id"] = k.Id, ["requestStatus"] = k.RequestStatus, ["repairReason"] = reason.Code, ["assetId"] = asset.Id.ToString(),
				["complaint"] = code ?? "", ["complaintDescription"] = description, ["notes"] = k.Description, ["serviceProviderId"] = provider.Id
			});
		}

		Reply CancelServiceRequest(Call c) => WithCase(c, k =>
		{
			if (!k.IsRequest)
				return Reply.Fail(409, "This case is not a service request");
			if (k.RequestStatus != "Pending")
				return Reply.Fail(409, $"The request is already {k.RequestStatus.ToLowerInvariant()}");
			k.RequestStatus = "Canceled";
			return Reply.Json(views.Case(k, c.User));
		});

		/// <summary>
		/// Filters by each search-filter category sent (a provider matches when it offers any of
		/// the comma-joined options), then by location and radius (miles) nearest first.
		/// An unknown location, or a search (paged) that finds no provider, answers 500, which the
		/// app shows as "no providers for location"; the unpaged lookup by position answers [].
		/// </summary>
		Reply Providers(Call c)
		{
			IEnumerable<Provider> list = store.Data.ServiceProviders;
			foreach (var key in c.Context.Request.Query.Keys)
			{
				var category = store.CategoryOf(key);
				if (category == null)
					continue;
				var wanted = c.Query(key).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				if (wanted.Length > 0)
					list = list.Where(p => p.Attributes.TryGetValue(category, out var offered) && offered.Intersect(wanted, StringComparer.OrdinalIgnoreCase).Any());
			}
			Point origin = null;
			if (!string.IsNullOrWhiteSpace(c.Query("location")))
			{
				origin = store.ResolveLocation(c.Query("location"));
				if (origin == null)
					return Reply.Fail(500, "Location not found");
				double radius = double.MaxValue;
				if (!string.IsNullOrWhiteSpace(c.Query("radius")) && !double.TryParse(c.Query("radius"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out radius))
					return Reply.Fail(400, "Invalid radius");
				double miles(Provider p) => Store.Miles(origin.Lat, origin.Lon, p.Address.Location.Lat, p.Address.Location.Lon);
				list = list.Where(p => p.Address.Location != null && miles(p) <= radius).OrderBy(miles);
			}
			else
				list = list.OrderBy(p => p.CompanyName, StringComparer.OrdinalIgnoreCase);
			if (c.Query("page") != null && !list.Any())
				return Reply.Fail(500, "No service providers found");
			return c.Page(list, p => views.Provider(p, origin));
		}
		#endregion
	}
}
