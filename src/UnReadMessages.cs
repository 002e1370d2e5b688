using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// The number of unread messages of the signed-in user.
    /// </summary>
    public class UnReadMessages : BaseEntity
    {
        public int TotalUnReadCount { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            TotalUnReadCount = ParseUtils.IntValue(JObject.Parse(input), "totalUnReadCount");
        }
    }
}
