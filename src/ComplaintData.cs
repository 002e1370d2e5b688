/*
 * Holds a complaint code and description read from a JSON item. ToString returns the description,
 * so views bound to it show that text. Get returns an empty string and Set ignores its input, so
 * only Parse fills the fields.
 */
using Rendator.Resources;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ComplaintData : BaseEntity
    {
        public ComplaintData()
        {
        }

        public string Code { get; set; }

        public string Description { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
        }

        public void Parse(JToken item)
        {
            Code = item.StringValue("code");
            Description = item.StringValue("description");
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
