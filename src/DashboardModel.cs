/*
 * Holds two Items values, Cases and Assets, behind the BaseEntity Get/Set pair; Set passes its
 * input to Parse and Get returns an empty string.
 */
using Newtonsoft.Json;
namespace Rendator
{
    public class DashboardModel : BaseEntity
    {
        public DashboardModel()
        {
        }

        public Items Cases { get; set; }

        public Items Assets { get; set; }

        public void Parse(string input)
        {
     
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
