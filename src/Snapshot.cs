/*
 * Represents a category of measurements as an observable collection of Measurement items. Parse
 * sets Category from the token, using a default name when it is missing or "unknown". It then adds
 * one parsed Measurement for each child of "items". Category changes are reported through the
 * collection's own PropertyChanged event.
 */
using System;
using System.ComponentModel;
using Rendator.Resources;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace Rendator
{
    public class Snapshot : ObservableCollection<Measurement>
    {
        public Snapshot()
        {
        }

        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                if (String.Equals(_category, value, StringComparison.Ordinal))
                    return;

                _category = value;
                // The base collection's protected OnPropertyChanged is used, so Category changes
                // reach the same listeners as Count changes.
                OnPropertyChanged(new PropertyChangedEventArgs("Category"));
            }
        }

        public void Parse(JToken input)
        {
            var jsonObject = JObject.Parse(input.ToString());
            Category = ParseUtils.StringValue(input, "category");

            // An empty category or "unknown" in any letter case is replaced by the
            // DEFAULT_CATEGORY resource.
            if (string.IsNullOrEmpty(Category) ||
                Category.ToLowerInvariant() == "unknown")
            {
                Category = AppResources.DEFAULT_CATEGORY;
            }

            var items = jsonObject["items"];
            if (!items.IsNullOrEmpty())
            {
                // Items are added through the inner Items list, which raises no CollectionChanged
                // events. Existing items are never cleared, so parsing again appends to them.
                foreach (var item in items.Children())
                {
                    var measurement = new Measurement();
                    measurement.Parse(item);
                    this.Items.Add(measurement);
                }
            }
        }

        string _category;

    }
}
