/*
 * Holds a repair reason as a code and a description. Parse reads both directly from a JSON token,
 * and Get and Set do nothing.
 */
using System.ComponentModel;
using ModernHttpClient;
using System.Net.NetworkInformation;
using System.Net.Http;
using Rendator.Resources;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ReasonsForRepairData : BaseEntity
    {
        public ReasonsForRepairData ()
        {
        }

        public string Code {
            get;
            set;
        }

        public string Description {
            get;
            set;
        }

        public override string Get ()
        {
            return string.Empty;
        }

        public override void Set (string input)
        {
        }

        /// <summary>
        /// The token is read directly, without re-parsing, using the lowercase keys "code" and
        /// "description".
        /// </summary>
        public void Parse (JToken item)
        {
            Code = ParseUtils.StringValue (item, "code");
            Description = ParseUtils.StringValue (item, "description");
        }
    }
}
