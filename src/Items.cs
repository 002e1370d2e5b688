using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// A counted list of filter entries for one category, filled by Parse from a JSON token.
    /// </summary>
    public class Items : BaseEntity
    {

        public Items()
        {
        }

        public String Type
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

        public List<Item> List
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
            
        }

        public void Parse(JToken root, Enum.FilterType type)
        {
            List = new List<Item>();
            // Filter.Set overwrites this placeholder with its label after Parse returns.
            Type = "1";
            // Count is taken from the "total" property, not from the number of parsed filters. A
            // missing "total" or "filters" property throws.
            Count = int.Parse(root["total"].ToString());

            JToken data = root["filters"];
            foreach (var m in data.Children())
            {
                var item = new Item();
                item.Parse(m, type);
                List.Add(item);
            }
            // Only the last entry has its bar hidden, and an empty list is left as it is.
            if (List.Count > 0)
                List[List.Count - 1].ShouldVisibleBar = false;
        }


       
    }
}
