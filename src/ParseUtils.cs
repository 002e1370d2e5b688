/*
 * Extension helpers that read a JSON token's property as text and convert it to numbers or
 * booleans.
 */
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace Rendator
{
	public static class ParseUtils
	{
		public static string StringValue(this JToken input,string key)
		{
			// A null token or a missing key yields an empty string.
			if ((input != null) && input [key] != null) {
				return input [key].ToString ();
			} else {
				return string.Empty;
			}
		}

		public static int IntValue(this JToken input,string key)
		{
			// Missing or unparsable values give 0 here and in DoubleValue, while DecimalValue and
			// BoolValue throw instead.
			int value = 0;
			int.TryParse (ParseUtils.StringValue (input, key), out value);
			return value;
		}

		public static decimal DecimalValue(this JToken input,string key)
		{
            return decimal.Parse (ParseUtils.StringValue (input, key), System.Globalization.NumberStyles.Float);
		}

		public static double DoubleValue(this JToken input,string key)
		{
			double value = 0;
			double.TryParse(ParseUtils.StringValue (input, key), out value);
			return value;
		}

		public static bool BoolValue (this JToken input, string key)
		{
			return bool.Parse (ParseUtils.StringValue (input, key));
		}
	}
}
