/*
 * Builds case view models from JSON. CaseFactory picks a subclass from the service provider id and
 * the request status, then calls Parse, which fills the shared fields in Case.ConvertToObject. The
 * Case constructor calls the virtual SetCaseCardUI, so the chosen subclass's visibility flags and
 * titles are in place before any data is parsed. Subclasses also override display properties such
 * as status colors, title and id to change how a card renders. The color-blind device setting is
 * read during parsing, and HasFaults only gets its final value near the end of ConvertToObject.
 */
using System;
using Newtonsoft.Json.Linq;
using Rendator.Resources;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rendator.Converter;

namespace Rendator
{
    public static class CaseFactory
    {
        /// <summary>
        /// The uptime check runs first, so a case from the OEM call center provider that also has a
        /// requestStatus still becomes a CaseUptimeCenter. Any other case with a non-empty
        /// requestStatus becomes a CaseServiceRequest, and the rest become a plain Case. The type
        /// chosen only decides which card layout and overrides apply; every type parses the same
        /// way.
        /// </summary>
        public static Case GetCase(JToken input)
        {
            Case result;
            if (isUptimeCase(input))
            {
                result = new CaseUptimeCenter();
            }
            else if (IsCaseRequestPendingOrDeclined(input))
            {
                result = new CaseServiceRequest();
            }
            else
            {
                result = new Case();
            }

            result.Parse(input);
            return result;
        }

