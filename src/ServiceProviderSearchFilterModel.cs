/*
 * Turns a JSON array of category and options entries into a dictionary that maps each category to
 * its option strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ServiceProviderSearchFilterModel
    {
        public Dictionary<string, string[]> SearchFiltersCollection;

        public ServiceProviderSearchFilterModel()
        {
        }

        public string Category { get; set; }

        public string[] Options { get; set; }

        public void Parse(string root)
        {
            var jArray = JArray.Parse(root);
            SearchFiltersCollection = new Dictionary<string, string[]>();
            foreach (var entity in jArray.Children())
            {
                Category = ParseUtils.StringValue(entity, "category");
                // The options value is read as text through StringValue and then parsed again as
                // its own JSON array.
                Options = JArray.Parse(ParseUtils.StringValue(entity, "options")).ToObject<string[]>();
                // Indexer assignment means a repeated category keeps its last options; Category
                // and Options end up holding the last entry's values.
                SearchFiltersCollection[Category] = Options;
            }
        }
    }
}
