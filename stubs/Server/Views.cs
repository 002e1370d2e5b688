// Part of the backend server stand-in (see StubServer.cs): store records as the JSON the app reads.
using System.Text.Json.Nodes;

namespace Rendator.Stubs
{
	/// <summary>
	/// Turns store records into the JSON the app's parsers read (Asset.cs, Case.cs,
	/// ServiceProvider.cs, Note.cs, Diagnostic.cs, Warranty.cs, Opeartion.cs, ProfileModel.cs, the
	/// Message class): camelCase keys, ISO-8601 UTC dates, numbers as numbers.
	/// </summary>
	class Views
	{
		readonly Store store;

		public Views(Store store)
		{
			this.store = store;
		}

		public static string Date(DateTime? value) => value?.ToString("yyyy-MM-ddTHH:mm:ssZ");

		static JsonObject Point(Point p) => p == null ? null : new JsonObject { ["lat"] = p.Lat, ["lon"] = p.Lon };

		public JsonObject Profile(User user)
		{
			var p = user.Profile;
			return new JsonObject
			{
				["firstName"] = p.FirstName, ["lastName"] = p.LastName, ["jobTitle"] = p.JobTitle, ["companyName"] = p.CompanyName,
				["phone"] = p.Phone, ["email"] = p.Email, ["emailAllowed"] = p.EmailAllowed, ["smsAllowed"] = p.SmsAllowed
			};
		}

		/// <summary>{user, group} as notes and recipient lists carry them.</summary>
		public JsonObject Party(Party party)
		{
			var user = store.UserById(party.UserId);
			var group = store.GroupById(party.GroupId);
			return new JsonObject
			{
				["user"] = user == null ? null : new JsonObject
				{
					["id"] = user.Id, ["firstName"] = user.Profile.FirstName, ["lastName"] = user.Profile.LastName, ["email"] = user.Profile.Email
				},
				["group"] = group == null ? null : new JsonObject { ["id"] = group.Id, ["companyName"] = group.CompanyName }
			};
		}

		public JsonObject Asset(Asset a)
		{
			var faults = store.FaultsOfAsset(a.Id).ToList();
			var active = faults.Where(f => f.IsActive).ToList();
			var cases = store.CasesOf(a.Id).ToList();
			var campaigns = new JsonArray();
			foreach (var c in a.Campaigns)
				campaigns.Add(new JsonObject { ["name"] = c.Name });
			return new JsonObject
			{
				["id"] = a.Id, ["year"] = a.Year, ["make"] = a.Make, ["model"] = a.Model, ["engine"] = a.Engine,
				["unitNumber"] = a.UnitNumber, ["vinNumber"] = a.VinNumber,
				["odometer"] = new JsonObject { ["reading"] = a.Odometer.Reading, ["unit"] = a.Odometer.Unit, ["readAt"] = Date(a.Odometer.ReadAt) },
				["engineHours"] = a.EngineHours,
				["severityCount"] = active.Count, ["severityColor"] = store.SeverityColor(active),
				["hasFaults"] = active.Count > 0, ["hasActiveCases"] = cases.Any(c => c.IsOpen),
				["pmStatus"] = store.PmStatus(a), ["filterColor"] = store.AssetFilterColor(a),
				["warrantyStatus"] = store.WarrantyStatus(a), ["campaignsStatus"] = store.CampaignsStatus(a),
				["countDiagnostics"] = faults.Count, ["countActiveCases"] = cases.Count(c => c.IsOpen),
				["countWarranties"] = store.WarrantyOf(a.Id).Count(), ["countServiceHistories"] = cases.Count(c => !c.IsOpen),
				["countScheduledOperations"] = store.OperationsOf(a.Id).Count(),
				["qrCodeUrl"] = a.QrCodeUrl, ["location"] = Point(a.Location), ["campaigns"] = campaigns
			};
		}

		/// <summary>A provider; with origin given, relativeDistance in miles from it.</summary>
		public JsonObject Provider(Provider p, Point origin = null)
		{
			var hours = new JsonArray();
			foreach (var h in p.OperatingHours)
				hours.Add(new JsonObject { ["day"] = h.Day, ["open"] = h.Open, ["close"] = h.Close });
			var attributes = new JsonObject();
			foreach (var pair in p.Attributes)
				attributes[pair.Key] = new JsonArray(pair.Value.Select(v => (JsonNode)v).ToArray());
			var json = new JsonObject
			{
				["id"] = p.Id, ["companyName"] = p.CompanyName, ["phone"] = p.Phone, ["fax"] = p.Fax, ["timezone"] = p.Timezone,
				["address"] = new JsonObject
				{
					["street"] = p.Address.Street, ["street2"] = p.Address.Street2, ["city"] = p.Address.City,
					["region"] = p.Address.Region, ["postalCode"] = p.Address.PostalCode, ["location"] = Point(p.Address.Location)
				},
				["operatingHours"] = hours,
				["attributes"] = attributes
			};
			if (origin != null && p.Address.Location != null)
				json["relativeDistance"] = new JsonObject
				{
					["unit"] = "mi",
					["value"] = Math.Round(Store.Miles(origin.Lat, origin.Lon, p.Address.Location.Lat, p.Address.Location.Lon), 2),
					["origin"] = Point(origin)
				};
			return json;
		}

