/*
 * Fills a message from a JSON object: each field is read as a string by key, sentAt becomes a
 * humanized local time, priority becomes a color, and the type and navigateTo strings become
 * enums. Set takes raw JSON text and passes the parsed object to Parse, so both paths fill the
 * same fields.
 */
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// A message, event or alert of the signed-in user, and what it opens when tapped.
    /// </summary>
    public class Message : Notification
    {
        public string MessageId { get; set; }

        public string Description { get; set; }

        public string CaseId { get; set; }

        public string AssetId { get; set; }

        public Enum.MessageType MessageType { get; set; }

        /// <summary>
        /// The default, CASE, opens the case.
        /// </summary>
        public Enum.NavigateTo HandleNavigation { get; set; }

        public void Parse(JToken input)
        {
            MessageId = ParseUtils.StringValue(input, "id");
            // The raw type string is kept, and is then parsed into MessageType below.
            Type = ParseUtils.StringValue(input, "type");
            Title = ParseUtils.StringValue(input, "title");
            Description = ParseUtils.StringValue(input, "message");
            Status = ParseUtils.StringValue(input, "status");
            var sentAt = ParseUtils.StringValue(input, "sentAt");
            // A missing or empty sentAt leaves DateTime empty instead of being converted.
            DateTime = string.IsNullOrEmpty(sentAt) ? string.Empty : sentAt.ToLocalDateTime().ToHumanizedDateTimeFormat();
            UnitId = ParseUtils.StringValue(input, "unitId");
            ServiceProvider = ParseUtils.StringValue(input, "serviceProvider");
            PriorityColor = ColorUtils.GetColorFromString(ParseUtils.StringValue(input, "priority"));
            CaseId = ParseUtils.StringValue(input, "caseId");
            AssetId = ParseUtils.StringValue(input, "assetId");
            Enum.MessageType messageType;
            // Case is ignored, so "ALERT" and "alert" parse alike; an unknown or missing type
            // leaves the enum's zero value, because TryParse sets its out value to default on
            // failure.
            System.Enum.TryParse(Type, true, out messageType);
            MessageType = messageType;
            Enum.NavigateTo navigateTo;
            // Same rule as for the type: a missing or unknown navigateTo leaves the enum's zero
            // value.
            System.Enum.TryParse(ParseUtils.StringValue(input, "navigateTo"), true, out navigateTo);
            HandleNavigation = navigateTo;
        }

        public override void Set(string input)
        {
            // JObject.Parse throws on text that is not a JSON object.
            Parse(JObject.Parse(input));
        }
    }
}
