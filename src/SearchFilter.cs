/*
 * Models one filter category: a title, a list of option items, an open or closed look, and for the
 * location type an address and a distance range. SelectedFilterItems is a summary text kept in
 * step with the choices. For option lists it joins the selected item values, and for the location
 * type it combines address and range. Parse builds the category from a JSON token. Items report
 * toggles back through OnItemSelectionChange, which maintains the list behind the summary. For the
 * network category, items matching the current theme are selected automatically when parsed or
 * reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;

using Rendator.Resources;

namespace Rendator
{
	public class SearchFilter : BaseEntity, IFilterItem, INotifyPropertyChanged 
	{
		string filter;
		/// <summary>
		/// These are the Values of the selected items in the order they were selected. The list is
		/// created lazily and the summary is joined from it.
		/// </summary>
		List<string> selectedFilterItemsList;
		string selectedFilterItems;
		bool isOpened;
		Color backgroundColor;
		string arrowImageSrouce;
		bool isLocationType;

		string address;
		string range;


		#region Constructor
		public SearchFilter ()
		{
			// isOpened already defaults to false, so this setter returns early. That is why the
			// background color and arrow image are assigned explicitly next.
			IsOpened = false;
			BackgroundColor = Color.FromHex ("#fbfafa");
			ArrowImageSrouce = "down_arrow.png";
			Items = new ObservableCollection<FilterItem> ();
		}

		#endregion

		#region Public Properties
		public string Filter {
			get {
				return filter;
			}
			set {
				// The comparison ignores case, so a change only in case is not stored.
				if (string.Equals (filter, value, StringComparison.InvariantCultureIgnoreCase))
					return;

				filter = value;
				OnPropertyChanged ("Filter");
			}
		}


		public string SelectedFilterItems {
			get {
				return selectedFilterItems;
			}
			set {
				if (string.Equals (selectedFilterItems, value, StringComparison.InvariantCultureIgnoreCase))
					return;

				selectedFilterItems = value;
				OnPropertyChanged ("SelectedFilterItems");
			}
		}

		public bool IsOpened {
			get {
				return isOpened;
			}
			set {
				if (isOpened == value)
					return;

				isOpened = value;
				OnPropertyChanged ("IsOpened");
				// Opening swaps in the darker background and the up arrow. Closing restores the
				// same look the constructor sets.
				if (isOpened) {
					BackgroundColor = Color.FromHex ("#efefef");
					ArrowImageSrouce = "up_arrow.png";
				} else {
					BackgroundColor = Color.FromHex ("#fbfafa");
					ArrowImageSrouce = "down_arrow.png";
				}
			}
		}

		public Color BackgroundColor {
			get {
				return backgroundColor;
			}
			set {
				if (object.Equals (backgroundColor, value))
					return;

				backgroundColor = value;
				OnPropertyChanged ("BackgroundColor");
			}
		}

		public string ArrowImageSrouce {
			get {
				return arrowImageSrouce;
			}
			set {
				if (string.Equals (arrowImageSrouce, value, StringComparison.InvariantCultureIgnoreCase))
					return;

				arrowImageSrouce = value;
				OnPropertyChanged ("ArrowImageSrouce");
			}
		}

		public bool IsLocationType {
			get {
				return isLocationType;
			}
			set {
				if (isLocationType == value)
					return;
				isLocationType = value;
				OnPropertyChanged ("IsLocationType");
			}
		}
		#endregion

		#region Filter Items Properties

		public string Address {
			get {
				return address;
			}
			set {
				if (string.Equals (address, value, StringComparison.InvariantCultureIgnoreCase))
					return;
				
				// Leading spaces are removed, so " Main St" is stored as "Main St".
				address = !string.IsNullOrEmpty(value) ? value.TrimStart () : value;

				OnPropertyChanged ("Address");
				// The summary is rebuilt after every address or range change.
				setSelectedFilterItems ();
			}
		}

		public string Range {
			get {
				return range;
			}
			set {
				if (string.Equals (range, value, StringComparison.InvariantCultureIgnoreCase))
					return;

				range = value;
				OnPropertyChanged ("Range");
				setSelectedFilterItems ();
			}
		}

		void setSelectedFilterItems ()
		{
			// For example, address "Main St" with range "50" gives "Main St within 50 <unit>". A
			// range alone gives " within 50 <unit>" with a leading space.
			SelectedFilterItems = string.Empty;
			if (!string.IsNullOrWhiteSpace (address)) {
				SelectedFilterItems = address.TrimStart();
			}
			if (!string.IsNullOrWhiteSpace (range)) {
				SelectedFilterItems += String.Format (" within {0} {1}", range.Trim (), AppResources.DISTANCE_UNIT);
			}
		}
		#endregion

		#region Collection

		ObservableCollection<FilterItem> items;

		public ObservableCollection<FilterItem> Items {
			get {
				return items;
			}
			set {
				if (object.Equals (items, value))
					return;

				items = value;
				OnPropertyChanged ("Items");
			}
		}
		#endregion

		#region Reset
		/// <summary>
		/// Clears the address, range and summary, then leaves location filters open and all others
		/// closed. With shouldClearAll every item ends unselected and unapplied. Otherwise each
		/// item returns to its default and AutoSelectItems rebuilds the summary.
		/// </summary>
		public void Reset(bool shouldClearAll){
			string emptyValue = string.Empty;
			Address = emptyValue;
			Range = emptyValue;
			SelectedFilterItems = emptyValue;
			IsOpened = false;
			if (IsLocationType)
				IsOpened = true;
			
			// The lambda always returns false, so Any visits and resets every item.
			Items.Any (item => {
				var isSelected = false;
				if (!shouldClearAll)
					isSelected = item.IsSelectedByDefault;
				item.IsApplied = isSelected;
				item.IsSelected = isSelected;
				return false;
			});
			// The item flags were set directly without calling OnItemSelectionChange, so the
			// backing list has to be emptied here.
			if (selectedFilterItemsList != null) {
				selectedFilterItemsList.Clear ();
			}

			if (!shouldClearAll)
				AutoSelectItems ();
		}
		#endregion

		#region Update State
		/// <summary>
		/// Only the summary and its list are cleared. The items' own flags stay as they are.
		/// </summary>
		public void ClearSelection() {
			SelectedFilterItems = string.Empty;
			if (selectedFilterItemsList != null) {
				selectedFilterItemsList.Clear ();
			}
		}

		public void AutoSelectItems(){
			foreach (FilterItem item in Items) {
				AutoSelectFilterItem (item);
			}
		}
		#endregion

		#region IFilterItem implementation

		/// <summary>
		/// A search filter has no single string value, so Get returns empty and Set ignores its
		/// input.
		/// </summary>
		public override string Get ()
		{
			return string.Empty;
		}

		public override void Set (string input)
		{
			//Do Nothing
		}
		#endregion


		#region IDataAdapter implementation
		/// <summary>
		/// The title comes from "category" in proper case. Each string in "options" becomes an item
		/// that reports to this filter, and the item is auto-selected before it is added. A missing
		/// or empty options value leaves Items empty.
		/// </summary>
		public void Parse(JToken input)
		{
			Filter = ParseUtils.StringValue(input, "category").ToProperCase();

			var options = input ["options"];

			if (options.IsNullOrEmpty())
				return;

			foreach (var child in options.Children())
			{

				var item = new FilterItem();
				item.Listener = this;
				item.Value = (string)child;
				AutoSelectFilterItem (item);
				Items.Add(item);
			}
		}
		#endregion


		#region Rule
		/// <summary>
		/// The rule applies only when the filter name equals the network resource text, compared in
		/// lower case. Preselected items are added to the summary.
		/// </summary>
		void AutoSelectFilterItem(FilterItem item){
			if (!string.IsNullOrEmpty(Filter) &&
				Filter.ToLowerInvariant().Equals (AppResources.NETWORK.ToLowerInvariant())) {
				item.SetSelection();
				if (item.IsSelected) {
					OnItemSelectionChange (item);
				}
			}
		}


		/// <summary>
		/// Adding only when absent and removing only when present keeps the list free of
		/// duplicates. For example, selecting "A" and then "B" gives "A, B", and then deselecting
		/// "A" gives "B".
		/// </summary>
		public void OnItemSelectionChange(FilterItem item) {

			if (selectedFilterItemsList == null) {
				selectedFilterItemsList = new List<string> ();
			}

			if (!item.IsSelected && selectedFilterItemsList.Contains (item.Value)) {
				selectedFilterItemsList.Remove (item.Value);
			} else if (item.IsSelected && !selectedFilterItemsList.Contains (item.Value)) {
				selectedFilterItemsList.Add (item.Value);
			}
			SelectedFilterItems = string.Join (", ", selectedFilterItemsList);
		}
		#endregion

		#region BaseEntity Overrides
		public override bool ShouldNotifyCollection (string property)
		{
			// "IsOpened" changes always report true here, and other properties defer to the base
			// rule.
			if (property.Equals ("IsOpened")) {
				return true;
			}
			return base.ShouldNotifyCollection (property);
		}

		#endregion

		#region INotifyPropertyChanged implementation
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged (string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) {
				handler (this, new PropertyChangedEventArgs (propertyName));
			}
		}
		#endregion

	}
}
