/*
 * Fills a complaint's fields from one JSON object through ParseUtils.
 */
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ComplaintModel
    {
        public ComplaintModel()
        {
        }

        public int Priority { get; set; }

        public string Name { get; set; }

        public string Reason { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Component { get; set; }

        public void Parse(string input)
        {

            // Input must be a JSON object; an array or malformed text makes JObject.Parse throw
            // before any field changes.
            var json = JObject.Parse(input);

            Priority = ParseUtils.IntValue(json, "Priority");
            Name = ParseUtils.StringValue(json, "Name");
            Reason = ParseUtils.StringValue(json, "Reason");
            Title = ParseUtils.StringValue(json, "Title");
            Description = ParseUtils.StringValue(json, "Description");
            // Unlike the other keys, which start with a capital, this one is looked up in lower
            // case as component.
            Component = ParseUtils.StringValue(json, "component");
        }
    }
}
