/*
 * Builds a diagnostic fault record from a JSON token so it can be displayed. Parse copies the
 * fields and turns the severity object into a priority, an icon name and a count-visibility flag.
 * It then parses nested related faults the same way, with their logo hidden and their count shown.
 * It also parses snapshots and an optional odometer reading. Until Parse runs, the constructor
 * defaults apply: lowest priority, the red icon, the logo shown and both counts hidden.
 */
using System;
using System.Collections.Generic;
using ModernHttpClient;
using System.Net.NetworkInformation;
using System.Net.Http;
using Rendator.Resources;
using Newtonsoft.Json.Linq;
using Rendator.Converter;

namespace Rendator
{
    public class Diagnostic : BaseEntity
    {
        /// <summary>
        /// Int32.MaxValue acts as the priority for a fault that has no severity object, and the red
        /// icon is kept until a severity color replaces it. Snapshots is left null here and is
        /// first created by Parse.
        /// </summary>
        public Diagnostic()
        {
            this.Priority = Int32.MaxValue;
            this.SeverityIcon = "severity_icon_red";
            HasLogo = true;
            IsCountVisible = false;
            IsSeverityCountVisible = false;
            RelatedFaults = new List<Diagnostic>();
        }

        /// <summary>
        /// Get returns an empty string and Set does nothing, so Parse is the only way this entity
        /// is filled from data.
        /// </summary>
        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
        }

        public string Id
        {
            get;
            set;
        }

        public string SeverityIcon
        {
            get;
            set;
        }

        public int Priority
        {
            get;
            set;
        }

        public string ComponentID
        {
            get;
            set;
        }

        /// <summary>
        /// This stays at default(DateTime) unless Parse finds a non-empty "reportedAt", and Date
        /// relies on that default to mean "no date".
        /// </summary>
        DateTime reportedAt {
			get;
			set;
		}

		/// <summary>
		/// Returns an empty string for an unset report time; otherwise the local time is turned
		/// into a string and reformatted by the date extension.
		/// </summary>
		public string Date {
			get {
				return ((reportedAt == default(DateTime)) ? string.Empty : reportedAt.ToString().ToMMDDYYYYatHMMTTDateTimeFormat());
			}
		}

        public string FailureMode
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string ImageUrl
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

        public string ECUID
        {
            get;
            set;
        }

        public string Mileage
        {
            get;
            set;
        }

        public string MileageDate
        {
            get;
            set;
        }

        public bool IsCountVisible
        {
            get;
            set;
        }

        public bool HasLogo
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public string FaultCode
        {
            get;
            set;
        }

        public List<Diagnostic> RelatedFaults
        {
            get;
            set;
        }

        public List<Snapshot> Snapshots
        {
            get;
            set;
        }

        public string RepairInstructionsUrl
        {
            get;
            set;
        }

        public string AdditionalInfoUrl
        {
            get;
            set;
        }

        public bool IsSeverityCountVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Priority must already hold the parsed "level" when this runs, so a level of 0 or below
        /// hides the count even when level and color are both present.
        /// </summary>
        private bool shouldShowSeverityCount(JToken input)
        {
            return this.Priority > 0 && !input["level"].IsNullOrEmpty() && !input["color"].IsNullOrEmpty();
        }

        public void Parse(JToken input)
        {
            // Both lists are recreated first, so parsing again replaces earlier related faults and
            // snapshots instead of appending to them.
            RelatedFaults = new List<Diagnostic>();
            Snapshots = new List<Snapshot>();

            var jObject = JObject.Parse(input.ToString());

            Id = ParseUtils.StringValue(jObject, "id");
            ComponentID = ParseUtils.StringValue(jObject, "componentId");
            FailureMode = ParseUtils.StringValue(jObject, "failureMode");
            Status = ParseUtils.StringValue(jObject, "status");
            ImageUrl = ParseUtils.StringValue(jObject, "source");
            Count = ParseUtils.IntValue(jObject, "count");
            ECUID = ParseUtils.StringValue(jObject, "ecuId");
            Location = ParseUtils.StringValue(jObject, "location");
            FaultCode = ParseUtils.StringValue(jObject, "faultCode");
            RepairInstructionsUrl = ParseUtils.StringValue(jObject, "repairInstructionsUrl");
            AdditionalInfoUrl = ParseUtils.StringValue(jObject, "additionalInfoUrl");
            var severity = jObject["severity"];
            // The time is set only when present, so a missing "reportedAt" leaves Date empty.
            if (!jObject["reportedAt"].IsNullOrEmpty())
            {
                reportedAt = ParseUtils.StringValue(jObject, "reportedAt").ToLocalDateTime();
            }

            // Without a severity object, Priority, SeverityIcon and IsSeverityCountVisible keep
            // their current values. From the constructor these are Int32.MaxValue, the red icon
            // and false.
            if (!severity.IsNullOrEmpty())
            {
                Priority = ParseUtils.IntValue(severity, "level");
                // For example, color "yellow" gives "severity_icon_yellow", which becomes
                // "severity_icon_yellow_blind" when the "color_blind" device setting is true.
                SeverityIcon = "severity_icon_" + ParseUtils.StringValue(severity, "color");
                SeverityIcon = DeviceUtils.getBoolean("color_blind") ? SeverityIcon + "_blind" : SeverityIcon;
                IsSeverityCountVisible = shouldShowSeverityCount(severity);
            }

            var relatedFaults = jObject["relatedFaults"];
            if (!relatedFaults.IsNullOrEmpty())
            {
                // Each child is parsed recursively as a full Diagnostic. The logo and count flags
                // are set after Parse because Parse never touches them.
                foreach (var item in relatedFaults.Children())
                {
                    var relatedFault = new Diagnostic();
                    relatedFault.Parse(item);
                    relatedFault.HasLogo = false;
                    relatedFault.IsCountVisible = true;
                    RelatedFaults.Add(relatedFault);
                }
            }

            var snapshots = jObject["snapshots"];
            if (!snapshots.IsNullOrEmpty())
            {
                foreach (var item in snapshots.Children())
                {
                    var snapshot = new Snapshot();
                    snapshot.Parse(item);
                    Snapshots.Add(snapshot);
                }
            }

            // This reads from the original token rather than jObject; both carry the same content.
            var odometer = input["odometer"];
            if (!odometer.IsNullOrEmpty())
            {
                // The text is the comma-formatted "reading", a space, and the "unit" passed
                // through the "{0}" pattern.
                Mileage = string.Format("{0} {1}", ParseUtils.StringValue(odometer, "reading").ToCommaFormattedNumber(), ParseUtils.StringValue(odometer, "unit").ToFormattedValue("{0}"));

                // MileageDate is set only when "readAt" exists, so without it any earlier value is
                // kept.
                if (!odometer["readAt"].IsNullOrEmpty())
                {
                    MileageDate = ParseUtils.StringValue(odometer, "readAt").ToMMDDYYYYDateFormat().ToFormattedValue("({0})");
                }
            }
        }
    }
}
