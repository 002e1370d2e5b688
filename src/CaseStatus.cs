/*
 * Holds one case's status fields, filled by Parse from a JSON token. The Get and Set overrides
 * carry no data, so Parse is the only shown way to populate it.
 */
using System;
using Xamarin.Forms;

namespace Rendator
{
    public class CaseStatus : BaseEntity
    {
        public CaseStatus()
        {
        }
        public string Status { get; set; }
        public string Downtime { get; set;}
        public double Progress { get; set; }
        public string ETR { get; set; }
        public string FollowUpDate { get; set; }
        public string FollowUpColor { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {

        }

        /// <summary>
        /// Re-parses the token's text as a JObject, so the input must serialize to a JSON object.
        /// Each field is then read by its camel-case key through ParseUtils.
        /// </summary>
        public void Parse(Newtonsoft.Json.Linq.JToken input)
        {
            var jsonObject = Newtonsoft.Json.Linq.JObject.Parse(input.ToString());
            Status = ParseUtils.StringValue(jsonObject, "status");
            Downtime = ParseUtils.StringValue(jsonObject, "downTime");
            Progress = ParseUtils.IntValue(jsonObject, "progress");
            ETR = ParseUtils.StringValue(jsonObject, "etr");

            FollowUpDate = ParseUtils.StringValue(jsonObject, "followUpDate");
            FollowUpColor = ParseUtils.StringValue(jsonObject, "followUpColor");
        }
    }
}
