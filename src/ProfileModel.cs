/*
 * Reads a profile from one JSON object. Set first passes the raw text to DeviceUtils.SetString
 * under a fixed key, then fills the name, job, company, contact and email/SMS flag fields through
 * ParseUtils. The JsonProperty attributes give the same key names when Newtonsoft serializes this
 * object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ProfileModel : BaseEntity
    {
        public ProfileModel()
        {
        }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("jobTitle")]
        public string JobTitle { get; set; }
        [JsonProperty("companyName")]
        public string Company { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("emailAllowed")]
        public bool EmailAllowed { get; set; }
        [JsonProperty("smsAllowed")]
        public bool SmsAllowed { get; set; }

        public override void Set(string root)
        {
            // Any exception while storing the raw text is swallowed, so parsing still runs.
            try
            {
                DeviceUtils.SetString("RPqHVwNHvUGX7z5v", root);
            }
            catch (Exception)
            {
            }

            var json = JObject.Parse(root);

            FirstName = ParseUtils.StringValue(json, "firstName");
            LastName = ParseUtils.StringValue(json, "lastName");
            JobTitle = ParseUtils.StringValue(json, "jobTitle");
            Company = ParseUtils.StringValue(json, "companyName");
            Phone = ParseUtils.StringValue(json, "phone");
            Email = ParseUtils.StringValue(json, "email");
            // BoolValue is consulted only when the IsNullOrEmpty check on the token is false;
            // otherwise the flag is false. SmsAllowed below follows the same rule.
            EmailAllowed = !json["emailAllowed"].IsNullOrEmpty() && ParseUtils.BoolValue(json, "emailAllowed");
            SmsAllowed = !json["smsAllowed"].IsNullOrEmpty() && ParseUtils.BoolValue(json, "smsAllowed");
        }

        public override string Get()
        {
            return string.Empty;
        }
    }
}
