/*
 * Shows the list of service providers for a search query and a selected asset, and hands provider
 * taps to an `IServiceProviderSelector`. The loader is shown at construction only when the view
 * model accepts the query, and `IsBusy` is cleared whenever the page disappears. Tapping a
 * provider pushes its detail page, and the filter and map icons navigate back through the existing
 * stack.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Rendator
{
	public partial class ServiceProviderListView : BaseView
	{
        private readonly IServiceProviderSelector serviceProviderSelector;
        private ServiceProviderListViewModel viewModel;
        private string searchQuery;

        public ServiceProviderListView(IServiceProviderSelector selector, Asset asset, string searchQueryParam)
		{
			InitializeComponent();
            searchQuery = searchQueryParam;
			viewModel = new ServiceProviderListViewModel(new ServiceProvierService(),searchQueryParam);
			this.BindingContext = viewModel;
            ShouldShowLoader();
            viewModel.selectedAsset = asset;
			this.serviceProviderSelector = selector;
            // The header tap gesture is given the list view and its items.
            AddTapGestureToPageHeader(PageHeader,ListView,viewModel.ListItems);
		}

        /// <summary>
        /// A missing or invalid query starts no search, so the loader stays hidden in that case.
        /// </summary>
        void ShouldShowLoader() {
            viewModel.IsBusy = !viewModel.isSearchFilterEmptyOrNotValid(searchQuery);
        }
		void OnFilterIconClicked(object sender, EventArgs args)
		{
            // Returns to an existing `ProviderSearchFilterView` already in the stack instead of
            // pushing the newly created one.
            Device.BeginInvokeOnMainThread(() => OpenFilterScreen(new ProviderSearchFilterView(),sender));
		}

		async void OpenFilterScreen(Page page, object sender)
		{
            await AwaitedPopToPage(typeof(ProviderSearchFilterView), sender as View);
		}

		async void OnMapIconClicked(object sender, EventArgs args)
		{
            await AwaitedPop(sender as Button);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reassigned on every appearance so that cell actions go to this page's selector even
            // after another page has set the listener.
            ProviderListCell.Listener = serviceProviderSelector;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.IsBusy = false;
        }

        /// <summary>
        /// For each filter group with selected items, joins their values with commas; a group
        /// "type" with A and B selected becomes type=A,B. Groups with no selection are skipped. The
        /// address and range are read from the first item only, so the list must not be empty.
        /// </summary>
        string getSelectedSearchQuery(List<SearchFilter> selectedItems) {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            var items = selectedItems.Select(m => new { group = m.Filter, items = m.Items.Where(u => u.IsSelected == true).Select(y => y.Value).ToList() })
                                     .Where(x => x.items.Count > 0);


            foreach(var item in items) {
                dictionary[item.group] = string.Join(",", item.items);
			}

            if(selectedItems[0].Address != string.Empty) {
                dictionary["location"] = selectedItems[0].Address;
			}

            if(selectedItems[0].Range != string.Empty) {
                dictionary["radius"] = selectedItems[0].Range;
            }

            return dictionary.ToQueryString();
        }

        async void OnServiceProviderTapped(object sender, ItemTappedEventArgs args)
        {
            // A null item, such as a cleared selection, is ignored.
            if (args.Item == null)
                return;
            // Set here and cleared in `OnDisappearing`, so the loader stays visible until the
            // detail page covers this one.
            viewModel.IsBusy = true;
            await AwaitedPush(new ServiceProviderView((ServiceProvider)args.Item,false,serviceProviderSelector),sender as View);

        }
    }
}
