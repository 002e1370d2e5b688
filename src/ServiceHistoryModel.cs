/*
 * Parses a JSON array into a list of Case items and builds every element as a CaseClosed, whatever
 * its content. The header overload reads X-Total-Count and X-Page into Count and CurrentPage, 0
 * when absent, before parsing.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ServiceHistoryModel : BaseEntity, IHeaderProvider
    {
        public ServiceHistoryModel()
        {
            Items = new List<Case>();
        }

        public int Count { get; set; }

        public int CurrentPage { get; set; }

        public List<Case> Items { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            Parse(input);
        }

        private void Parse(string input)
        {
            // A fresh list each time, so results from an earlier page are not kept and a parse
            // failure leaves the list empty.
            Items = new List<Case>();
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                Case mCase = new CaseClosed();
                mCase.Parse(entity);
                Items.Add(mCase);
            }
        }

        public void Set(string input, Dictionary<string, string> header)
        {
            Count = header.ContainsKey("X-Total-Count") ? int.Parse(header["X-Total-Count"]) : 0;
            CurrentPage = header.ContainsKey("X-Page") ? int.Parse(header["X-Page"]) : 0;
            Parse(input);
        }
    }
}
