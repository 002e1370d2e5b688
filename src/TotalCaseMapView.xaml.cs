/*
 * Shows cases and service providers as pins on a Xamarin.Forms map, lets the user step through
 * them with previous/next arrows, and opens detail pages from the selected case's card. The view
 * model triggers AddMorePinsCommand, which runs DrawPinsOnMap on the main thread. That method
 * builds a pin for each new MapListItem in PinsList, then posts setMapData and MapView.DataLoaded.
 * onMarkerClick is the common selection point: it updates counter, the view model's SelectedItem,
 * the camera and which card is visible. A static flag and a MessagingCenter subscription keep the
 * selected case's unread note count current after a visit to the notes page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;
using Xamarin.Forms.Maps;
using FFImageLoading.Forms;
using System.Threading.Tasks;

namespace Rendator
{

    public partial class TotalCaseMapView : BaseView, IMarkerListener, ICaseListener, ISlidingPanel, IServiceProviderSelector
    {
        /// <summary>
        /// Maps each pin to the item it was built from. counter indexes into its Keys, and the
        /// first key is selected after every draw.
        /// </summary>
        Dictionary<CustomPin, MapListItem> PinsList = new Dictionary<CustomPin, MapListItem>();
        TotalCasesMapViewModel totalCaseViewModel;
        /// <summary>
        /// Index of the selected pin within PinsList.Keys; the previous/next arrows move it with
        /// wrap-around.
        /// </summary>
        int counter = 0;
        /// <summary>
        /// Degrees of latitude subtracted when centering, so the camera sits south of the selected
        /// item and the pin appears above the middle of the map.
        /// </summary>
        double offSet = 0.09;
		/// <summary>
		/// Set by OnNotesClicked. It keeps the note-count subscription alive even when
		/// FindPageOffset reports 0.
		/// </summary>
		public static bool IsComingFromCaseMapView;

        /// <summary>
        /// IsBusy stays true until DrawPinsOnMap clears it after the first draw.
        /// </summary>
        public TotalCaseMapView(ObservableCollection<Case> caseList, Item filter)
		{
            InitializeComponent();
            totalCaseViewModel = new TotalCasesMapViewModel(filter);
			BindingContext = totalCaseViewModel;
			totalCaseViewModel.IsBusy = true;
            InitializeListeners();
        }

        void InitializeListeners()
        {
            InitializeMapView();
            // Drawing touches the map and pin list, so the command marshals it to the main thread
            // through AddMorePinsAsync.
            totalCaseViewModel.AddMorePinsCommand = new Command(async () => { await AddMorePinsAsync(); });
            ApplyTapGestureOnComplaintLabel();
            ApplyTapGestureOnUnitLabel();
            caseCellSlidingPanel.slidingPanelListener = this;
            serviceProviderSlidingPanel.slidingPanelListener = this;
            shoudSubcribeMessageOnUnReadNoteUpdate();
        }

        void shoudSubcribeMessageOnUnReadNoteUpdate()
        {
            // While this page is under a pushed page, or the flag is set, each count goes to the
            // selected case and the header's note button. For example, a count of 3 sets
            // UnReadNoteCount to 3. Otherwise the handler unsubscribes itself and resets the flag,
            // so later messages no longer reach this page.
            MessagingCenter.Subscribe<NoteViewModel, int>(this, "message_count_listener", (sender, count) =>
            {
                int offset = FindPageOffset(typeof(TotalCaseMapView));
                if (offset != 0 || IsComingFromCaseMapView)  //Means push happends
                {
                    if (totalCaseViewModel != null && totalCaseViewModel.SelectedCase != null)
                    {
                        totalCaseViewModel.SelectedCase.UnReadNoteCount = count;
                        mapCaseHeader.NoteButton.updateNotesCount(count);
                    }
                }
                else
                {
                    MessagingCenter.Unsubscribe<NoteViewModel>(this, "message_count_listener");
                    IsComingFromCaseMapView = false;
                }
            });
        }

        void InitializeMapView()
        {
            // Starts empty; setMapData appends to it on each draw.
            MapView.CustomPins = new List<CustomPin>();
            MapView.MarkerListener = this;
        }

        void ApplyTapGestureOnComplaintLabel()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // SelectedCase is read at tap time, so the handler follows whichever case the card
            // currently shows.
            tapGestureRecognizer.Tapped += async (s, e) => {
                // handle the tap
                if (!string.IsNullOrEmpty(totalCaseViewModel.SelectedCase.Complaint))
                {
                    await AwaitedPush(new ComplaintView(totalCaseViewModel.SelectedCase, false), this.mapCaseCell.ComplaintLabel);
                }
            };
            this.mapCaseCell.ComplaintLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void ApplyTapGestureOnUnitLabel()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Like the complaint tap, this reads the selected case at tap time and only pushes
            // when it has a unit.
            tapGestureRecognizer.Tapped += async (s, e) => {
                // handle the tap
                if (!string.IsNullOrEmpty(totalCaseViewModel.SelectedCase.Unit))
                {
                    await AwaitedPush(new AssetOverviewView(totalCaseViewModel.SelectedCase.Asset), this.mapCaseCell.UnitLabel);
                }
            };
            this.mapCaseCell.UnitLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Reclaims the ProviderCell and CaseCellHeader listeners that OnDisappearing releases. It
        /// also restores the colors that onMarkerClick swapped on the selected case.
        /// </summary>
        protected override void OnAppearing()
        {
			base.OnAppearing();
            ProviderCell.Listener = this;
            CaseCellHeader.Listener = this;

            if(totalCaseViewModel.SelectedCase != null)
            {
                totalCaseViewModel.SelectedCase.TitleColor = Color.FromHex("#0375a8");
                totalCaseViewModel.SelectedCase.ServiceProviderColor = Color.FromHex("#666666");
            }
            if(totalCaseViewModel.SelectedItem != null && totalCaseViewModel.SelectedItem.Data != null && totalCaseViewModel.SelectedItem.Data is ServiceProvider)
            {
                ((ServiceProvider)totalCaseViewModel.SelectedItem.Data).HasActiveCases = true;
            }
        }

		async Task AddMorePinsAsync()
		{
			await Device.InvokeOnMainThreadAsync(() => { DrawPinsOnMap(); });
		}

        void OnSelectedCaseClicked(object sender, EventArgs args)
        {
            // Uses a 40-mile radius, wider than the 25 miles used when a pin is selected.
            MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(totalCaseViewModel.SelectedItem.Latitude - offSet, totalCaseViewModel.SelectedItem.Longitude), Distance.FromMiles(40)));
        }

        void HideCaseCard()
        {
            CaseCellLayout.IsVisible = false;
            previousCard.IsVisible = false;
            nextCard.IsVisible = false;
        }

        public void DrawPinsOnMap()
        {
            // On Android the busy indicator is cleared before drawing; on iOS it is cleared after
            // the posts are queued.
            Device.OnPlatform(Android: () => {
                totalCaseViewModel.IsBusy = false;
            });
            if (totalCaseViewModel.MapItemList != null)
            {
                foreach (var item in totalCaseViewModel.MapItemList)
                {
                    // Items that already have a pin are skipped, so a later run adds only new ones.
                    if (PinsList.ContainsValue(item))
                        continue;
                    // Each pin copies the item's title, position, color and count; the item stays
                    // reachable as the dictionary value.
                    var customPin = getCustomPin(item);
                    PinsList.Add(customPin, item);
                }
            }

			// DrawPinsOnMap runs on the main thread, where PinsList is also read and written. The
			// two posts run in order, so DataLoaded comes after the pins are added and the first
			// one is selected.
			Device.BeginInvokeOnMainThread(() =>
			{
				setMapData();
			});

            Device.BeginInvokeOnMainThread(() =>
            {
                MapView.DataLoaded();
            });

            Device.OnPlatform(iOS: () => { totalCaseViewModel.IsBusy = false; });
        }

        void setMapData()
        {
            // Marks the first pin as selected. Except adds only pins not already on the map, so
            // repeated draws do not duplicate markers. The first pin is then selected as if it had
            // been tapped.
            PinsList.Keys.ElementAt(0).IsPinSelected = true;
            MapView.CustomPins.AddRange(PinsList.Keys.Except(MapView.CustomPins));
            hidePreviousNextArrows();
            onMarkerClick(PinsList.Keys.ElementAt(0));
        }

        void hidePreviousNextArrows()
        {
            // The arrows appear only with two or more pins, because stepping through one pin would
            // land on the same pin.
            nextCard.IsVisible = PinsList.Count > 1;
            previousCard.IsVisible = PinsList.Count > 1;
        }

        public void onMarkerClick(CustomPin pin)
        {
            if (PinsList.ContainsKey(pin))
            {
                // Storing the index here keeps the arrows in step with pins tapped directly on the
                // map.
                counter = PinsList.Keys.ToList().IndexOf(pin);
                // Closes the previously shown provider's opening-hours list before the selection
                // changes.
                if (totalCaseViewModel.SelectedItem != null && totalCaseViewModel.SelectedItem.Data is ServiceProvider)
                {
                    ((ServiceProvider)totalCaseViewModel.SelectedItem.Data).IsListOpen = false;
                    serviceProviderLayout.shouldHideOpeningHours();
                }
                var item = PinsList[pin];
                totalCaseViewModel.SelectedItem = item;
                // Example: an item at latitude 40.00 is centered at 39.91 with a 25-mile radius.
                MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(item.Latitude - offSet, item.Longitude), Distance.FromMiles(25)));
				if (item.Type == ItemType.Case)
				{
                    var selectedCase = (Case)totalCaseViewModel.SelectedItem.Data;
                    // The selected case gets title #666666 and provider #0375a8. OnAppearing
                    // restores the title to #0375a8 and the provider color to #666666.
                    selectedCase.TitleColor = ColorUtils.ToColor("#666666");
                    selectedCase.ServiceProviderColor = ColorUtils.ToColor("#0375a8");
                    totalCaseViewModel.SelectedCase = selectedCase;
					mapCaseCell.BindingContext = selectedCase;
					mapCaseHeader.BindingContext = selectedCase;
					ServiceProviderCell.IsVisible = false;
					CaseCellLayout.IsVisible = true;
				}
				else 
				{
					// Any type other than Case is treated as a ServiceProvider, and its card
					// replaces the case card.
					var serviceProvider = (ServiceProvider)totalCaseViewModel.SelectedItem.Data;
					serviceProvider.HasActiveCases = true;
					ServiceProviderCell.BindingContext = serviceProvider;
                    serviceProviderLayout.shouldHideOpeningHours();
					CaseCellLayout.IsVisible = false;
					ServiceProviderCell.IsVisible = true;
				}
            }
        }



        CustomPin getCustomPin(MapListItem mapListItem)
        {
            // Spaces pad the title on both sides; a title "A" becomes " A ".
            var pin = new Pin { Type = PinType.Place, Label = string.Format(" {0} ", mapListItem.Title), Position = new Position(mapListItem.Latitude, mapListItem.Longitude) };
            return new CustomPin { Pin = pin, Title = string.Format(" {0} ", mapListItem.Title), PiroityColor =mapListItem.PinColor,Count = mapListItem.Count};
        }

        void OnTotalCaseListIconClicked(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OpenTotalCaseView(sender);
            }
            );
        }

        async void OpenTotalCaseView(object sender)
        {
            // The short delay runs before the pop starts.
            await Task.Delay(100);
            await AwaitedPop(sender as Button);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if(totalCaseViewModel.SelectedCase != null)
            {
                totalCaseViewModel.SelectedCase.TitleColor = Color.FromHex("#0375a8");
            }
            // Clears each listener only if it still points to a page of this type. A different
            // page that registered later keeps its registration.
            if (ProviderCell.Listener != null && ProviderCell.Listener.GetType() == GetType())
            {
                ProviderCell.Listener = null;
            }
            if (CaseCellHeader.Listener != null && CaseCellHeader.Listener.GetType() == GetType())
            {
                CaseCellHeader.Listener = null;
            }
            totalCaseViewModel.IsBusy = false;
        }

        protected override bool OnBackButtonPressed()
        {
            if (MapView != null)
            {
                // Pins are cleared before popping. Returning true marks the back press as handled,
                // so the default navigation does not also run.
                MapView.CustomPins.Clear();
            }
            Pop();
            return true;
        }


        /// <summary>
        /// Wraps from the first pin to the last: with 3 pins, counter 0 becomes 2.
        /// </summary>
        void OnPreviousButtonClick(object sender, EventArgs e)
        {
            if(counter != 0)
            {
                counter--;
            }
            else
            {
                counter = PinsList.Count - 1;
            }
            if(totalCaseViewModel.SelectedItem.Data is ServiceProvider)
            {
                ((ServiceProvider)totalCaseViewModel.SelectedItem.Data).IsListOpen = false;
            }
            // The pin goes to the map's marker selector rather than straight to onMarkerClick.
            MapView.MarkerSelector.SelectMarker(PinsList.Keys.ElementAt(counter));
        }

        void OnNextButtonClick(object sender, EventArgs e)
        {
            // Wraps from the last pin to the first: with 3 pins, counter 2 becomes 0.
            if (counter != PinsList.Count - 1)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }
            if(totalCaseViewModel.SelectedItem.Data is ServiceProvider)
            {
                ((ServiceProvider)totalCaseViewModel.SelectedItem.Data).IsListOpen = false;
            }
            MapView.MarkerSelector.SelectMarker(PinsList.Keys.ElementAt(counter));
        }

        public async void OnDiagnosticClicked(Case entity, object sender)
        {            
            // The diagnostic page opens only for cases that have faults.
            if (entity.HasFaults)
            {
                await AwaitedPush(new DiagnosticView(entity), sender as View);
            }
        }

        public async void OnNotesClicked(Case entity, object sender)
        {
			// Keeps the note-count subscription active while the notes page is on top.
			IsComingFromCaseMapView = true;
			await AwaitedPush(new NotesView(entity, false), sender as View);


        }

        public async void OnFollowupClicked(Case entity, object sender)
        {
            // A status containing "CLOSED" blocks the follow-up page.
            if (!entity.Status.Contains("CLOSED"))
            {
                await AwaitedPush(new StatusView(entity), sender as Button);
            }
        }

        public async void OnServiceProviderClicked(Case entity, object sender)
        {
            if (!string.IsNullOrEmpty(entity.ServiceProviderId))
            {
				// Unlike the other pushes, this passes false instead of the tapped view.
				await AwaitedPush(new ServiceProviderView(entity, false), false);
            }
        }

        public async void OnUnitIdClicked(Case entity, object sender)
        {
            if (!string.IsNullOrEmpty(entity.Unit))
            {
                // IsBusy is raised before the push; OnDisappearing lowers it when this page is
                // covered.
                totalCaseViewModel.IsBusy = true;
                await AwaitedPush(new AssetOverviewView(entity.Asset), sender as View);
            }
        }

        public async void OnComplaintClicked(Case entity, object sender)
        {
            if (!string.IsNullOrEmpty(entity.Complaint))
            {
                await AwaitedPush(new ComplaintView(entity,false), sender as Button);
			}
        }

        public async void OnEstimateClicked(Case entity, object sender) 
        {
            await AwaitedPush(new EstimateView(entity, false), sender as Button);
        }

        public async void OnInvoiceClicked(Case entity, object sender)
        {
            await AwaitedPush(new EstimateView(entity, false), sender as View);
        }

        public async void onSlideDown()
        {
            // Both panels move and the case cell fades at the same time. The arrow rotation and
            // isPanelSlideDown flags are set only after all three animations finish.
            await Task.WhenAll(ServiceProviderCell.TranslateTo(0, 140, 250),
                               CaseCellLayout.TranslateTo(0, 120, 300),
                               mapCaseCell.FadeTo(0, 250));
            serviceProviderLayout.slideDown();
            serviceProviderSlidingPanel.rotateArrowDown();
            caseCellSlidingPanel.rotateArrowDown();
            serviceProviderSlidingPanel.isPanelSlideDown = true;
            caseCellSlidingPanel.isPanelSlideDown = true;
        }

        public async void onSlideUp()
        {
            // Reverses onSlideDown: the panels return to offset 0 and the case cell fades back to
            // full opacity before the flags reset.
            await Task.WhenAll(ServiceProviderCell.TranslateTo(0, 0, 250),
                               CaseCellLayout.TranslateTo(0, 0, 300),
                               mapCaseCell.FadeTo(1, 250));
            serviceProviderLayout.slideUp();
            caseCellSlidingPanel.rotateArrowUp();
            serviceProviderSlidingPanel.rotateArrowUp();
            serviceProviderSlidingPanel.isPanelSlideDown = false;
            caseCellSlidingPanel.isPanelSlideDown = false;
        }

        public void onServiceProviderSelected(ServiceProvider provider, object sender)
        {

        }

        public void OnSelectedServiceProviderClicked(object sender, EventArgs args)
        {
            zoomToSelectedPinLocation();
        }

        public async void onActiveCasesClicked(ServiceProvider provider, object sender)
        {
            // The selected item's list is cast to List<Case> and opened together with the current
            // filter.
            await AwaitedPush(new TotalCaseView((List<Case>)totalCaseViewModel.SelectedItem.list, totalCaseViewModel.selectedFilter), sender as Button);
        }

        public void onPhoneNumberClicked(object sender)
        {

        }

		void zoomToSelectedPinLocation()
        {
            // Same centering rule as onMarkerClick, but with a 40-mile radius.
            MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(totalCaseViewModel.SelectedItem.Latitude - offSet, totalCaseViewModel.SelectedItem.Longitude), Distance.FromMiles(40)));
        }

		public void OnServiceRequestCancelClicked(Case entity, object sender)
		{
		}
    }
}
