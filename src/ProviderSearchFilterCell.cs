/*
 * Renders one filter section: a header, an address entry and a distance picker, and it writes the
 * user's edits back into the bound SearchFilter. The last picker index and range are kept in
 * static fields, so every cell instance, including recycled ones, shows the same choice when
 * rebound. The cell registers itself as the view's range listener so outside range changes move
 * its picker. A "ProviderFilterSearch" message switches the address entry into its required-field
 * error state. Header taps are forwarded to the static listener.
 */
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    public partial class ProviderSearchFilterCell : StackLayout, ICustomEntry, ICustomPicker, IProviderRangePickerListener
	{
		/// <summary>
		/// This is shared by every cell, and header taps are ignored while it is null.
		/// </summary>
		public static IProviderSearchListener listener;
		/// <summary>
		/// This holds the range number without its unit, for example "50". It is written by picker
		/// changes and by the view model, and cleared by its reset.
		/// </summary>
		public static string SelectedRange;

        public ProviderSearchFilterCell ()
        {
            InitializeComponent();
			range.Listener = this;
			// Six fixed entries of the form "10 <unit>". Picker lookups elsewhere rebuild this
			// exact format to find an index.
			range.AddItems (string.Format("{0} {1}", 10, AppResources.DISTANCE_UNIT), 
				string.Format("{0} {1}", 50, AppResources.DISTANCE_UNIT), 
				string.Format("{0} {1}", 100, AppResources.DISTANCE_UNIT),
				string.Format("{0} {1}", 200, AppResources.DISTANCE_UNIT),
				string.Format("{0} {1}", 500, AppResources.DISTANCE_UNIT),
				string.Format("{0} {1}", 1000, AppResources.DISTANCE_UNIT)
			);

			// IndexOf returns -1 when the first filter's Range matches no entry, for example "25",
			// which leaves the picker without a selection. The static index is taken only while it
			// is still unset (-1).
			var selectedIndex = range.Picker.Items.IndexOf(string.Format("{0} {1}", DataListService.SearchFilterList [0].Range, AppResources.DISTANCE_UNIT));
			range.Picker.SelectedIndex = selectedIndex;
			if (ProviderSearchFilterCell.selectedIndex == -1) 
				ProviderSearchFilterCell.selectedIndex = selectedIndex;
			
			ProviderSearchFilterView.RangeListener = this;
			setProviderFilterListener ();
			// The single action passed is the iOS one, so only iOS gets the fixed header height
			// and truncation.
			Device.OnPlatform (() => {
				labelGroupHeader.HeightRequest = 23;
				labelGroupHeader.LineBreakMode = LineBreakMode.MiddleTruncation;
            });
		}

		void setProviderFilterListener(){
			// The subscription is keyed by this cell. When the message arrives, the address label
			// shows the required text and is hidden unless the entry has focus.
			MessagingCenter.Subscribe<ProviderSearchFilterView> (this, "ProviderFilterSearch", (sender) => {
				address.IsError = true;
				address.LabelText = AppResources.ADDRESS_IS_REQUIRED;
				if(!address.IsFocused)
					address.LabelColor = Color.Transparent;
				address.Unfocus();
			});
		}			

		public void OnCellHeaderTapped(object sender, System.EventArgs e) {
			if (listener != null) {
				// If the sender's context is not a SearchFilter, filter is null and that null is
				// passed on.
				var filter = (sender as Layout).BindingContext as SearchFilter;
				System.Threading.Tasks.Task.Delay (100);
				listener.OnProviderCellTapped (filter);
			}
		}

		public void OnCustomEntryEditingFinish(TPEntry entry){
		}

		public void OnCustomEntryTextChanged(TPEntry entry){
			// This is an exact type check, so a subclass of SearchFilter would not receive the
			// address.
			if (BindingContext?.GetType () == typeof(SearchFilter)) {
				(BindingContext as SearchFilter).Address = entry.Text;
			}
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// Only location filters carry a range. The shared index is restored first, and then a
			// non-empty SelectedRange overrides it by looking up its text.
			if (BindingContext != null &&
				BindingContext.GetType () == typeof(SearchFilter) && 
				(BindingContext as SearchFilter).IsLocationType) {
				range.Picker.SelectedIndex = selectedIndex;
				ProviderSearchFilterView.RangeListener = this;
				if (!string.IsNullOrEmpty (SelectedRange)) {
					var selectedIndex = range.Picker.Items.IndexOf(string.Format("{0} {1}", SelectedRange, AppResources.DISTANCE_UNIT));
					range.Picker.SelectedIndex = selectedIndex;
					if (ProviderSearchFilterCell.selectedIndex == -1) 
						ProviderSearchFilterCell.selectedIndex = selectedIndex;
				}
			}
		}

		public void OnCustomPickerItemChanged(Picker picker){
			if (BindingContext != null &&
				BindingContext.GetType () == typeof (SearchFilter) &&
				(BindingContext as SearchFilter).IsLocationType) {
				// Recorded statically so other cells pick up the same index when bound. A negative
				// index clears Range. Otherwise the unit is stripped from the item text before it
				// is stored, and setting Range also rebuilds the filter's summary text.
				ProviderSearchFilterCell.selectedIndex = picker.SelectedIndex;
				if (picker.SelectedIndex < 0) {
					(BindingContext as SearchFilter).Range = string.Empty;
				} else { 
					(BindingContext as SearchFilter).Range = StringExtension.RemoveMiles(picker.Items [picker.SelectedIndex]);
					SelectedRange = (BindingContext as SearchFilter).Range;
					ProviderSearchFilterView.RangeListener = this;
				}
			}
		}
			
		public void OnRangeChanged(string newRange)
		{
			// An unknown range gives -1, which clears the picker selection.
			range.Picker.SelectedIndex = range.Picker.Items.IndexOf(string.Format("{0} {1}", newRange, AppResources.DISTANCE_UNIT));
		}

		/// <summary>
		/// -1 means no index has been recorded yet. It is shared by all cells.
		/// </summary>
		public static int selectedIndex = -1;
    }
}
