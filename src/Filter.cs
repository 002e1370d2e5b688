using System;
using System.Linq;
using Rendator.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// Splits a JSON array of filter categories into an assets group and a cases group, chosen by
    /// each entry's category field.
    /// </summary>
    public class Filter : BaseEntity
    {
        public Filter()
        {
        }

        public Items Cases
        {
            get;
            set;
        }

        public Items Assets
        {
            get;
            set;
        }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            // Both groups are replaced first, so a category missing from the input leaves an empty
            // Items with a null List and no data left over from an earlier Set.
            Cases = new Items();
            Assets = new Items();

            var value = JArray.Parse(input);

            // The recursive path matches at any depth, and only the first match is used.
            var assetsToken = value.SelectTokens("$..[?(@.category == 'assets')]").FirstOrDefault();

            if (assetsToken != null)
            {
                Assets.Parse(assetsToken, Enum.FilterType.Asset);
                Assets.Type = AppResources.TOTAL_ASSETS;
            }

            var casesToken = value.SelectTokens("$..[?(@.category == 'cases')]").FirstOrDefault();

            if (casesToken != null)
            {
                Cases.Parse(casesToken, Enum.FilterType.Case);
                Cases.Type = AppResources.TOTAL_CASES;
            }
        }
    }
}
