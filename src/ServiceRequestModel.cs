/*
 * Fills a service request's fields from one JSON object. Set forwards to Parse, which reads each
 * string through ParseUtils, and Get returns an empty string.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Rendator
{
    public class ServiceRequestModel : BaseEntity
    {
        public ServiceRequestModel()
        {
        }

        public string ServiceProviderId { get; set; }

        public string AssetId { get; set; }

        public string ReasonForRepair { get; set; }

        public string Complaint { get; set; }

        public string ComplaintDescription { get; set; }

        public string Notes { get; set; }

        public void Parse(string root)
        {
            // Input that is not a JSON object makes JObject.Parse throw before any field is
            // assigned.
            var child = JObject.Parse(root);
            // JSON keys differ from the property names here: repairReason feeds ReasonForRepair,
            // while the others use the camel-case form of their property name.
            this.ReasonForRepair = ParseUtils.StringValue(child, "repairReason");
            this.AssetId = ParseUtils.StringValue(child, "assetId");
            this.Complaint = ParseUtils.StringValue(child, "complaint");
            this.ComplaintDescription = ParseUtils.StringValue(child, "complaintDescription");
            this.Notes = ParseUtils.StringValue(child, "notes");
            this.ServiceProviderId = ParseUtils.StringValue(child, "serviceProviderId");
        }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            Parse(input);
        }
    }
}
