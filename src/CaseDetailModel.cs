using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// One case, as api/cases/{id} and api/service_requests/{id} return it.
    /// </summary>
    public class CaseDetailModel : BaseEntity
    {
        public Case Case { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            Case = CaseFactory.GetCase(JObject.Parse(input));
        }
    }
}