		/// <summary>One case as lists, details and the estimate reply carry it, seen by user.</summary>
		public JsonObject Case(Case c, User user)
		{
			var asset = store.AssetById(c.AssetId);
			var provider = store.ProviderById(c.ServiceProviderId);
			var faults = store.FaultsOfCase(c.Id).ToList();
			var reason = store.Data.DataLists.ReasonsForRepair.FirstOrDefault(r => r.Code == c.ReasonForRepair);
			var json = new JsonObject
			{
				["id"] = c.Id, ["unitNumber"] = asset.UnitNumber, ["state"] = c.IsOpen ? "open" : "closed",
				["complaint"] = c.Complaint == null ? null : new JsonObject { ["component"] = c.Complaint.Component, ["description"] = c.Complaint.Description },
				["description"] = c.Description, ["repairStatus"] = c.RepairStatus,
				["reasonForRepair"] = reason == null ? null : new JsonObject { ["code"] = reason.Code, ["description"] = reason.Description },
				["estimateTotal"] = c.EstimateTotal, ["invoiceTotal"] = c.InvoiceTotal, ["roNumber"] = c.RoNumber, ["poNumber"] = c.PoNumber,
				["invoiceId"] = c.InvoiceId, ["invoiceDate"] = Date(c.InvoiceDate),
				["approvalStatus"] = c.ApprovalStatus, ["approvalComment"] = c.ApprovalComment, ["version"] = c.Version,
				["etr"] = Date(c.Etr), ["followUpTime"] = Date(c.FollowUpTime), ["followUpColor"] = store.FollowUpColor(c),
				["openedAt"] = Date(c.OpenedAt), ["closedAt"] = Date(c.ClosedAt),
				["downtime"] = c.IsRequest ? null : Store.Duration(store.Downtime(c)),
				["atr"] = c.IsOpen ? null : Store.Duration(store.Downtime(c)),
				["severityCount"] = faults.Count, ["severityColor"] = store.SeverityColor(faults), ["hasFaults"] = faults.Count > 0,
				["filterColor"] = store.CaseFilterColor(c),
				["roUrl"] = c.RoUrl, ["invoiceUrl"] = c.InvoiceUrl,
				["unreadNotesCount"] = store.UnreadNotes(c, user),
				["location"] = Point(provider?.Address.Location),
				["asset"] = Asset(asset),
				["serviceProvider"] = provider == null ? null : Provider(provider),
				["defaultRecipient"] = c.DefaultRecipient == null ? null : Party(c.DefaultRecipient)
			};
			// Any non-empty requestStatus makes the app show a service-request card, so the key is
			// only sent for requests.
			if (c.IsRequest)
			{
				json["requestStatus"] = c.RequestStatus;
				json["reasonForDeclined"] = c.ReasonForDeclined;
				json["requestedAt"] = Date(c.OpenedAt);
			}
			return json;
		}

		public JsonObject Fault(Fault f, bool withRelated = true)
		{
			var asset = store.AssetById(f.AssetId);
			var snapshots = new JsonArray();
			foreach (var s in f.Snapshots)
				snapshots.Add(new JsonObject
				{
					["category"] = s.Category,
					["items"] = new JsonArray(s.Items.Select(i => (JsonNode)new JsonObject { ["description"] = i.Description, ["value"] = i.Value }).ToArray())
				});
			var related = new JsonArray();
			if (withRelated)
				foreach (var other in store.Data.Faults.Where(o => f.RelatedFaultIds.Contains(o.Id)))
					related.Add(Fault(other, false));
			return new JsonObject
			{
				["id"] = f.Id, ["assetId"] = f.AssetId, ["caseId"] = f.CaseId, ["componentId"] = f.ComponentId, ["failureMode"] = f.FailureMode,
				["status"] = f.Status, ["count"] = f.Count, ["ecuId"] = f.EcuId, ["location"] = f.Location, ["faultCode"] = f.FaultCode,
				["repairInstructionsUrl"] = f.RepairInstructionsUrl, ["additionalInfoUrl"] = f.AdditionalInfoUrl,
				["reportedAt"] = Date(f.ReportedAt),
				["severity"] = new JsonObject { ["level"] = f.Severity.Level, ["color"] = f.Severity.Color },
				["relatedFaults"] = related, ["snapshots"] = snapshots,
				["odometer"] = f.Odometer == null ? null : new JsonObject
				{
					["reading"] = f.Odometer, ["unit"] = asset.Odometer.Unit, ["readAt"] = Date(f.ReportedAt)
				}
			};
		}

