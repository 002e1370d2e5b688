/*
 * Reads two boolean flags, emailAllowed and smsAllowed, from a JSON object into EmailAllowed and
 * SmsAllowed; Get returns an empty string.
 */
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class SettingsModel : BaseEntity
    {
        public SettingsModel()
        {
        }

        public bool EmailAllowed { get; set; }

        public bool SmsAllowed { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            var root = JObject.Parse(input);
            // Unlike ProfileModel.Set, no IsNullOrEmpty check comes before BoolValue here, so a
            // missing key is left to BoolValue.
            this.EmailAllowed = ParseUtils.BoolValue(root, "emailAllowed");
            this.SmsAllowed = ParseUtils.BoolValue(root, "smsAllowed");
        }
    }
}
