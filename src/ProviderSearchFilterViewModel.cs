/*
 * Supplies the provider search filter screen with its list of filters loaded from the service. It
 * keeps an accordion state in which one filter section is open at a time, tracked in a static
 * field that outlives view model instances. SetSelection throws away unapplied choices by
 * restoring each item's applied state and rebuilding the summaries. The ClearAll command empties
 * every filter and the shared cell picker state.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace Rendator
{
	public class ProviderSearchFilterViewModel : BaseViewModel
	{
		ExtendedObservableCollection<SearchFilter> items;

		#region Static Members
		/// <summary>
		/// Static so the open section survives re-creation of the view model. The first filter is
		/// used when it is still null.
		/// </summary>
		public static SearchFilter lastSelectedFilter;
		#endregion

		#region Public Vairable
		public string Address;
		public string SelectedRange;
		public static bool isFilterApplied;
		#endregion

		#region Constructor
		public ProviderSearchFilterViewModel(ServiceProvierService serviceProviderService)
		{
		    // The Items setter also raises "ClearAll", so bindings to the command refresh.
		    Items = serviceProviderService.GetSearchProviderFilters();
			if (HasItems() && lastSelectedFilter == null)
            {
				lastSelectedFilter = Items[0];
			}
		}
		#endregion

		#region Title
		public override string Title
		{
			get
			{
				return Rendator.Resources.AppResources.TITLE_PROVIDER_SEARCH;
			}
		}
		#endregion

		#region Items
		public ExtendedObservableCollection<SearchFilter> Items {
			get {
				return items;
			}
			set {
				if (object.Equals (items, value))
					return;
				this.items = value;
				OnPropertyChanged ("ClearAll");
				OnPropertyChanged ("Items");
			}
		}

		public bool HasItems(){
			return Items != null && Items.Count > 0;
		}    
		#endregion

		#region Selection
		/// <summary>
		/// Non-location filters have their summaries cleared and then rebuilt from the items whose
		/// IsApplied is true. The location filter keeps its address and range summary.
		/// </summary>
		public void SetSelection() {
			if (HasItems()) {
				SetLocationFilter ();
				foreach (SearchFilter filter in Items) {
					if (!filter.IsLocationType) {
						filter.ClearSelection ();
					}
					foreach (FilterItem item in filter.Items) {
                        item.IsSelected = item.IsApplied;
						if (item.IsSelected) {
							filter.OnItemSelectionChange (item);
						}
					}
				}
			}
		}

		public void SetLocationFilter(){
			if (HasItems()) {
				// Copies the first location filter's address and range, then pushes the range into
				// the cell's static field so cells bound later show it.
				Address = Items.Where(X => X.IsLocationType).FirstOrDefault().Address;
				SelectedRange = Items.Where(X => X.IsLocationType).FirstOrDefault().Range;
				ProviderSearchFilterCell.SelectedRange = SelectedRange;
			}
		}
		#endregion

		#region Selection Events
		public void OnFilterItemSelection(SearchFilter filter)
		{
			// Tapping a different filter closes the previous one and opens the new one; tapping
			// the same filter toggles it. For example, with A open, tapping B gives A closed and B
			// open, and tapping B again closes B.
			if (lastSelectedFilter != null && lastSelectedFilter != filter) {
				lastSelectedFilter.IsOpened = false;
			}
			lastSelectedFilter = filter;
			lastSelectedFilter.IsOpened = !lastSelectedFilter.IsOpened;
		}
		#endregion

		#region Scommand
		#region ClearAll Commad
		public ICommand ClearAll {

			get {
				return new Command (() => {
					// On iOS the reset is queued on the main thread behind a loader; other platforms
					// reset inline.
					Device.OnPlatform(() => {    //To avoid ios crash
						// The three actions are queued in order on the main thread, so the loader
						// is shown, the filters are reset and then the loader is hidden.
						Device.BeginInvokeOnMainThread(() => App.CurrentApp.ShowLoader());
						Device.BeginInvokeOnMainThread(()=>{
							resetFilters();
						});
						Device.BeginInvokeOnMainThread(() => App.CurrentApp.HideLoader());
					}, () => {
						resetFilters();
					});
				});
			}
		}

		void resetFilters()
		{
			// The cell's static range and index are also cleared so any rebound picker shows no
			// selection.
			Address = SelectedRange = string.Empty;
			ProviderSearchFilterCell.SelectedRange = string.Empty;
			ProviderSearchFilterCell.selectedIndex = -1;
			foreach (SearchFilter filter in Items) {
				// Passing true clears every item rather than restoring the theme defaults.
				filter.Reset (true);
			}
			// The first filter becomes the tracked section again, which requires Items to be
			// non-empty.
			lastSelectedFilter = Items [0];
		}
		#endregion
		#endregion
	}
}
