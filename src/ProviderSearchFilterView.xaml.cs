/*
 * A filter screen for a service provider search. It creates its view model, opens filter groups
 * when cells report taps, and on Apply or the list button pushes a ServiceProviderListMapView with
 * a query string built from the selected filter values. It shares static state with other types:
 * ProviderSearchFilterCell.listener and SelectedRange, RangeListener, and
 * ProviderSearchFilterViewModel.isFilterApplied. OnAppearing registers the view and re-enables
 * navigation, and OnDisappearing discards changes that were not applied.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Rendator.Interfaces;
using System.Threading.Tasks;

namespace Rendator
{
    public partial class ProviderSearchFilterView : BaseView, IProviderSearchListener
    {
        ProviderSearchFilterViewModel viewModel;
        IServiceProviderSelector selector;
        IKeyboardInteractions keyboardInteractions;
        Asset asset;
        /// <summary>
        /// Set to false by the first navigation request and set back to true only in OnAppearing,
        /// so repeated taps push a single page.
        /// </summary>
        bool isListEnabled = true;
        /// <summary>
        /// Snapshot of the filters used for the last query; a plain list view reuses it instead of
        /// reading the live selection.
        /// </summary>
        List<SearchFilter> selectedItems;

        /// <summary>
        /// Set from outside this view; each time the view appears it is given the view model's
        /// SelectedRange.
        /// </summary>
        public static IProviderRangePickerListener RangeListener;

        /// <summary>
        /// With this constructor asset and selector stay null, and asset is passed to the map page
        /// as it is.
        /// </summary>
        public ProviderSearchFilterView()
        {
            Initialize();
        }

        public ProviderSearchFilterView(IServiceProviderSelector selector, Asset asset)
        {
            this.asset = asset;
            this.selector = selector;
            Initialize();
        }

        void Initialize() {
            InitializeComponent();
            viewModel = new ProviderSearchFilterViewModel(new ServiceProvierService());
            BindingContext = viewModel;
            viewModel.LazyLoad();
            keyboardInteractions = DependencyService.Get<IKeyboardInteractions>();
        }

        public void OnFilterItemSelection(SearchFilter searchFilter) {
			//dismiss key board whenever user taps a new cell
            keyboardInteractions.HideKeyboard();
            viewModel.OnFilterItemSelection(searchFilter);
            var task = new Task(() => Task.Delay(100* 1));
            // The continuation runs on the synchronization context captured here, which is the
            // calling UI thread, so the list is scrolled there.
            task.ContinueWith(t =>
            {
                list.ScrollTo(searchFilter, ScrollToPosition.MakeVisible, true);
            },TaskScheduler.FromCurrentSynchronizationContext());
            task.Start();
        }

		void OnListViewClick(object sender, EventArgs args) {
            OpenServiceProviderMap(sender,false);
		}

		void OnApplyClick(object sender, EventArgs e) {
			// Set before applying so that OnDisappearing keeps the changes when the map page
			// covers this view; it is reset below if a location is missing.
			ProviderSearchFilterViewModel.isFilterApplied = true;
            ApplyFilterSelection(sender);
		}

        private void ApplyFilterSelection(object sender) 
        {
            foreach (var filter in viewModel.Items) {

				// A location filter with no address stops Apply: the filter is opened if it is
				// closed, a "ProviderFilterSearch" message is sent, and no page is pushed.
				if (filter.IsLocationType && string.IsNullOrEmpty(filter.Address))
				{
                    if (!filter.IsOpened)
                    {
						OnFilterItemSelection(filter);
                    }
                    
				    MessagingCenter.Send<ProviderSearchFilterView>(this, "ProviderFilterSearch");
					ProviderSearchFilterViewModel.isFilterApplied = false;
					return;
				}

				foreach (var itemCell in filter.Items) { 
					// Commits the selection: each item's IsApplied copies IsSelected, and every
					// applied item is reported to its filter.
					itemCell.IsApplied = itemCell.IsSelected;
					if (itemCell.IsApplied) {
						filter.OnItemSelectionChange(itemCell);
					}
				}
			}
            // Reached only after every filter has been committed, so no location filter was
            // missing an address.
            OpenServiceProviderMap(sender,true);
        }

        private void OpenServiceProviderMap(object sender, bool isApplied)
        {
            if (isListEnabled)
            {
                isListEnabled = false;
                // The push is queued on the main thread because page navigation is UI work.
                Device.BeginInvokeOnMainThread(() =>
                {
                    
                    OpenServiceProviderMapView(sender, isApplied);

                });
            }
        }

        async void OpenServiceProviderMapView(object sender, bool isApplied)
        {

            // The snapshot is rebuilt for an applied search or when none exists yet; a plain list
            // view reuses the last applied snapshot.
            if (isApplied || selectedItems == null)
            {
                // Only Filter, Items, Address, BackgroundColor and Range are copied into new
                // SearchFilter objects.
                selectedItems = viewModel.Items.Select(x=> new SearchFilter
                {
                    Filter = x.Filter,
                    Items = x.Items,
                    Address = x.Address,
                    BackgroundColor = x.BackgroundColor,
                    Range = x.Range
                }).ToList();
            }

            Page page = new ServiceProviderListMapView(asset, getSelectedSearchQuery(selectedItems));

            await AwaitedPush(page, sender as View);
        }

        /// <summary>
        /// Example: a filter "type" with selected values "a" and "b" and a filter "size" with none
        /// selected gives {type: "a,b"}, because groups with no selected values are dropped.
        /// </summary>
        string getSelectedSearchQuery(List<SearchFilter> selectedItems) {
            Dictionary<string, string> features = new Dictionary<string, string>();

            var query = selectedItems
                .Select(m =>
                        new { group = m.Filter, items = m.Items.Where(u => u.IsSelected == true).Select(y => y.Value).ToList() })
                .Where(x => x.items.Count > 0);

            foreach (var item in query)
            {
                features[item.group] = string.Join(",", item.items);
            }
            // Location and radius come only from the first filter in the list.
            if (!string.IsNullOrEmpty(selectedItems[0].Address))
            {
                features["location"] = selectedItems[0].Address;
            }
            if (selectedItems[0].Range != string.Empty)
            {
                features["radius"] = selectedItems[0].Range;
            }

            return features.ToQueryString();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cells reach this view through this static listener, which is cleared again in
            // OnDisappearing.
            ProviderSearchFilterCell.listener = this;
            // Starts false each time the view appears, so leaving without Apply counts as
            // discarding.
            ProviderSearchFilterViewModel.isFilterApplied = false;
            viewModel.SetSelection();
            if(RangeListener != null) {
                RangeListener.OnRangeChanged(viewModel.SelectedRange);
            }
            // Allows navigation again after returning from the map page.
            isListEnabled = true;
        }

		protected override void OnDisappearing()
		{
            base.OnDisappearing();
            ProviderSearchFilterCell.listener = null;
            // When leaving without Apply, the location filter gets back the address and range
            // stored in the view model, and the selection is set again.
            if(!ProviderSearchFilterViewModel.isFilterApplied) { 
				DiscardFilterChanges();
				viewModel.SetSelection();
			}
		}

		public void DiscardFilterChanges()
		{
            if (viewModel.HasItems()) {
				var locationFilter = viewModel.Items.Where(X => X.IsLocationType).FirstOrDefault();
				// Only the first location-type filter is restored.
				if (locationFilter.Address.NotEquals(viewModel.Address)) {
					locationFilter.Address = viewModel.Address;
				}
				if (locationFilter.Range.NotEquals(viewModel.SelectedRange)) {
					locationFilter.Range = viewModel.SelectedRange;
                    // The static cell range is reset too, so cells show the restored value.
                    ProviderSearchFilterCell.SelectedRange = viewModel.SelectedRange;
				}
				// ItemsSource is assigned again so the list shows the restored values.
				list.ItemsSource = viewModel.Items;
			}
		}

		public void OnProviderCellTapped(SearchFilter filter) {
            OnFilterItemSelection(filter);
		}
	}
}
