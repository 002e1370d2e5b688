// Part of the backend server stand-in (see StubServer.cs): its in-memory data.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Rendator.Stubs
{
	/// <summary>
	/// The in-memory data of the server stand-in: seed.json loaded once, then changed by the
	/// routes. Every status, colour and count the app shows is computed here from the records, so
	/// a write is seen by the next read. Callers hold Sync while they read or write.
	/// </summary>
	class Store
	{
		public readonly object Sync = new();
		public readonly Seed Data;
		public readonly List<(string Email, DateTime At, bool Known)> PasswordResets = new();
		public readonly Dictionary<int, List<JsonObject>> Devices = new();

		static readonly JsonSerializerOptions options = new() { PropertyNameCaseInsensitive = true, IncludeFields = true };
		static readonly Regex isoDate = new(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}Z$");

		Store(Seed data)
		{
			Data = data;
		}

		public static DateTime Now => DateTime.UtcNow.AddTicks(-(DateTime.UtcNow.Ticks % TimeSpan.TicksPerSecond));

		#region Loading
		/// <summary>
		/// Reads seed.json beside the server assembly (or, failing that, the copy embedded in it).
		/// The seed's dates are written relative to its "asOf" day; every date is moved by whole
		/// days so that "asOf" becomes today, which keeps past-due, downtime and expiry filters
		/// meaningful whenever the server runs.
		/// </summary>
		public static Store Load()
		{
			var root = JsonNode.Parse(ReadSeedText());
			var asOf = DateTime.Parse((string)root["asOf"], null, System.Globalization.DateTimeStyles.AdjustToUniversal);
			ShiftDates(root, (DateTime.UtcNow.Date - asOf.Date).Days);
			return new Store(root.Deserialize<Seed>(options));
		}

		static string ReadSeedText()
		{
			foreach (var dir in new[] { Path.GetDirectoryName(typeof(Store).Assembly.Location), AppContext.BaseDirectory })
			{
				var path = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "seed.json");
				if (path != null && File.Exists(path))
					return File.ReadAllText(path);
			}
			using var stream = typeof(Store).Assembly.GetManifestResourceStream("Rendator.Stubs.seed.json");
			using var reader = new StreamReader(stream ?? throw new FileNotFoundException("seed.json not found"));
			return reader.ReadToEnd();
		}

		static void ShiftDates(JsonNode node, int days)
		{
			if (node is JsonObject obj)
			{
				foreach (var key in obj.Select(p => p.Key).ToList())
				{
					var child = obj[key];
					if (child is JsonValue value && value.TryGetValue(out string text) && isoDate.IsMatch(text))
						obj[key] = DateTime.Parse(text, null, System.Globalization.DateTimeStyles.AdjustToUniversal).AddDays(days).ToString("yyyy-MM-ddTHH:mm:ssZ");
					else if (child != null)
						ShiftDates(child, days);
				}
			}
			else if (node is JsonArray array)
			{
				foreach (var child in array)
					if (child != null)
						ShiftDates(child, days);
			}
		}
		#endregion

		#region Lookups
		public User UserById(int id) => Data.Users.FirstOrDefault(u => u.Id == id);
		public Group GroupById(int id) => Data.Groups.FirstOrDefault(g => g.Id == id);
		public Asset AssetById(int id) => Data.Assets.FirstOrDefault(a => a.Id == id);
		public Provider ProviderById(string id) => Data.ServiceProviders.FirstOrDefault(p => string.Equals(p.Id, id?.Trim(), StringComparison.OrdinalIgnoreCase));
		public Case CaseById(string id) => Data.Cases.FirstOrDefault(c => c.Id == id);
		public IEnumerable<Fault> FaultsOfAsset(int assetId) => Data.Faults.Where(f => f.AssetId == assetId);
		public IEnumerable<Fault> FaultsOfCase(string caseId) => Data.Faults.Where(f => f.CaseId == caseId);
		public IEnumerable<WarrantyItem> WarrantyOf(int assetId) => Data.Warranties.Where(w => w.AssetId == assetId);
		public IEnumerable<Operation> OperationsOf(int assetId) => Data.Operations.Where(o => o.AssetId == assetId);
		public IEnumerable<Case> CasesOf(int assetId) => Data.Cases.Where(c => c.AssetId == assetId);
		public bool IsUptime(Case c) => string.Equals(c.ServiceProviderId, Data.DataLists.OemCallCenter, StringComparison.OrdinalIgnoreCase);
		#endregion

		#region Asset statuses
		/// <summary>Worst colour of the asset's active faults, or null when it has none.</summary>
		public string SeverityColor(IEnumerable<Fault> faults)
		{
			var list = faults.ToList();
			if (list.Count == 0)
				return null;
			return list.Any(f => f.Severity.Color == "red") ? "red" : "yellow";
		}

		public (DateTime? Date, long? Reading, double? Hours) NextService(Operation op)
		{
			var last = op.LastService;
			return (op.Interval.Months > 0 ? last.Date.AddMonths(op.Interval.Months) : null,
				op.Interval.Miles > 0 ? last.Reading + op.Interval.Miles : null,
				op.Interval.EngineHours > 0 ? last.EngineHours + op.Interval.EngineHours : null);
		}

		/// <summary>"overdue" when any limit (date, miles, engine hours) is passed, "due" when one is within 30 days, 1,000 mi or 50 h, else "ok".</summary>
		public string OperationStatus(Operation op)
		{
			var asset = AssetById(op.AssetId);
			var next = NextService(op);
			var now = Now;
			if (next.Date < now || asset.Odometer.Reading >= next.Reading || asset.EngineHours >= next.Hours)
				return "overdue";
			if (next.Date < now.AddDays(30) || asset.Odometer.Reading >= next.Reading - 1000 || asset.EngineHours >= next.Hours - 50)
				return "due";
			return "ok";
		}

		public string PmStatus(Asset asset)
		{
			var statuses = OperationsOf(asset.Id).Select(OperationStatus).ToList();
			if (statuses.Count == 0)
				return "grey";
			return statuses.Contains("overdue") ? "red" : statuses.Contains("due") ? "yellow" : "green";
		}

		/// <summary>"grey" without an active warranty, "yellow" when one ends within 60 days, else "green".</summary>
		public string WarrantyStatus(Asset asset)
		{
			var now = Now;
			var active = WarrantyOf(asset.Id).Where(w => w.StartDate <= now && w.EndDate >= now).ToList();
			if (active.Count == 0)
				return "grey";
			return active.Any(w => w.EndDate < now.AddDays(60)) ? "yellow" : "green";
		}

		public string CampaignsStatus(Asset asset) => asset.Campaigns.Count > 0 ? "yellow" : "green";

		public string AssetFilterColor(Asset asset)
		{
			var severity = SeverityColor(FaultsOfAsset(asset.Id).Where(f => f.IsActive));
			var pm = PmStatus(asset);
			if (severity == "red" || pm == "red")
				return "red";
			if (severity == "yellow" || pm == "yellow" || CasesOf(asset.Id).Any(c => c.IsOpen))
				return "yellow";
			return "green";
		}
		#endregion

		#region Case statuses
		public static string Duration(TimeSpan span)
		{
			if (span < TimeSpan.Zero)
				span = TimeSpan.Zero;
			return span.Days > 0 ? $"{span.Days} days {span.Hours} hrs" : $"{span.Hours} hrs {span.Minutes} min";
		}

		public TimeSpan Downtime(Case c) => (c.ClosedAt ?? Now) - c.OpenedAt;

		public bool IsWaitingApproval(Case c) => c.IsOpen && (c.ApprovalStatus ?? "").Contains("Waiting", StringComparison.OrdinalIgnoreCase);

		public string FollowUpColor(Case c)
		{
			if (c.FollowUpTime == null || !c.IsOpen)
				return null;
			return c.FollowUpTime < Now ? "red" : c.FollowUpTime < Now.AddHours(24) ? "yellow" : "green";
		}

		public string CaseFilterColor(Case c)
		{
			if (!c.IsOpen)
				return "grey";
			if ((c.Etr != null && c.Etr < Now && !c.IsRequest) || SeverityColor(FaultsOfCase(c.Id)) == "red")
				return "red";
			if (IsWaitingApproval(c) || c.RepairStatus == "Hold Auth." || c.RequestStatus == "Pending")
				return "yellow";
			return "green";
		}

		/// <summary>Notes of the case that someone else sent and the user has not read.</summary>
		public int UnreadNotes(Case c, User user) =>
			Data.Notes.Count(n => n.CaseId == c.Id && n.Sender.UserId != user.Id && !n.ReadBy.Contains(user.Id));
		#endregion

		#region List filters
		/// <summary>
		/// The asset list's query filters (dashboard urls use the same keys): severity=red|yellow,
		/// status=pm_overdue|pm_due|campaigns|warranty_expiring|active_cases, unit_no, vin. Null
		/// for an unknown value.
		/// </summary>
		public Func<Asset, bool> AssetFilter(Func<string, string> query)
		{
			string severity = query("severity"), status = query("status"), unit = query("unit_no"), vin = query("vin");
			Func<Asset, bool> byStatus = status switch
			{
				null or "" or "all" => a => true,
				"pm_overdue" => a => PmStatus(a) == "red",
				"pm_due" => a => PmStatus(a) == "yellow",
				"campaigns" => a => a.Campaigns.Count > 0,
				"warranty_expiring" => a => WarrantyStatus(a) == "yellow",
				"active_cases" => a => CasesOf(a.Id).Any(c => c.IsOpen),
				_ => null
			};
			if (byStatus == null || !(string.IsNullOrEmpty(severity) || severity == "red" || severity == "yellow"))
				return null;
			return a => byStatus(a)
				&& (string.IsNullOrEmpty(severity) || SeverityColor(FaultsOfAsset(a.Id).Where(f => f.IsActive)) == severity)
				&& Contains(a.UnitNumber, unit) && Contains(a.VinNumber, vin);
		}

		/// <summary>
		/// The case list's query filters: scope=open (default)|closed|all|service_requests|uptime,
		/// status=downtime|waiting_approval|hold|past_due_etr|past_due_followup, asset_id, unit_no,
		/// vin. Null for an unknown value.
		/// </summary>
		public Func<Case, bool> CaseFilter(Func<string, string> query)
		{
			string scope = query("scope"), status = query("status"), unit = query("unit_no"), vin = query("vin"), assetId = query("asset_id");
			Func<Case, bool> byScope = scope switch
			{
				null or "" or "open" or "active" => c => c.IsOpen,
				"closed" => c => !c.IsOpen,
				"all" => c => true,
				"service_requests" => c => c.IsOpen && c.RequestStatus == "Pending",
				"uptime" => c => c.IsOpen && IsUptime(c),
				_ => null
			};
			Func<Case, bool> byStatus = status switch
			{
				null or "" or "all" => c => true,
				"downtime" => c => !c.IsRequest && Downtime(c) > TimeSpan.FromDays(2),
				"waiting_approval" => IsWaitingApproval,
				"hold" => c => c.RepairStatus == "Hold Auth." && !c.IsRequest,
				"past_due_etr" => c => !c.IsRequest && c.Etr != null && c.Etr < Now,
				"past_due_followup" => c => c.FollowUpTime != null && c.FollowUpTime < Now,
				_ => null
			};
			if (byScope == null || byStatus == null)
				return null;
			return c =>
			{
				var asset = AssetById(c.AssetId);
				return byScope(c) && byStatus(c) && Contains(asset.UnitNumber, unit) && Contains(asset.VinNumber, vin)
					&& (string.IsNullOrEmpty(assetId) || assetId == c.AssetId.ToString());
			};
		}

		static bool Contains(string value, string part) =>
			string.IsNullOrEmpty(part) || (value ?? "").Contains(part.Trim(), StringComparison.OrdinalIgnoreCase);

		public IEnumerable<Case> SortCases(IEnumerable<Case> cases) => cases.OrderByDescending(c => c.ClosedAt ?? c.OpenedAt).ThenByDescending(c => c.Id);
		#endregion

		#region Dashboard
		static readonly (string Name, string Priority, string Url)[] assetFilters =
		{
			("High Severity", "red", "api/assets?severity=red"),
			("Low Severity", "yellow", "api/assets?severity=yellow"),
			("PM Overdue", "red", "api/assets?status=pm_overdue"),
			("PM Due", "yellow", "api/assets?status=pm_due"),
			("Open Campaigns", "yellow", "api/assets?status=campaigns"),
			("Warranty Expiring", "yellow", "api/assets?status=warranty_expiring"),
			("With Active Cases", "green", "api/assets?status=active_cases"),
		};

		static readonly (string Name, string Priority, string Url)[] caseFilters =
		{
			("Downtime > 2 days", "red", "api/cases?status=downtime"),
			("Waiting Approval", "yellow", "api/cases?status=waiting_approval"),
			("Hold Auth.", "yellow", "api/cases?status=hold"),
			("Past Due ETR", "red", "api/cases?status=past_due_etr"),
			("Past Due Follow up", "red", "api/cases?status=past_due_followup"),
			("Service Requests", "grey", "api/cases?scope=service_requests"),
			("Uptime Center", "green", "api/cases?scope=uptime"),
		};

		/// <summary>
		/// Each filter is counted by running its own url's query through the list filter, so a
		/// tap on it lists exactly the number shown.
		/// </summary>
		public JsonArray Dashboard()
		{
			var assets = new JsonArray();
			foreach (var f in assetFilters)
				assets.Add(DashboardItem(f, Data.Assets.Count(AssetFilter(UrlQuery(f.Url)))));
			var cases = new JsonArray();
			foreach (var f in caseFilters)
				cases.Add(DashboardItem(f, Data.Cases.Count(CaseFilter(UrlQuery(f.Url)))));
			return new JsonArray(
				new JsonObject { ["category"] = "assets", ["total"] = Data.Assets.Count, ["filters"] = assets },
				new JsonObject { ["category"] = "cases", ["total"] = Data.Cases.Count(CaseFilter(_ => null)), ["filters"] = cases });
		}

		static JsonObject DashboardItem((string Name, string Priority, string Url) f, int total) =>
			new() { ["name"] = f.Name, ["total"] = total, ["priority"] = f.Priority, ["url"] = f.Url };

		static Func<string, string> UrlQuery(string url)
		{
			var pairs = url.Substring(url.IndexOf('?') + 1).Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
			return key => pairs.TryGetValue(key, out var v) ? v : null;
		}
		#endregion

		#region Service providers
		public static double Miles(double lat1, double lon1, double lat2, double lon2)
		{
			double rad(double d) => d * Math.PI / 180;
			var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
			return 3958.8 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		/// <summary>
		/// "lat,lon" gives that point; other text is matched against the seed's places, then
		/// against providers' city, postal code and street. Null when nothing matches.
		/// </summary>
		public Point ResolveLocation(string text)
		{
			text = (text ?? "").Trim();
			var parts = text.Split(',');
			// A phone in a comma-decimal culture formats "41,8,-87,6": rejoin it.
			if (parts.Length == 4)
				parts = new[] { parts[0] + "." + parts[1], parts[2] + "." + parts[3] };
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			if (parts.Length == 2 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, inv, out var lat)
				&& double.TryParse(parts[1], System.Globalization.NumberStyles.Float, inv, out var lon)
				&& Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180)
				return new Point { Lat = lat, Lon = lon };
			if (text.Length < 2)
				return null;
			bool matches(string name) => !string.IsNullOrEmpty(name) &&
				(text.Contains(name, StringComparison.OrdinalIgnoreCase) || name.Contains(text, StringComparison.OrdinalIgnoreCase));
			var place = Data.Places.FirstOrDefault(p => matches(p.Name));
			if (place != null)
				return new Point { Lat = place.Lat, Lon = place.Lon };
			var provider = Data.ServiceProviders.FirstOrDefault(p => p.Address.Location != null &&
				(matches(p.Address.City) || matches(p.Address.PostalCode) || matches(p.Address.Street)));
			return provider?.Address.Location;
		}

		/// <summary>
		/// A query key names a search-filter category in ProperCase ("Payment Types" for
		/// "paymentTypes"); null when it names none.
		/// </summary>
		public string CategoryOf(string key)
		{
			var wanted = key.Replace(" ", "");
			return Data.DataLists.SearchFilters.Select(f => f.Category)
				.FirstOrDefault(c => string.Equals(c, wanted, StringComparison.OrdinalIgnoreCase));
		}
		#endregion
	}
}
