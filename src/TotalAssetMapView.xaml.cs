/*
 * Shows assets and service providers as pins on a map, with a card for the selected pin and
 * previous and next arrows to step through the pins. PinsList maps each CustomPin to its
 * MapListItem; it is filled in bulk by DrawPinsOnMap and one item at a time by addPinOnMap, and
 * both paths push pins into MapView.CustomPins. Selecting a pin goes through onMarkerClick, which
 * sets the view model's SelectedItem, moves the map and swaps the asset or provider card. The
 * counter field keeps the selected pin's position in PinsList.Keys, so the arrow handlers and
 * onMarkerClick must agree on that key order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	public partial class TotalAssetMapView : BaseView, IMarkerListener, IAssetListener, IServiceProviderSelector, ITotalAssetMapListener, ISlidingPanel
	{
        /// <summary>
        /// Maps each pin on the map to the list item it was built from, and is the single source
        /// for pin order and count.
        /// </summary>
        Dictionary<CustomPin, MapListItem> PinsList = new Dictionary<CustomPin, MapListItem>();

     TotalAssetsMapViewModel viewModel;
        /// <summary>
        /// Index of the selected pin within PinsList.Keys, updated by onMarkerClick and wrapped by
        /// the arrow handlers.
        /// </summary>
        int counter = 0;
        Item selectedFilter;
        /// <summary>
        /// Degrees of latitude subtracted from a pin's latitude when centering, which places the
        /// pin above the middle of the visible region.
        /// </summary>
        double offSet = 0.090;
        /// <summary>
        /// Becomes true once the first pin has been selected, so neither setMapData nor addPinOnMap
        /// selects it again.
        /// </summary>
        bool isMarkerSelected;

        public TotalAssetMapView(Item filter, ObservableCollection<Asset> Assets)
        {
			InitializeComponent();

            // The view passes itself to the view model so the view model can call back into it.
            viewModel = new TotalAssetsMapViewModel(filter, new ServiceProvierService(), Assets, this);
            selectedFilter = filter;
            BindingContext = viewModel;

			// The map's CustomPins list must exist before any pins are drawn, so the map is set up
			// before the listeners and commands.
			InitializeMapView();
			InitializeListeners();
        }

		void InitializeListeners()
		{
            // Stays busy until DrawPinsOnMap runs; the cards and arrows stay hidden until a pin is
            // selected.
            viewModel.IsBusy = true;
            AssetCellLayout.IsVisible = false;
            ServiceProviderCell.IsVisible = false;
            previousCard.IsVisible = false;
            nextCard.IsVisible = false;
			viewModel.AddMorePinsCommand = new Command(async () => await AddMorePinsAsync());

            serviceProviderSlidingPanel.slidingPanelListener = this;
            assetCellSlidingPanel.slidingPanelListener = this;
		}

        async Task AddMorePinsAsync()
        {
           // DrawPinsOnMap runs on the main thread, where PinsList is also read and written.
           await Device.InvokeOnMainThreadAsync(() => { DrawPinsOnMap(); });
        }

		void InitializeMapView()
		{
			MapView.CustomPins = new List<CustomPin>();
			MapView.MarkerListener = this;
		}

        void OnSelectedAssetClicked(object sender, EventArgs args)
        {
           zoomToSelectedPinLocation();
        }
        /// <summary>
        /// For example, a selected item at latitude 40.0 centers the map at 39.91 with a 40 mile
        /// radius.
        /// </summary>
        void zoomToSelectedPinLocation()
        {
            MapView.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(viewModel.SelectedItem.Latitude - offSet, viewModel.SelectedItem.Longitude), Distance.FromMiles(40)));   //miles
        }

        public void DrawPinsOnMap()
        {
            // Marks loading finished as soon as drawing starts, even if MapItemList is null.
            viewModel.IsBusy = false;
            if(viewModel.MapItemList != null)
            {
                foreach (var mapListItem in viewModel.MapItemList)
                {
                    // Items that already have a pin are skipped, so a later run adds only new ones.
                    if (PinsList.ContainsValue(mapListItem))
                        continue;
                    CustomPin pin = getCustomPin(mapListItem);
                    PinsList.Add(pin, mapListItem);
                }
            }

            // setMapData and DataLoaded are queued in this order on the main thread, so the pins
            // are in CustomPins before the map is told loading is done.
            Device.BeginInvokeOnMainThread(()=>{
                 setMapData();
            });


            Device.BeginInvokeOnMainThread(() => {
                MapView.DataLoaded();
            });


        }

        private void setMapData()
        {
            // With no pins, isMarkerSelected stays false, so addPinOnMap selects the first pin
            // that arrives later.
            // Only pins not yet on the map are added, and the first pin is selected only once.
            if (PinsList.Count == 0)
                return;
            // For example, a first run with 3 pins selects the first pin and adds all 3; a later
            // run with 5 pins adds only the 2 new ones and keeps the current selection.
            bool selectFirst = !isMarkerSelected;
            isMarkerSelected = true;
            if (selectFirst)
                PinsList.Keys.ElementAt(0).IsPinSelected = true;
            // Except filters out pins already on the map, so calling this again does not add
            // duplicates.
            MapView.CustomPins.AddRange(PinsList.Keys.Except(MapView.CustomPins));
            hidePreviousNextArrows();
            if (selectFirst)
                onMarkerClick(PinsList.Keys.ElementAt(0));
        }

        void hidePreviousNextArrows()
        {
            // The arrows appear only when there are at least two pins to step between.
            nextCard.IsVisible = PinsList.Count > 1;
            previousCard.IsVisible = PinsList.Count > 1;
        }

        public void onMarkerClick(CustomPin pin)
        {
            // Pins not in PinsList are ignored, so nothing changes for an unknown marker.
            if (PinsList.ContainsKey(pin))
            {
                // Keeps counter in step with the tapped pin so the next and previous arrows
                // continue from it.
                counter = PinsList.Keys.ToList().IndexOf(pin);
                MapListItem item = PinsList[pin];
                viewModel.SelectedItem = item;
                // Zooms closer than zoomToSelectedPinLocation, which uses a 40 mile radius.
                MapView.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(item.Latitude - offSet, item.Longitude), Distance.FromMiles(25)));   //miles

				// An asset item shows the asset card. Any other type is cast to ServiceProvider and
				// shows the provider card.
				if (item.Type == ItemType.Asset)
                {
                    PMStatus.BackgroundColor = viewModel.SelectedItem.PinColor;
                    ((Asset)viewModel.SelectedItem.Data).UnitIdColor = Color.FromHex("#0375a8");
                    AssetCellLayout.BindingContext = viewModel.SelectedItem.Data;
                    ServiceProviderCell.IsVisible = false;
                    AssetCellLayout.IsVisible = true;
                }
                else
                {
                    ((ServiceProvider)viewModel.SelectedItem.Data).HasActiveCases = true;
                    ServiceProviderCell.BindingContext = viewModel.SelectedItem.Data;
                    AssetCellLayout.IsVisible = false;
                    ServiceProviderCell.IsVisible = true;
                    serviceProviderLayout.shouldHideOpeningHours();
                }
            }
        }

        CustomPin getCustomPin(MapListItem mapListItem)
        {
            var pin = new Pin
            {
				Type = PinType.Place,
				Label = string.Format(" {0} ", mapListItem.Title),
				Position = new Position(mapListItem.Latitude, mapListItem.Longitude)
			};
			// The label and title are padded with a space on each side; PiroityColor and Count
			// come straight from the item.
			return new CustomPin
            {
                Pin = pin,
                Title = string.Format(" {0} ", mapListItem.Title),
                PiroityColor = mapListItem.PinColor,
                Count = mapListItem.Count
            };
		}

        void OnTotalAssetListIconClicked(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() => {
                OpenTotalAssetView(sender);
            });
        }

        async void OpenTotalAssetView(object sender)
        {
            await AwaitedPop(sender as View);
        }

        protected override void OnDisappearing()
        {
             base.OnDisappearing();

            if (viewModel.SelectedItem != null && viewModel.SelectedItem.Data != null && viewModel.SelectedItem.Data is Asset)
            {
                ((Asset)viewModel.SelectedItem.Data).UnitIdColor = Color.FromHex("#0375a8");

            }

             // Listeners are cleared only when they still point at a view of this type, so a
             // listener set by another kind of view is left in place.
             if(AssetCellHeader.Listener.GetType() == this.GetType())        
             {
                 AssetCellHeader.Listener = null;
    			ProviderCell.Listener = null;
             } 
    	}

    	protected override void OnAppearing()
    	{
    		base.OnAppearing();
    		// Takes over the header and provider cell listeners each time the view is shown, since
    		// OnDisappearing may have cleared them.
    		AssetCellHeader.Listener = this;
    		ProviderCell.Listener = this;

            // While the asset list is due for a refresh, the selected asset is marked as having
            // active cases and new service requests are blocked.
            if(TotalAssetsView.shouldRefreshTotalAssetList && viewModel.SelectedItem != null && viewModel.SelectedItem.Data is Asset)
            {
                ((Asset)viewModel.SelectedItem.Data).HasActiveCases = true;
                assetCellHeader.ServiceRequestButton.IsEnabled = false;
            }
            if (viewModel.SelectedItem != null && viewModel.SelectedItem.Data != null && viewModel.SelectedItem.Data is ServiceProvider)
            {
                ((ServiceProvider)viewModel.SelectedItem.Data).HasActiveCases = true;
            }
    	}


        public void addPinOnMap(MapListItem mapListItem)
        {
            // With no MarkerSelector on the map, the item is not added to PinsList or the map at
            // all.
            if(MapView.MarkerSelector != null)
            {
                CustomPin customPin = getCustomPin(mapListItem);


                PinsList.Add(customPin, mapListItem);

                // The first pin is flagged and zoomed to before it is added and drawn;
                // onMarkerClick runs only after drawing, so the card matches a pin that is already
                // on the map.
                if (!isMarkerSelected)
                {
                    var firstItem = PinsList.ElementAt(0);
                    firstItem.Key.IsPinSelected = true;
                    viewModel.SelectedItem = PinsList.ElementAt(0).Value;
                    zoomToSelectedPinLocation();
                }

                MapView.CustomPins.Add(customPin);
                MapView.MarkerSelector.DrawNewPinMap();

                if (!isMarkerSelected)
                {
                    onMarkerClick(PinsList.ElementAt(0).Key);
                    isMarkerSelected = true;
                }
                hidePreviousNextArrows();
            }
           
        }


        public async void OnNewServiceRequestClicked(Asset entity, object sender)
        {
            // Does nothing while the total asset list is due for a refresh, matching the disabled
            // button set in OnAppearing.
            if (TotalAssetsView.shouldRefreshTotalAssetList) return;
            await AwaitedPush(new ServiceRequestView(entity), sender as Button);
        }

        public async void OnActiveCaseClicked(Asset entity, object sender)
        {
            await AwaitedPush(new ActiveCasesView(entity), sender as Button);
        }

        public async void OnDiagnosticClicked(Asset entity, object sender)
        {
            // The check reads the selected item rather than the entity argument, and assumes the
            // selected data is an Asset.
            if (((Asset)viewModel.SelectedItem.Data).HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
        }

        async void OnHeaderTapped(object sender, EventArgs e)
        {
            // Returns to an overview page already on the stack if there is one; only when that
            // fails is a new overview pushed.
            if (!await AwaitedPopToPage(typeof(AssetOverviewView)))
            {
                await AwaitedPush(new AssetOverviewView(viewModel.SelectedItem.Data as Asset), sender as View);
            }
        }



        void OnSelectedServiceProviderClicked(object sender, EventArgs args)
        {
            zoomToSelectedPinLocation();
        }

        public void onServiceProviderSelected(ServiceProvider provider, object sender)
        {

        }

        public async void onActiveCasesClicked(ServiceProvider provider, object sender)
        {
            // The selected item's list is cast to List<Asset>, so it must hold that type for
            // provider items.
            await AwaitedPush(new TotalAssetsView((List<Asset>)viewModel.SelectedItem.list, selectedFilter, provider), sender as Button);
        }

        void OnPreviousButtonClick(object sender, EventArgs e)
        {
            if (viewModel.SelectedItem.Data != null && viewModel.SelectedItem.Data is Asset)
            {
                ((Asset)viewModel.SelectedItem.Data).UnitIdColor = Color.FromHex("#0375a8");
            }
            // Wraps around: with 3 pins, moving back from index 0 goes to index 2.
            if (counter != 0) {
                counter--;
            } else {
                counter = PinsList.Count - 1;
            }
            // Selection goes through the marker selector, which is expected to lead back to
            // onMarkerClick and update the card.
            MapView.MarkerSelector.SelectMarker(PinsList.Keys.ElementAt(counter));
        }

        void OnNextButtonClick(object sender, EventArgs e)
        {
            if (viewModel.SelectedItem.Data != null && viewModel.SelectedItem.Data is Asset)
            {
                ((Asset)viewModel.SelectedItem.Data).UnitIdColor = Color.FromHex("#0375a8");
            }
            // Wraps around: with 3 pins, moving forward from index 2 goes to index 0.
            if (counter != PinsList.Count - 1) {
                counter++;
            } else {
                counter = 0;
            }
            MapView.MarkerSelector.SelectMarker(PinsList.Keys.ElementAt(counter));
        }

        public void onMapListItemAdded(MapListItem mapListItem)
        {
            addPinOnMap(mapListItem);
        }

        public void onPhoneNumberClicked(object sender)
        {

        }

        public async void onSlideDown()
        {
                // Both cards slide down 140 units while the asset cell fades out; the panel flags
                // change only after all animations finish.
                await Task.WhenAll(ServiceProviderCell.TranslateTo(0, 140, 250), AssetCellLayout.TranslateTo(0, 140, 300), assetCell.FadeTo(0, 300));
            serviceProviderLayout.slideDown();
            assetCellSlidingPanel.rotateArrowDown();
            serviceProviderSlidingPanel.rotateArrowDown();
            assetCellSlidingPanel.isPanelSlideDown = true;
            serviceProviderSlidingPanel.isPanelSlideDown = true;
        }

        public async void onSlideUp()
        {
            // Reverses onSlideDown by moving the cards back to their resting position and fading
            // the asset cell in before the arrows and flags are reset.
            await Task.WhenAll(ServiceProviderCell.TranslateTo(0, 0, 250), AssetCellLayout.TranslateTo(0, 0, 300), assetCell.FadeTo(1, 300));
            serviceProviderLayout.slideUp();
            assetCellSlidingPanel.rotateArrowUp();
            serviceProviderSlidingPanel.rotateArrowUp();
            assetCellSlidingPanel.isPanelSlideDown = false;
            serviceProviderSlidingPanel.isPanelSlideDown = false;
        }
    }
}
