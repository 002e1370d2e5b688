/*
 * A TPCustomEntry stacked over a ListView of suggestions. Every text change and every new
 * ItemsSource reruns Filter, which lists the items whose ToString() contains the typed text,
 * ignoring case. Tapping a suggestion or pressing return reports a string to Listener.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// An entry with the suggestions that contain what is typed below it. Choosing one, or
    /// finishing the entry, tells the listener.
    /// </summary>
    public class TPAutoComplete : StackLayout
    {
        readonly ListView suggestions;

        public TPAutoComplete()
        {
            Entry = new TPCustomEntry();
            suggestions = new ListView();
            // Reports the tapped item's text; the entry's text is left as it was.
            suggestions.ItemTapped += (sender, e) => Listener?.OnSuggestionSelected(e.Item.ToString());
            // TPCustomEntry subscribed to this event first, so its Text already holds the new
            // value when Filter reads it.
            Entry.Entry.TextChanged += (sender, e) => Filter();
            // Sends the typed text, which need not match any suggestion.
            Entry.Entry.Completed += (sender, e) => Listener?.OnSuggestionSelected(Entry.Text);
            Children.Add(Entry);
            Children.Add(suggestions);
        }

        public TPCustomEntry Entry { get; }

        public IAutoComplete Listener { get; set; }

        /// <summary>
        /// Assigning a new list reruns Filter at once.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: nameof(ItemsSource),
            returnType: typeof(IEnumerable),
            declaringType: typeof(TPAutoComplete),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((TPAutoComplete)bindable).Filter());

        /// <summary>
        /// All suggestions; each shows as its ToString().
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        void Filter()
        {
            // Null text counts as empty, and IndexOf of "" is 0, so an empty entry lists every
            // item. With items "Oslo" and "Boston", typing "os" matches both (index 0 and index
            // 1).
            var text = Entry.Text ?? string.Empty;
            // A null ItemsSource empties the list. ToList takes a snapshot, so later changes to
            // the source show only after the next Filter.
            suggestions.ItemsSource = ItemsSource?.Cast<object>()
                .Where(item => item.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
        }
    }
}
