/*
 * Asset holds one vehicle's details for display. It is filled from JSON through Set or either
 * Parse overload, and all of them go through ConvertToObject. The constructor sets display
 * defaults: an empty campaign list, a default severity icon, transparent status colors and zero
 * coordinates. Parsing overwrites these only for keys it reads unconditionally or finds present.
 * ConvertToObject reads flat fields first, then derives the severity icon from the parsed fault
 * flag, then reads nested location and campaign data. Get returns an empty string, so the object
 * is read from JSON but not written back to it.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Rendator
{
	public class Asset : BaseEntity
	{
		public int ScheduledOperationsCount { get; set; }

		public int WarrantyCount { get; set; }

		public int ServiceHistoryCount { get; set; }

		public int ActiveCaseCount { get; set; }

		public int DiagnosticCount { get; set; }

		public string Vin { get; set; }

		public int Year { get; set; }

		public string Make { get; set; }

		public string Model { get; set; }

		public string Engine { get; set; }

		public string MileageUnit { get; set; }

		public string Mileage { get; set; }

		public string MileageDate { get; set; }

		public string UnitId { get; set; }

		public Color UnitIdColor { get; set; }

		public string SeverityIcon { get; set; }

		public int Priority { get; set; }

		public Color PMStatusColor { get; set; }

		public Color FilterColor { get; set; }

		public Color WarrantyColor { get; set; }

		public Color CampaignsColor { get; set; }

		public List<string> Campaigns { get; set; }

		public int TotalCampaigns {
			// Reads the list created in the constructor, so it is 0 until campaigns are parsed.
			get { return Campaigns.Count; }
		}

		public List<Opeartion> OperationList { get; set; }

		public double Latitude { get; set; }

		public string Title { get; set; }

		public double Longitude { get; set; }

		public bool IsStatusButtonsVisible { get; set; }

		public bool IsIconVisible { get; set; }

		public bool HasActiveCases { get; set; }

		public bool HasFaults { get; set; }

		public string QRCodeImageUrl { get; set; }

		public int Id { get; set; }

		public Asset()
		{
			// Created here so ConvertToObject can append to it and TotalCampaigns can count it
			// without a null check.
			Campaigns = new List<string> ();
			UnitIdColor = Color.FromHex ("#0375a8");
			SeverityIcon = "severity_icon_red";
			IsStatusButtonsVisible = true;
			IsIconVisible = true;
			Latitude = 0;
			Longitude = 0;
			IsStatusButtonsVisible = true;
			IsIconVisible = true;
			CampaignsColor = Color.Transparent;
			PMStatusColor = Color.Transparent;
			WarrantyColor = Color.Transparent;
		}

		public override string Get ()
		{
			return string.Empty;
		}

		public override void Set (string input)
		{
			Parse (input);
		}

		public bool HasLatLng()
		{
			// Zero is the constructor's "no location" value, so a position with either coordinate
			// exactly 0 also counts as absent, for example lat 0 and lon 10.
			return Latitude != 0 && Longitude != 0;
		}

		public void Parse (JToken input)
		{
			ConvertToObject (input);
		}

		public void Parse(string json)
		{
			var jsonObject = JObject.Parse (json);
			ConvertToObject (jsonObject);
		}

		bool shouldDisableSeverityIcon(JToken input)
		{
			// True when faults are off, or when faults are on but severityCount or severityColor
			// is null or empty. It reads HasFaults as already parsed, so it must run after the
			// hasFaults step.
			return !HasFaults || HasFaults && (input ["severityCount"].IsNullOrEmpty () || input ["severityColor"].IsNullOrEmpty ());
		}

		void ConvertToObject (JToken input)
		{
			Id = ParseUtils.IntValue (input, "id");
			Year = ParseUtils.IntValue (input, "year");
			Make = ParseUtils.StringValue (input, "make");
			Model = ParseUtils.StringValue (input, "model");
			Engine = ParseUtils.StringValue (input, "engine");

			var mileageInput = input ["odometer"];
			// Mileage, unit and date keep their previous values (null on a fresh object) when the
			// odometer block is missing or empty.
			if (!mileageInput.IsNullOrEmpty ()) {
				Mileage = ParseUtils.StringValue (mileageInput, "reading").ToCommaFormattedNumber();
				MileageUnit = ParseUtils.StringValue (mileageInput, "unit").ToFormattedValue ("{0}");
				MileageDate = ParseUtils.StringValue (mileageInput, "readAt").ToMMDDYYYYDateFormat ().ToFormattedValue ("({0})");
			}

			Priority = ParseUtils.IntValue (input, "severityCount");
			// Each status color falls back to a fixed hex color when its key yields an empty
			// string; otherwise the string is handed to ColorUtils.GetColorFromString. FilterColor
			// uses a different fallback from the other three.
			PMStatusColor = ParseUtils.StringValue (input, "pmStatus") == string.Empty ? Color.FromHex ("#cccccc") : ColorUtils.GetColorFromString (ParseUtils.StringValue (input, "pmStatus"));
			FilterColor = ParseUtils.StringValue (input, "filterColor") == string.Empty ? Color.FromHex ("#666666") : ColorUtils.GetColorFromString (ParseUtils.StringValue (input, "filterColor"));
			WarrantyColor = ParseUtils.StringValue (input, "warrantyStatus") == string.Empty ? Color.FromHex ("#cccccc") : ColorUtils.GetColorFromString (ParseUtils.StringValue (input, "warrantyStatus"));
			CampaignsColor = ParseUtils.StringValue (input, "campaignsStatus") == string.Empty ? Color.FromHex ("#cccccc") : ColorUtils.GetColorFromString (ParseUtils.StringValue (input, "campaignsStatus"));
			UnitId = ParseUtils.StringValue (input, "unitNumber");
			// Flags are overwritten only when the key is present, so an absent key leaves the
			// earlier value, which is false on a new object.
			if (!input ["hasActiveCases"].IsNullOrEmpty()) {
				HasActiveCases = ParseUtils.BoolValue (input, "hasActiveCases");
			}

			if (!input ["hasFaults"].IsNullOrEmpty ()) {
				HasFaults = ParseUtils.BoolValue (input, "hasFaults");
			}

			Vin = ParseUtils.StringValue (input, "vinNumber");
			DiagnosticCount = ParseUtils.IntValue (input, "countDiagnostics");
			ActiveCaseCount = ParseUtils.IntValue (input, "countActiveCases");
			WarrantyCount = ParseUtils.IntValue (input, "countWarranties");
			ServiceHistoryCount = ParseUtils.IntValue (input, "countServiceHistories");

			// Clearing HasFaults here keeps the flag consistent with the icon: a fault reported
			// without severity data is treated as no fault.
			if (shouldDisableSeverityIcon(input))
			{
				SeverityIcon = "severity_icon_disabled";
				HasFaults = false;
			}
			else
			{
				// For example, severityColor "red" gives severity_icon_red, and with the
				// color_blind device setting on, severity_icon_red_blind.
				SeverityIcon = "severity_icon_" + ParseUtils.StringValue (input, "severityColor");
				SeverityIcon = DeviceUtils.getBoolean ("color_blind") ? SeverityIcon + "_blind" : SeverityIcon;
			}

			QRCodeImageUrl = ParseUtils.StringValue (input, "qrCodeUrl");
			ScheduledOperationsCount = ParseUtils.IntValue (input, "countScheduledOperations");

			var locationInput = input ["location"];
			if (!locationInput.IsNullOrEmpty ()) {
				Latitude = ParseUtils.DoubleValue (locationInput, "lat");
				Longitude = ParseUtils.DoubleValue (locationInput, "lon");
			}

			var campaignsInput = input ["campaigns"];
			if (!campaignsInput.IsNullOrEmpty ()) {
				int i = 1;
				// Campaign names are numbered from 1 and appended to the existing list, so names A
				// and B become "1. A" and "2. B".
				foreach (var campaignInput in campaignsInput) {
					Campaigns.Add (string.Format ("{0}. {1}", i, ParseUtils.StringValue (campaignInput, "name")));
					i++;
				}
			}
		}
	}
}
