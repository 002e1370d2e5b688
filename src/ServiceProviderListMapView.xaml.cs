/*
 * Shows service providers, plus an optional selected asset, as pins on a map, with a card panel
 * that pages through them. The view model fills its list and runs AddMorePinsCommand, which on the
 * main thread turns each new provider into a pin, records pin-to-provider pairs in PinsList and
 * adds the new pins to the map. Marker clicks arrive through onMarkerClick, which chooses the card
 * to show and stores the pin's position in counter. The previous and next buttons step that
 * position with wraparound and hand the pin at it to MapView.MarkerSelector, so card order follows
 * the order of PinsList.Keys. Sliding-panel callbacks animate the cards down and up, and the
 * remaining handlers push or pop pages.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;



using Rendator.Resources;
namespace Rendator
{
	public partial class ServiceProviderListMapView : BaseView , IMarkerListener,IServiceProviderSelector , IAssetListener , ISlidingPanel
	{
		private ServiceProviderListMapViewModel viewModel;
		/// <summary>
		/// Maps each pin to its provider; the asset pin maps to a new empty ServiceProvider. Paging
		/// reads keys by position with ElementAt, so key order decides card order.
		/// </summary>
		private Dictionary<CustomPin, ServiceProvider> PinsList = new Dictionary<CustomPin, ServiceProvider>();
		/// <summary>
		/// Degrees of latitude subtracted when centering, so the center lies 0.15 degrees south of
		/// the pin and the pin sits above the map's middle.
		/// </summary>
		private double offSet = 0.15;
		private CustomPin selectedAssetPin;
		/// <summary>
		/// Position in PinsList.Keys of the pin whose card is shown; the previous and next buttons
		/// step it.
		/// </summary>
		private int counter = 0;
		private CustomPin pin;
		CustomPin selectedOrgin;

		/// <summary>
		/// Static, so every instance of this page reports selections to the same listener.
		/// </summary>
		public static IServiceProviderSelectorMap ListenerProviderMap {
			get;
			set;
		}

		public ServiceProviderListMapView(Asset asset, string searchFilter)
		{
			InitializeComponent();
			this.viewModel = new ServiceProviderListMapViewModel(asset, searchFilter);
			// The view model runs this command to draw pins. Drawing runs on the main thread, where
			// PinsList is also read and written.
			this.viewModel.AddMorePinsCommand = new Command (async () => await AddMorePinsAsync ());
			BindingContext = viewModel;
			InitializeMapView();
			InitializeListeners();

          
		}


		  /// <summary>
		  /// Registering this page on both sliding panels is what routes their slide events to
		  /// onSlideDown and onSlideUp.
		  /// </summary>
		  void InitializeListeners ()
		{
			viewModel.IsBusy = true;
			serviceProviderCell.IsVisible = false;
			previousCard.IsVisible = false;
			nextCard.IsVisible = false;
			serviceProviderSlidingPanel.slidingPanelListener = this;
			assetCellSlidingPanel.slidingPanelListener = this;
		}

		 async Task AddMorePinsAsync()
		{
			await Device.InvokeOnMainThreadAsync(() =>
				DrawPinsOnMap());
		}

		void InitializeMapView()
		{
			MapView.CustomPins = new List<CustomPin>();
			MapView.MarkerListener = this;
			viewModel.IsBusy = true;
			serviceProviderCell.IsVisible = false;
			previousCard.IsVisible = false;
			nextCard.IsVisible = false;
		}

		void OnSelectedServiceProviderClicked(object sender, EventArgs args){

			MapView.MoveToRegion(MapSpan.FromCenterAndRadius(
				new Position(viewModel.SelectedServiceProvider.Latitude - offSet,
					viewModel.SelectedServiceProvider.Longitude),
				Distance.FromMiles(25)));
		}

		void DrawPinsOnMap()
		{


			 
			// With an empty list nothing is drawn and IsBusy is not changed here.
			if(viewModel.ListItems.Count > 0)
			{
				foreach (ServiceProvider provider in viewModel.ListItems) {					
					// Providers already pinned are skipped, so running the command again after
					// more items load adds pins only for the new ones.
					if (!PinsList.Values.Contains (provider))
					 {
						 var providerStatus = provider.IsOpenStatus;
						 // A status equal to CALL_FOR_HOURS is shortened to the CALL text before
						 // it becomes the pin title.
						 if (providerStatus.Equals (AppResources.CALL_FOR_HOURS)) {
							 providerStatus = AppResources.CALL;
						 }
						 CustomPin customPin = getCustomPin (providerStatus,provider.StatusColor, new Position (provider.Latitude, provider.Longitude));
						PinsList.Add (customPin, provider);
					}

				} 


				var asset = viewModel.selectedAsset;
				// The asset gets a pin only once, and only when its coordinates pass the validity check.
				if (selectedAssetPin == null && asset != null && UtilityHelper.IsLatLngValid(asset.Latitude, asset.Longitude)) {
					selectedAssetPin = getCustomPin (String.Format ("UNIT #{0}", asset.UnitId), asset.FilterColor, new Position (asset.Latitude, asset.Longitude));
					PinsList.Add (selectedAssetPin, new ServiceProvider ());
				}
					// The arrows appear only when there are at least two pins.
					Device.BeginInvokeOnMainThread(()=>{
					hidePreviousNextArrows ();
				});


				// The first entry is selected on every draw; on the first draw that is the first
				// provider, since the asset pin is added after the providers.
				viewModel.SelectedServiceProvider = PinsList.Values.ElementAt (0);
				PinsList.Keys.ElementAt (0).IsPinSelected = true;
				// Except leaves out pins already on the map, so no pin is added twice.
				MapView.CustomPins.AddRange (PinsList.Keys.Except (MapView.CustomPins));
				// Queued, so the marker click and DataLoaded run after the current main-thread
				// work finishes.
				Device.BeginInvokeOnMainThread(()=>{
					MapView.OnMarkerClick(PinsList.Keys.ElementAt (0));
				});

				Device.BeginInvokeOnMainThread(()=>{
					MapView.DataLoaded ();
				});
			}
		}
		private void hidePreviousNextArrows(){
			nextCard.IsVisible = PinsList.Count > 1? true:false;
			previousCard.IsVisible = PinsList.Count > 1? true:false;
		}
		/// <summary>
		/// Ignores pins not in PinsList. For a pin that is the third key, counter becomes 2, so
		/// later previous and next steps start from it.
		/// </summary>
		public void onMarkerClick(CustomPin pin) 
		{
			if (PinsList.ContainsKey (pin)) {
				counter = PinsList.Keys.ToList ().IndexOf (pin);
				if (selectedOrgin != null && pin.Equals (selectedOrgin)) {
					serviceProviderCell.IsVisible = false;
					assetCell.IsVisible = false;
					previousCard.IsVisible = false;
					nextCard.IsVisible = false;
				} else if (pin.Equals (selectedAssetPin)) {
					serviceProviderCell.IsVisible = false;
					assetCell.IsVisible = true;
				} else {
					serviceProviderCell.IsVisible = true;
					assetCell.IsVisible = false;
					var serviceProvider = PinsList [pin];
					viewModel.SelectedServiceProvider = serviceProvider;
					serviceProviderCell.BindingContext = viewModel.SelectedServiceProvider; 
				}
				// Recenters with a 40-mile radius, wider than the 25 miles the card-click handlers
				// use.
				MapView.MoveToRegion (MapSpan.FromCenterAndRadius (
					new Position (pin.Pin.Position.Latitude - offSet ,
						pin.Pin.Position.Longitude),
					Distance.FromMiles (40)));
			} 
		}





		 /// <summary>
		 /// The title is padded with one space on each side, for both the pin label and the Title.
		 /// </summary>
		 CustomPin getCustomPin(string title, Color piroityColor, Position position)
		{
			return new CustomPin
			{
				Pin = new Xamarin.Forms.Maps.Pin
				{
					Type = PinType.Place,
					Label = String.Format (" {0} ", title),
					Position = position

				},
				Title = String.Format (" {0} ", title),
				PiroityColor = piroityColor
			};
		}


		void OnServiceProviderListIconClicked(object sender, EventArgs args){

			Device.BeginInvokeOnMainThread (()=>{
				OpenServiceProviderListView(sender);
			});
		}

		async void OpenServiceProviderListView (object sender)
		{
			var view = new ServiceProviderListView (this, viewModel.selectedAsset, viewModel.QueryString);
			await AwaitedPush (view,sender as Button);
		}
			
		void OnFilterIconClicked(object sender, EventArgs args){
			Device.BeginInvokeOnMainThread (()=>{
				OpenProviderSearchFilterView (sender);
			});
		}

		async void OpenProviderSearchFilterView (object sender)
		{
			await Task.Delay (10);
			await AwaitedPopToPage(typeof(ProviderSearchFilterView), sender as View);
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			ProviderCell.Listener = this;
			AssetCellHeader.Listener = this;
			// When the total asset list is flagged for refresh, the asset is marked as having
			// active cases and new service requests are disabled.
			if (TotalAssetsView.shouldRefreshTotalAssetList && viewModel.selectedAsset != null) {
				viewModel.selectedAsset.HasActiveCases = true;
				mapAssetHeader.ServiceRequestButton.IsEnabled = false;
			}

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			AssetCellHeader.Listener = null;

		}


		public void onServiceProviderSelected(ServiceProvider provider, object sender)
		{
			if (ListenerProviderMap != null)
			{
				ListenerProviderMap.onServiceProviderSelectedFromMap(provider, sender); 
			}
		}
		/// <summary>
		/// Wraps to the last pin: with 4 pins, counter 0 becomes 3.
		/// </summary>
		private void OnPreviousButtonClick(object sender, EventArgs e){
			if (counter != 0) {
				counter--;	
			} else {
				counter = PinsList.Count -1;
			}
			serviceProviderLayout.shouldHideOpeningHours ();
			MapView.MarkerSelector.SelectMarker (PinsList.Keys.ElementAt (counter));
		}
		/// <summary>
		/// Wraps to the first pin: with 4 pins, counter 3 becomes 0.
		/// </summary>
		private void OnNextButtonClick(object sender, EventArgs e){

			if (counter != PinsList.Count-1) {
				counter++;	
			} else {
				counter = 0;
			}
			serviceProviderLayout.shouldHideOpeningHours ();
			MapView.MarkerSelector.SelectMarker (PinsList.Keys.ElementAt (counter));
		}

		void OnSelectedAssetClicked(object sender, EventArgs args){

			MapView.MoveToRegion(MapSpan.FromCenterAndRadius(
				new Position(viewModel.selectedAsset.Latitude - offSet,
					viewModel.selectedAsset.Longitude),
				Distance.FromMiles(25)));
		}

		public async void OnNewServiceRequestClicked(Asset entity,object sender)
		{
			await AwaitedPush (new ServiceRequestView (entity), sender as Button);

		}

		public async void OnActiveCaseClicked(Asset entity,object sender)
		{
			await AwaitedPush (new ActiveCasesView (entity), sender as Button);
		}

		public async void OnDiagnosticClicked(Asset entity,object sender)
		{
			await AwaitedPush (new DiagnosticView (entity), sender as View);
		}
		/// <summary>
		/// Returns to an existing AssetOverviewView in the stack if there is one, and otherwise
		/// pushes a new one for the selected asset.
		/// </summary>
		async void OnHeaderTapped(object sender, EventArgs e){
			var didFind =  await AwaitedPopToPage (typeof(AssetOverviewView));
			if (!didFind) {
				await AwaitedPush (new AssetOverviewView (viewModel.selectedAsset), sender as View);
			}
		}

		public void onActiveCasesClicked(ServiceProvider provider, object sender) 
		{
		}

		/// <summary>
		/// While busy, the base handler is skipped and the pins stay in place. Otherwise the pins
		/// are cleared and the map reference is dropped before base handling.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			if (viewModel.IsBusy)
				return false;

			if(MapView!=null)
			{			 
				MapView.CustomPins.Clear ();
			}
			MapView = null;
			return base.OnBackButtonPressed ();
		}



		public void onPhoneNumberClicked(object sender)
		{



		}

		 /// <summary>
		 /// Cards move down 140 units and the map asset cell fades out together; the panel flags
		 /// are set only after all three animations finish.
		 /// </summary>
		 public async void onSlideDown()
		{
		
		 	await Task.WhenAll(serviceProviderCell.TranslateTo(0, 140, 250),
		 		assetCell.TranslateTo(0, 140, 300), mapAssetCell.FadeTo(0, 300));
			 	
		  	serviceProviderLayout.slideDown();
			assetCellSlidingPanel.rotateArrowDown();
			serviceProviderSlidingPanel.rotateArrowDown();
			assetCellSlidingPanel.isPanelSlideDown = true;
			serviceProviderSlidingPanel.isPanelSlideDown = true;

		}

		 /// <summary>
		 /// Undoes onSlideDown: cards return to offset 0 and the map asset cell fades back in
		 /// before the flags are cleared.
		 /// </summary>
		 public async void onSlideUp()
		{
			await Task.WhenAll(serviceProviderCell.TranslateTo(0, 0, 250),
				 assetCell.TranslateTo(0, 0, 300), mapAssetCell.FadeTo(1, 300));

		 	serviceProviderLayout.slideUp();
			assetCellSlidingPanel.rotateArrowUp();
			serviceProviderSlidingPanel.rotateArrowUp();
			assetCellSlidingPanel.isPanelSlideDown = false;
			serviceProviderSlidingPanel.isPanelSlideDown  = false;

		}
	}
}
