/*
 * Holds one page of operations. The JSON array body becomes a fresh list of Opeartion items, each
 * parsed from its own element's text, and the header overload also records the total count.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class OpeartionModel: BaseEntity, IHeaderProvider
    {
        public OpeartionModel()
        {
            Items = new List<Opeartion>();
        }

        public int Count { get; set; }

        public List<Opeartion> Items { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            Parse(input);
        }

        public void Set(string input, Dictionary<string, string> header)
        {
            // A missing X-Total-Count header gives zero; a present value that is not an integer
            // makes int.Parse throw.
            Count = !header.ContainsKey("X-Total-Count") ? 0 :  int.Parse(header["X-Total-Count"]);
            Parse(input);
        }

        void Parse(string input)
        {
            Items = new List<Opeartion>();
            var jsonArray = JArray.Parse(input);
			foreach (var item in jsonArray.Children())
			{
				var operation = new Opeartion();
				operation.Parse(item.ToString());
				Items.Add(operation);
			}
        }
    }
}
