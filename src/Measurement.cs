/*
 * Holds one named measurement value. Parse reads the "description" and "value" fields of a JSON
 * token, and Get and Set do nothing.
 */
using Rendator.Resources;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class Measurement : BaseEntity
    {
        public Measurement ()
        {
        }

        public string Name {
            get;
            set;
        }

        public string Value {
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
        /// The JSON key "description" is stored in Name, not in a property named Description.
        /// </summary>
        public void Parse (JToken input)
        {
            var jsonObject = JObject.Parse (input.ToString ());
            Name = ParseUtils.StringValue (jsonObject, "description");
            Value = ParseUtils.StringValue (jsonObject, "value");
        }
    }
}