		public JsonObject Warranty(WarrantyItem w) => new()
		{
			["oemId"] = w.OemId, ["type"] = w.Type, ["description"] = w.Description,
			["startDate"] = Date(w.StartDate), ["endDate"] = Date(w.EndDate), ["source"] = w.Source
		};

		public JsonObject Operation(Operation op)
		{
			var asset = store.AssetById(op.AssetId);
			var next = store.NextService(op);
			return new JsonObject
			{
				["id"] = op.Id, ["description"] = op.Description, ["status"] = store.OperationStatus(op),
				["interval"] = new JsonObject { ["months"] = op.Interval.Months, ["miles"] = op.Interval.Miles, ["engineHours"] = op.Interval.EngineHours },
				["nextService"] = new JsonObject
				{
					["date"] = Date(next.Date), ["reading"] = next.Reading, ["unit"] = asset.Odometer.Unit, ["engineHours"] = next.Hours
				},
				["lastService"] = new JsonObject
				{
					["date"] = Date(op.LastService.Date), ["reading"] = op.LastService.Reading, ["unit"] = asset.Odometer.Unit,
					["engineHours"] = op.LastService.EngineHours
				}
			};
		}

		public JsonObject Note(Note n, User user) => new()
		{
			["id"] = n.Id, ["caseId"] = n.CaseId, ["sentAt"] = Date(n.SentAt),
			["status"] = n.Sender.UserId == user.Id || n.ReadBy.Contains(user.Id) ? "read" : "unread",
			["message"] = n.Message, ["sender"] = Party(n.Sender),
			["recipients"] = new JsonArray(n.Recipients.Select(r => (JsonNode)Party(r)).ToArray())
		};

		public JsonObject Message(Message m, User user)
		{
			var c = m.CaseId == null ? null : store.CaseById(m.CaseId);
			var asset = store.AssetById(m.AssetId ?? c?.AssetId ?? 0);
			return new JsonObject
			{
				["id"] = m.Id, ["type"] = m.Type, ["title"] = m.Title, ["message"] = m.Text,
				["status"] = m.ReadBy.Contains(user.Id) ? "read" : "unread", ["sentAt"] = Date(m.SentAt),
				["unitId"] = asset?.UnitNumber, ["serviceProvider"] = c == null ? null : store.ProviderById(c.ServiceProviderId)?.CompanyName,
				["priority"] = m.Priority, ["caseId"] = m.CaseId, ["assetId"] = (m.AssetId ?? c?.AssetId)?.ToString(),
				["navigateTo"] = m.NavigateTo
			};
		}

		public JsonObject DataLists()
		{
			var d = store.Data.DataLists;
			JsonArray codes(List<CodeText> list) => new(list.Select(x => (JsonNode)new JsonObject { ["code"] = x.Code, ["description"] = x.Description }).ToArray());
			return new JsonObject
			{
				["searchFilters"] = new JsonArray(d.SearchFilters.Select(f => (JsonNode)new JsonObject
				{
					["category"] = f.Category, ["options"] = new JsonArray(f.Options.Select(o => (JsonNode)o).ToArray())
				}).ToArray()),
				["reasonsForRepair"] = codes(d.ReasonsForRepair),
				["complaints"] = codes(d.Complaints),
				["oemCallCenter"] = d.OemCallCenter
			};
		}

		/// <summary>The estimate in the PascalCase keys Estimate.cs reads.</summary>
		public JsonObject Estimate(Case c)
		{
			decimal.TryParse(c.EstimateTotal, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var amount);
			var hasInvoice = decimal.TryParse(c.InvoiceTotal, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var invoice);
			var status = c.ApprovalStatus ?? "";
			return new JsonObject
			{
				["Priority"] = status.StartsWith("Approved") ? 3 : status.StartsWith("Declined") ? 1 : 2,
				["Amount"] = c.EstimateTotal, ["Status"] = c.ApprovalStatus, ["OrderNumber"] = c.PoNumber,
				["InvoiceAmount"] = c.InvoiceTotal, ["InvoiceVariance"] = hasInvoice ? (invoice - amount).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : null,
				["InvoiceID"] = c.InvoiceId, ["InvoiceDate"] = Date(c.InvoiceDate), ["PDFName"] = c.RoUrl, ["InvoicePDFName"] = c.InvoiceUrl
			};
		}
	}
}
