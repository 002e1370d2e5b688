/*
 * Puts the assets of one filter on a map. The constructor fetches page 1, with up to 50 assets,
 * through AssetService. Assets with valid coordinates go into Assets, and LoadMapData groups them
 * by exact position. A lone asset becomes an asset pin at once. A spot holding several assets
 * starts an asynchronous lookup of a nearby service provider, whose pin is reported later through
 * ITotalAssetMapListener. Count is set directly when every pin is single; otherwise
 * DisplayTotalAssetCount grows it as each lookup finishes.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Rendator
{
    public class TotalAssetsMapViewModel : BaseViewModel, IServiceResponse 
    {
        private ServiceProvierService providerService;
        AssetService assetService;
        public ObservableCollection<Asset> Assets = new ObservableCollection<Asset>();
        ITotalAssetMapListener iTotalAssetMapListener;
        /// <summary>
        /// Number of single-asset pins created so far; it is only ever increased.
        /// </summary>
        int assetsCount;

        Item selectedFilter;

        public TotalAssetsMapViewModel(Item filter,ServiceProvierService  providerService, ObservableCollection<Asset> assetList, ITotalAssetMapListener totalAssetMapView)
        {
            Title = filter.Title;
            selectedFilter = filter; 
            this.providerService = providerService;
            MapItemList = new List<MapListItem>();
            Assets = new ObservableCollection<Asset>();
            assetService = new AssetService();
            this.iTotalAssetMapListener = totalAssetMapView;
           
            assetsCount = 0;
            // The method is async void, so the constructor returns before any asset has been
            // loaded.
            LoadDataFromService(1, 50); 
        }


        private ICommand _addMorePinsCommand;

        public ICommand AddMorePinsCommand
        {
            get { return _addMorePinsCommand; }
            set
            {
                if (Equals(_addMorePinsCommand, value))
                    return;
                _addMorePinsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only an asset filter supplies its own pin color. Every other filter, and no selection,
        /// uses grey.
        /// </summary>
        public Color GetFilterColor()
        {
            if(App.selectedItem!=null && App.selectedItem.Type == Enum.FilterType.Asset)
            return App.selectedItem.Color;
            else
                return ColorUtils.ToColor("#666666");
        }

        public async void LoadDataFromService(int page = 1, int itemsPerPage = 20 )
        {

            // Passing this as the IServiceResponse does nothing, because its callbacks are empty;
            // the result is handled below.
            DataTransferObject<AssetModel> result = await assetService.GetAll(selectedFilter, this, page, itemsPerPage);
            // The colour is chosen once per call and is shared by every asset in the page.
            Color color = GetFilterColor();

            if (result.IsSuccess)
            {
                // A successful response with no items changes nothing, not even IsBusy.
                if (result.Data.Items.Count > 0)
                {
                    foreach (Asset asset in result.Data.Items)
                    {
                        asset.FilterColor = color;
                        // Assets with rejected coordinates still get the colour but are not added
                        // to Assets, so they never get a pin.
                        if( UtilityHelper.IsLatLngValid(asset.Latitude,asset.Longitude) )
                            Assets.Add(asset);
                    }

                   LoadMapData();
                }
            }
            else
            {
                ShowError(result.Error);
            }
        }

        public void LoadMapData()
        {
            bool isList = false;
            // Assets are grouped by latitude and longitude, so assets at the same place form one
            // group.
            var countList = Assets.GroupBy(x => new { x.Latitude, x.Longitude }).ToList();
            foreach ( var g in countList  ){
                // Example: assets at A, A and B give a group of two at A, which goes to a provider
                // lookup, and a group of one at B, which becomes an asset pin and raises
                // assetsCount to 1.
                var count = g.ToList().Count;
                if (count > 1)
                {
                    int localcount = count;
                    Location loc = new Location();
                    loc.Latitude = g.ElementAtOrDefault(0).Latitude;
                    loc.Longitude = g.ElementAtOrDefault(0).Longitude;
                    // This call is not awaited, so the lookup finishes after this loop and after
                    // the Count decision below.
                    LoadDataFromService(localcount, loc, g.ToList());
                    isList = true;
                }
                else
                {
                    MapListItem mapItem = new MapListItem
                    {
                        Latitude = g.ElementAtOrDefault(0).Latitude,
                        Longitude = g.ElementAtOrDefault(0).Longitude,
                        Type = ItemType.Asset,
                        Title = string.Format("UNIT #{0}", g.ElementAtOrDefault(0).UnitId),
                        Data = g.ElementAtOrDefault(0),
                        PinColor = g.ElementAtOrDefault(0).FilterColor
                    };
                    MapItemList.Add(mapItem);
                    assetsCount = assetsCount + 1;
                }
            } 
            if (MapItemList.Count > 0)
            {
                // Pins added so far reach the view through this command, so the command must
                // already be assigned.
                AddMorePinsCommand.Execute(null);
                // When any group went to a provider lookup, Count is left for
                // DisplayTotalAssetCount to update as those lookups return.
                if(!isList)
                    Count = assetsCount;
            }
            else
            {
                // With no pins to show, the busy state is cleared here.
                IsBusy = false;
            }
        }

        public async void LoadDataFromService(int count, Location location,List<Asset> list)
        {
            IsBusy = false;
            // Invariant culture keeps the decimal point a dot, so a latitude of 41.5 is never
            // written as 41,5 on devices whose locale uses a comma.
            string querry = string.Format(CultureInfo.InvariantCulture, "location={0},{1}&{2}", location.Latitude, location.Longitude, "radius=1");
            DataTransferObject<ServiceProviderModel> response = await providerService.GetServiceProviderByLatLng(querry, this);
        
            if (response.IsSuccess)
            {
                // Only the first provider returned is used. If none comes back, or its coordinates
                // are invalid, the group gets no pin and adds nothing to Count.
                ServiceProvider serviceProvider = response.Data.ServiceProviderList.ElementAtOrDefault(0);
                if (serviceProvider != null  && UtilityHelper.IsLatLngValid(serviceProvider.Latitude, serviceProvider.Longitude))
                {
                    CreateServiceProviderPin(count, serviceProvider, list);
                    DisplayTotalAssetCount(count);
                }
                else
                {
                    DisplayTotalAssetCount(0);
                }
            }
        }

        private void DisplayTotalAssetCount(int newCount)
        {
            // A Count of -1 is treated as not yet set and is replaced by the single pins plus this
            // group; any other value has the group added on top. With assetsCount 1 and a group of
            // 2, a Count of -1 becomes 3, while a Count of 0 becomes 2.
            if(Count == -1)
                Count = assetsCount + newCount;
            else
                Count = Count + newCount;
        }

        private MapListItem _selectedItem;

        public MapListItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;               
                OnPropertyChanged();
            }
        }

        private List<MapListItem> _mapItemList;

        public List<MapListItem> MapItemList
        {
            get { return _mapItemList; }
            set
            {
                if (Equals(_mapItemList, value))
                    return;
                _mapItemList = value;
                OnPropertyChanged();
            }
        }
        private string _title;

        public override String Title
        {
            get { return _title; }
            set
            {
                // Ordinal comparison means an identical title raises no notification.
                if (String.Equals(_title, value, StringComparison.Ordinal))
                  return;
                _title = value;
                OnPropertyChanged();
            }
        }

        private int assetCount;
        public override int Count
        {
            get { return assetCount; }
            set
            {
                // An unchanged number raises nothing, so a call to DisplayTotalAssetCount(0)
                // leaves the binding quiet unless Count was -1.
                if (assetCount == value)
                    return;
                assetCount = value;
                OnPropertyChanged("Count");
            }
        }
        private void CreateServiceProviderPin(int count, ServiceProvider serviceProvider,List<Asset> assetList)
        {
            // The provider is changed in place: it shows the group's asset count as its active
            // case count and cannot be selected.
            serviceProvider.ActiveCaseCount = count;
            serviceProvider.HasActiveCases = true;
            serviceProvider.IsSelectable = false;

            MapListItem mapItem = new MapListItem
            {
                Count = count,
                Type = ItemType.ServiceProvider,
                Latitude = serviceProvider.Latitude,
                Longitude = serviceProvider.Longitude,
                Title = serviceProvider.Name,
                Data = serviceProvider,
                list = assetList,
                PinColor = Color.FromHex("#0074aa")
            };
            // The pin is added to MapItemList and also pushed to the listener, because provider
            // pins can arrive after AddMorePinsCommand has already run.
            MapItemList.Add(mapItem);
            iTotalAssetMapListener.onMapListItemAdded(mapItem);
            
        }
        public void Success(BaseEntity entity)
        {
            
        }

        public void Failure(Error error)
        {
        }
        
    }

 
}
