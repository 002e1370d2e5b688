/*
 * Parses a JSON array into Warranty objects and adds them to WarrantyList. The header overload
 * first stores Count and CurrentPage from X-Total-Count and X-Page, 0 when absent. Parsing does
 * not touch UnitNumber.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class WarrantyModel : BaseEntity, IHeaderProvider
    {
        public WarrantyModel()
        {
            WarrantyList = new List<Warranty>();
        }

        public int Count { get; set; }

        public int CurrentPage { get; set; }

        public List<Warranty> WarrantyList { get; set; }

        public string UnitNumber { get; set; }

        private void Parse(string input)
        {
            // WarrantyList is not reset here, so each call appends to the entries left by earlier
            // calls or to any list assigned from outside.
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                var warranty = new Warranty();
                warranty.Parse(entity);
                WarrantyList.Add(warranty);
            }
        }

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
            Count = header.ContainsKey("X-Total-Count") ? int.Parse(header["X-Total-Count"]) : 0;
            CurrentPage = header.ContainsKey("X-Page") ? int.Parse(header["X-Page"]) : 0;
            Parse(input);
        }
    }
}