        private static bool isUptimeCase(JToken input)
        {
            // A missing or empty serviceProvider gives an empty id instead of a lookup on a
            // missing node. The id is trimmed and compared without regard to case.
            string serviceProviderId = input["serviceProvider"].IsNullOrEmpty() ? string.Empty : input["serviceProvider"].StringValue("id").Trim();
			return serviceProviderId.Equals(DataListService.OEMCallCenter, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsCaseRequestPendingOrDeclined(JToken input)
        {
            // Any non-empty requestStatus counts, whatever its text, so pending, declined and
            // other statuses all select the service-request type.
            return !(input["requestStatus"].IsNullOrEmpty());
        }
    }

    /// <summary>
    /// Card for a closed case. On top of the base defaults, it shows ATR and the invoice and hides
    /// ETR and the estimate.
    /// </summary>
    class CaseClosed: Case
    {
        public CaseClosed()
		{
		}

		public override void SetCaseCardUI()
		{
			base.SetCaseCardUI();
            this.IsATRShown = true;
            this.IsETRShown = false;
            this.IsInvoiceShown = true;
            this.IsEstimateShown = false;
		}
    }

    /// <summary>
    /// Card for a service request. It shows the unit in place of the case id, uses the request
    /// status label, and styles declined or canceled requests differently.
    /// </summary>
    class CaseServiceRequest : Case
    {
        public CaseServiceRequest()
        {
        }

        public override void SetCaseCardUI()
        {
			base.SetCaseCardUI();
            this.IsReasonForRepairShown = true;
			this.IsETRShown = false;
			this.IsEstimateShown = false;
            this.IsRequestedAtShown = true;
            this.IsDowntimeShown = false;
            this.IsUnitShown = false;
            // The Case constructor sets the case overview title and then calls this override, so
            // this title replaces it.
            this.PageTitle = AppResources.SERVICE_REQUEST_OVERVIEW;
            this.IsRequestDeclined = this.IsRequestDeclined;
        }

        /// <summary>
        /// Only the getter is overridden. The false that the base SetCaseCardUI assigns goes to the
        /// inherited setter and does not change what this returns. The result depends on
        /// IsRequestDeclined, which is set during Parse.
        /// </summary>
        public override bool ShowCancelRequestButton
        {
            get
            {
                return !this.IsRequestDeclined;
            }
        }

        public Color StatusBgColor
        {
            get
            {
                return Color.FromHex("#ffc7c9");
            }
        }

        /// <summary>
        /// Declined or canceled requests show their status in bold; all other statuses use regular
        /// weight.
        /// </summary>
        public override StyleType StatusFontStyle
        {
            get
            {
                if (this.IsRequestDeclined)
                {
                    return StyleType.Bold;
                }
                return StyleType.Regular;
            }
        }

        /// <summary>
        /// Declined requests use a darker text color than other requests.
        /// </summary>
        public override Color StatusColor
        {
            get
            {
                if (this.IsRequestDeclined)
                {
                    return Color.FromHex("#000000");
                }
                return Color.FromHex("#333333");
            }
        }

        /// <summary>
        /// The base SetCaseCardUI assigns DisplayTitle through the inherited setter, but this
        /// getter ignores that value and always returns the unit label.
        /// </summary>
        public override string DisplayTitle
        {
            get
            {
                return AppResources.UNIT;
            }
        }

        public override string DisplayId
        {
            get
            {
                // Returns the unit text, for example "#" plus the unitNumber, where the base class
                // would show "#" plus Id.
                return string.Format(Unit);
            }
        }

        public override string Status
        {
            get
            {
                // Pads the status with two spaces on each side, for example "Pending" becomes "
                // Pending  ". Here the base Status holds the request status, because
                // ConvertToObject overwrites Status with it.
                return $"  {base.Status}  ";
            }
        }

        public override string CaseStatus
        {
            get
            {
                return AppResources.REQUEST_STATUS;
            }
        }

        /// <summary>
        /// Always true here and false in the base class, so callers can tell service requests apart
        /// without checking the type.
        /// </summary>
        public override bool IsCaseRequestPendingOrDeclined()
        {
            return true;
        }
    }

    /// <summary>
    /// Card for a case handled by the OEM call center. It hides status, ETR, estimate and per-card
    /// downtime, and shows TotalDowntime, which returns the same Downtime text.
    /// </summary>
    class CaseUptimeCenter : Case
    {
        public CaseUptimeCenter()
        {
        }

        public override void SetCaseCardUI()
        {
            base.SetCaseCardUI();
            this.IsETRShown = false;
            this.IsStatusShown = false;
            this.IsEstimateShown = false;
            this.IsDowntimeShown = false;
            this.IsTotalDowntimeShown = true;
        }
    }

	/// <summary>
	/// Base case view model. Data fields are filled by ConvertToObject, and display flags are
	/// filled by SetCaseCardUI, which each subclass may override.
	/// </summary>
	public class Case:BaseEntity
	{
		public Case ()
		{
			// Set before SetCaseCardUI runs, so a subclass override can replace it.
			PageTitle = AppResources.HEADING_CASE_OVERVIEW;
			// ConvertToObject parses into this existing Asset and never creates one, so it must
			// exist before Parse.
			Asset = new Asset ();
			Complaint = string.Empty;
			// This virtual call runs the most-derived override before the derived constructor
			// bodies run; that works because those bodies are empty.
			SetCaseCardUI ();

			Latitude = 0;
			Longitude =0;
		}

		/// <summary>
		/// Flags not set here (invoice, ATR, total downtime, reason for repair, requested-at) keep
		/// their default of false unless a subclass turns them on.
		/// </summary>
		public virtual void SetCaseCardUI ()
		{
			TitleColor = Color.FromHex("#0375a8");
			ServiceProviderColor = Color.FromHex("#666666");
			IsSeverityCountVisible= true;
			IsUnitShown=true;
			IsVinShown=true;
			IsComplaintShown=true;
			IsDescriptionShown=true;
			IsStatusShown=true;
			IsEstimateShown=true;
			IsETRShown=true;
			IsDowntimeShown=true;
			ShowCancelRequestButton=false;
			DisplayTitle=AppResources.CASE;
		}

		public string Id { get; set; }

		public virtual string Title { get; set; }

		public string Unit { get; set; }

		public string Complaint { get; set; }

		public string Description { get; set; }

		public string Component { get; set; }

		public virtual string Status { get; set; }

		public virtual bool ShowCancelRequestButton { get; set; }

		public virtual string DisplayTitle { get; set; }

		public string ReasonForDecline { get; set; }

		/// <summary>
		/// Label text for the status row; CaseServiceRequest replaces it with the request status
		/// label.
		/// </summary>
		public virtual string CaseStatus {
			get{
				return AppResources.REPAIR_STATUS;
			}
		}


		public ServiceProvider ServiceProvider { get; set; }

		/// <summary>
		/// White text when the estimate status color is gray, otherwise dark. With no approval
		/// status, EstimateStatusColor is Transparent, so the text is dark.
		/// </summary>
		public Color StatusTextColor {
			get{ 
				return EstimateStatusColor == Color.Gray ? Color.White : Color.FromHex ("#333333");
			}
		}

		/// <summary>
		/// Yellow only when Status is exactly "Hold Auth." and EstimateStatus contains "Waiting";
		/// both checks are case-sensitive.
		/// </summary>
		public virtual Color StatusColor {
			get{ 
				return Status.Equals ("Hold Auth.") && EstimateStatus.Contains ("Waiting") ?
					Color.FromHex (Theme.Yellow) : Color.FromHex ("#333333");
			}
		}

		public virtual StyleType StatusFontStyle {
			get{
				return StyleType.Regular;
			}
		}

		public string Estimate { get; set; }

		public string EstimateStatus { get; set; }

		/// <summary>
		/// Red when ETRDate is later than the local time now. Without an etr field, ETRDate stays
		/// at its default and the color is dark.
		/// </summary>
		public Color ETRColor {
			get{ 
				return ETRDate > DateTime.Now ? Color.FromHex (Theme.Red) : Color.FromHex ("#333333");
			}
		}

		public string ETR {
			get {

				return string.IsNullOrEmpty (ETRDate.ToString ().ToLocalDateTimeString ()) ? string.Empty : ETRDate.ToString ().ToMMDDYYYYatHMMTTDateTimeFormat ();
			}
		} 
	

		/// <summary>
		/// Keeps its previous value, or the DateTime default, when the JSON has no etr.
		/// </summary>
		public DateTime ETRDate { get; set; }

		public string Downtime { get; set; }

		public string SeverityIcon { get; set; }

		/// <summary>
		/// In the shown code it is assigned only by setEstimateStatusColor during parsing.
		/// </summary>
		public Color EstimateStatusColor { get; protected set; }

		public string FlagColor { get; set; }

		public string FollowupColor { get; set; }

		/// <summary>
		/// Filled from severityCount.
		/// </summary>
		public int Priority { get; set; }

		public short Days { get; set; }

		public short Hours { get; set; }

		public short Minutes { get; set; }

		public Color FilterColor { get; set; }

		public int UnReadNoteCount { get; set; }

		public Asset Asset { get; set; }

		public int EstimatePriority { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public string ServiceProviderId { get; set; }

		/// <summary>
		/// For example, Id "123" gives "#123".
		/// </summary>
		public virtual string DisplayId {
			get { return string.Concat ("#", Id); }
		}

		public string ATR { get; set; }

		public string Invoice { get; set; }

		public string InvoiceText { 
			get { 
				// Adds a dollar sign, for example "250.00" gives "$250.00". The result is empty
				// when there is no invoice total.
				return string.IsNullOrEmpty (Invoice) ? string.Empty : string.Format ("${0}", Invoice); 
			} 
		}

		/// <summary>
		/// Returns the same text as Downtime, under a name with its own visibility flag,
		/// IsTotalDowntimeShown.
		/// </summary>
		public string TotalDowntime { 
			get { return Downtime; }
		}

		public string ReasonForRepair { get; set; }

		public string RequestedAt { 
			// Without a requestedAt field this formats RequestedAtDate's previous or default
			// value.
			get { return RequestedAtDate.ToString ().ToMMDDYYYYatHMMTTDateTimeFormat (); }
		}

		public DateTime RequestedAtDate { get; set; }

		public Color TitleColor { get; set; }

		public Color ServiceProviderColor { get; set; }

		public string PageTitle { get; set; }

		/// <summary>
		/// The setter discards its value, so assignments such as the one in SetCaseCardUI have no
		/// effect; visibility always follows HasFaults.
		/// </summary>
		public bool IsSeverityCountVisible {
			get { return HasFaults; }
			set{ }
		}

		public bool IsUnitShown { get; set; }

		public virtual bool IsVinShown { get; set; }

		public bool IsReasonForRepairShown { get; set; }

		public bool IsComplaintShown { get; set; }

		public bool IsDescriptionShown { get; set; }


		public bool IsStatusShown { get; set; }

		public bool IsEstimateShown { get; set; }

		public bool IsInvoiceShown { get; set; }

		public bool IsRequestedAtShown { get; set; }

		public bool IsRequestDeclined { get; set; }

		public bool IsETRShown { get; set; }

		public bool IsATRShown { get; set; }

		public bool IsDowntimeShown { get; set; }

		public bool IsTotalDowntimeShown { get; set; }

		public DateTime FollowUpTime { get; set; }

		/// <summary>
		/// The estimate amount is shown only when estimateTotal was present and non-empty.
		/// </summary>
		public bool ShouldShowEstimateAmount {
			get{ return !string.IsNullOrEmpty (Estimate); }
		}

		public string FollowUpTimeAt { 
			get{ 
				return string.IsNullOrEmpty (FollowUpTime.ToString ().ToLocalDateTimeString ()) ? 
					string.Empty : FollowUpTime.ToString ().ToMMDDYYYYatHMMTTDateTimeFormat (); 
			}
		}

		public string ROnumber { get; set; }
		public string POnumber { get; set; }
		public string InvoiceId { get; set; }
		public string InvoiceDate { get; set; }
		/// <summary>
		/// Only ConvertToObject can set this, from the version field.
		/// </summary>
		public int Version {get; private set;}
		public string ApprovalComment { get; set; }
		public string ROUrl { get; set; }
		public string InvoiceUrl { get; set; }

		public bool HasFaults { get; set; }

		/// <summary>
		/// Recreated on every parse. It ends up holding at most one group, built from
		/// defaultRecipient.
		/// </summary>
		public List<Group> selectedGroups { get; set; }

		public void Parse (JToken input)
		{
		ConvertToObject (input);
		}

		/// <summary>
		/// The text is parsed into a JObject first; invalid JSON, or JSON that isn't an object,
		/// makes JObject.Parse throw.
		/// </summary>
		public void Parse (string json)
		{
		var jsonObject = JObject.Parse (json);
		ConvertToObject (jsonObject);
		}

		/// <summary>
		/// True when there are no faults or when either severity field is missing. It reads
		/// HasFaults, so it must run after HasFaults is assigned from the input.
		/// </summary>
		bool shouldDisableSeverityIcon(JToken input)
		{
		return !HasFaults || (input["severityCount"].IsNullOrEmpty() || input["severityColor"].IsNullOrEmpty());
		}

		/// <summary>
		/// Fields read inside "if present" checks (complaint, the dates, location, reason, service
		/// provider) keep their old values when absent, so parsing twice into one instance can
		/// leave stale data.
		/// </summary>
		void ConvertToObject(JToken input)
		{
		Id = ParseUtils.StringValue (input, "id");
		// The "#" is always added, so a missing unitNumber gives "#".
		Unit = "#" + ParseUtils.StringValue (input, "unitNumber");
		var complaintObject = input ["complaint"];

		if (!complaintObject.IsNullOrEmpty()) {
			Component = ParseUtils.StringValue (complaintObject, "component");
			Complaint = ParseUtils.StringValue (complaintObject, "description");
		}

		// Parse Recipient(s)
		selectedGroups = new List<Group>();
		// Read here but used only at the end, once the other fields are parsed.
		var defaultRecipient = ParseUtils.StringValue (input, "defaultRecipient");

		Description = ParseUtils.StringValue (input, "description");

		if (!String.IsNullOrEmpty (Description)) {
			// Removes CRLF, CR and LF breaks without putting a space in their place, for example
			// "a\r\nb" becomes "ab".
			Description = Regex.Replace (Description, @"\r\n?|\n", string.Empty);
		}

		// This is overwritten by the request status when requestStatus is present.
		Status = ParseUtils.StringValue (input, "repairStatus");
		Estimate = ParseUtils.StringValue (input, "estimateTotal");
		Invoice = ParseUtils.StringValue (input, "invoiceTotal");
		ROnumber = ParseUtils.StringValue (input, "roNumber");
		POnumber = ParseUtils.StringValue (input, "poNumber");
		InvoiceId = ParseUtils.StringValue (input, "invoiceId");
		InvoiceDate = ParseUtils.StringValue (input, "invoiceDate").ToMDDYYYYDateFormat ();
		EstimateStatus = ParseUtils.StringValue (input, "approvalStatus");
		ApprovalComment = ParseUtils.StringValue (input, "approvalComment");

		if (!string.IsNullOrEmpty(ParseUtils.StringValue (input, "etr")))
			ETRDate = ParseUtils.StringValue (input, "etr").ToLocalDateTime ();
		if (!string.IsNullOrEmpty(ParseUtils.StringValue (input, "requestedAt")))
			RequestedAtDate = ParseUtils.StringValue (input, "requestedAt").ToLocalDateTime ();

		var requestStatus = string.Empty;
		if (!input ["requestStatus"].IsNullOrEmpty ()) {
			requestStatus = ParseUtils.StringValue (input, "requestStatus");
			// The trimmed status is compared without regard to case, for example " canceled "
			// counts as declined and "Pending" does not.
			IsRequestDeclined = requestStatus.Trim ().Equals ("Declined", StringComparison.OrdinalIgnoreCase) ||
				requestStatus.Trim ().Equals ("Canceled", StringComparison.OrdinalIgnoreCase);
			ReasonForDecline = ParseUtils.StringValue (input, "reasonForDeclined");
			// The untrimmed request status replaces the repair status.
			Status = requestStatus;
		}

		ATR = ParseUtils.StringValue (input, "atr");
		Downtime = ParseUtils.StringValue (input, "downtime");
		Priority = ParseUtils.IntValue (input, "severityCount");

		// For example, severityColor "red" gives "severity_icon_red". It may be replaced by the
		// disabled icon below.
		SeverityIcon = "severity_icon_" + ParseUtils.StringValue (input, "severityColor");

		FollowupColor = "followup_icon_" + ParseUtils.StringValue (input, "followUpColor");
		if (input ["followUpColor"].IsNullOrEmpty()) {
			FollowupColor = "followup_icon_grey" ;
		}
		// With the color-blind setting on, "_blind" is appended, for example
		// "followup_icon_grey_blind". This happens before the disable check, so the disabled
		// severity icon never gets the suffix.
		FollowupColor = DeviceUtils.getBoolean ("color_blind") ? FollowupColor + "_blind" : FollowupColor;
		SeverityIcon = DeviceUtils.getBoolean ("color_blind") ? SeverityIcon + "_blind" : SeverityIcon;

		bool hasFaults;
		// A missing or unreadable value leaves false; bool.TryParse accepts "true" in any case.
		bool.TryParse (ParseUtils.StringValue (input, "hasFaults"), out hasFaults);
		HasFaults = hasFaults;

		// When the icon is disabled, HasFaults is forced to false, so the severity count is hidden
		// even if hasFaults was true but a severity field was missing.
		if (shouldDisableSeverityIcon(input))
		{
			SeverityIcon = "severity_icon_disabled";
			HasFaults = false;
		}

		// Must run after EstimateStatus is assigned above.
		setEstimateStatusColor ();

		if (!string.IsNullOrEmpty (ParseUtils.StringValue (input, "followUpTime")))
			FollowUpTime = ParseUtils.StringValue (input, "followUpTime").ToLocalDateTime ();

		// A missing filterColor falls back to a fixed gray.
		FilterColor = ParseUtils.StringValue (input, "filterColor") == string.Empty ? Color.FromHex ("#666666") :
			ColorUtils.GetColorFromString (ParseUtils.StringValue (input, "filterColor"));

		var reasonObject = input ["reasonForRepair"];
		if (!reasonObject.IsNullOrEmpty()) {
			ReasonForRepair = ParseUtils.StringValue (reasonObject, "description");
		}

		ROUrl = ParseUtils.StringValue (input, "roUrl");
		InvoiceUrl = ParseUtils.StringValue (input, "invoiceUrl");
		UnReadNoteCount = ParseUtils.IntValue (input, "unreadNotesCount");
		Version = ParseUtils.IntValue (input, "version");

		var locationInput = input ["location"];
		if (!locationInput.IsNullOrEmpty ()) {
			Latitude = ParseUtils.DoubleValue (locationInput, "lat");
			Longitude = ParseUtils.DoubleValue (locationInput, "lon");
		}

		var assetObject = input ["asset"];
		if (!assetObject.IsNullOrEmpty()) {
			// Parses into the Asset created in the constructor.
			Asset.Parse(assetObject);
		}

		var serviceProviderObject = input ["serviceProvider"];
		if (!serviceProviderObject.IsNullOrEmpty()) {
			// A new ServiceProvider is made on each parse. Title and ServiceProviderId are set
			// only when the serviceProvider node exists.
			ServiceProvider = new ServiceProvider ();
			ServiceProvider.Parse (serviceProviderObject);

			ServiceProviderId = ParseUtils.StringValue (serviceProviderObject, "id");

			Title = ParseUtils.StringValue (serviceProviderObject, "companyName");
		}

		// defaultRecipient holds a JSON string that NotesDataConverter.Recepient deserializes. A
		// group is added only when both the recipient and its group exist; the user part is
		// optional.
		if (!string.IsNullOrEmpty (defaultRecipient)) {
			var recipient = NotesDataConverter.Recepient (defaultRecipient);

			if (recipient != null && recipient.group != null) {
				var group = new Group {
					Title = recipient.group.companyName,
					GroupId = recipient.group.id
				};

				if (recipient.user != null) {
					// The user is added as selected and soft-selected, with the name written as
					// "first last".
					group.AddRecepient(new Recepient{

						Name = string.Format ("{0} {1}", recipient.user.firstName, recipient.user.lastName),
						Title = recipient.group.companyName,
						IsSelected = true,
						IsSoftSelected = true,
						RecepientGroupId = recipient.group.id,
						RecepientId = recipient.user.id
					});

				}

				selectedGroups.Add (group);
			}
		}
		}

		void setEstimateStatusColor()
		{
			// Transparent when there is no approval status; otherwise the color comes from
			// ColorUtils.
			EstimateStatusColor = string.IsNullOrEmpty (EstimateStatus) ? Color.Transparent : ColorUtils.GetColorForApprovalStatus (EstimateStatus);
		}

		public override string Get ()
		{
			return string.Empty;
		}

		/// <summary>
		/// Accepts a JSON string and parses it with the string overload of Parse.
		/// </summary>
		public override void Set (string input)
		{
			Parse (input);
		}

		/// <summary>
		/// Pending means the status is non-empty and, after trimming and ignoring case, is neither
		/// the approved nor the declined resource text; for example "Waiting" counts as pending.
		/// </summary>
		public bool isEstimatePending() {
			return !string.IsNullOrEmpty(EstimateStatus)
				&& !EstimateStatus.Trim().Equals(AppResources.APPROVED, StringComparison.OrdinalIgnoreCase)
				&& !EstimateStatus.Trim().Equals(AppResources.DECLINED, StringComparison.OrdinalIgnoreCase);
		}

		public virtual bool IsCaseRequestPendingOrDeclined ()
		{
			return false;
		}

	}
}
