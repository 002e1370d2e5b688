/*
 * Turns a JSON array of assets into Asset objects and can also record paging data from response
 * headers. Both Set overloads end in Parse. The header overload fills Count and CurrentPage first,
 * and Get always returns an empty string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class AssetModel : BaseEntity, IHeaderProvider
    {
        public AssetModel()
        {
            Items = new List<Asset>();
        }

        public int Count { get; set; }

        public int CurrentPage { get; set; }

        public List<Asset> Items { get; set; }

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

        private void Parse(string input)
        {
            // Items is replaced before parsing, so input that fails to parse as a JSON array
            // leaves an empty list rather than the previous results.
            Items = new List<Asset>();
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                var asset = new Asset();
                asset.Parse(entity);
                Items.Add(asset);
            }
        }
    }
}
