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

            // Input must be a single JSON object.
            var child = JObject.Parse(input);

            Priority = ParseUtils.IntValue(child, "Priority");
            Name = ParseUtils.StringValue(child, "Name");
            Reason = ParseUtils.StringValue(child, "Reason");
            Title = ParseUtils.StringValue(child, "Title");
            Description = ParseUtils.StringValue(child, "Description");
            // Keys are used exactly as written. "component" is lower-case, unlike the other keys.
            Component = ParseUtils.StringValue(child, "component");
        }
    }
}
