/*
 * Loads the cases for one filter from CaseService and turns them into map pins. The constructor
 * starts the first fetch (page 1, 50 cases) without awaiting it. getAllCases colors each case,
 * keeps in ListItems only those with valid coordinates, and then calls LoadMapData. LoadMapData
 * groups cases by their service provider's position. A group of two or more becomes one provider
 * pin, a single case becomes one case pin, and the pins are appended to MapItemList. Placing the
 * pins is passed on through AddMorePinsCommand, which must be assigned before the first fetch
 * returns pins.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms.Maps;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    public class TotalCasesMapViewModel: BaseViewModel, IServiceResponse
    {
        /// <summary>
        /// Only setSubheaderId reads this field. The constructor calls setSubheaderId before any
        /// object initializer can assign the field, so SubHeaderId starts as an empty string.
        /// </summary>
        public Asset assetDetails;

        private CaseService caseService;

        private ICommand addMorePinsCommand;

        /// <summary>
        /// Passed to CaseService.GetAll as the query filter, and its Title becomes this page's
        /// Title.
        /// </summary>
        public Item selectedFilter;

        private MapListItem selectedMapItem;

        private List<MapListItem> mapItemList;

        private Case selectedCase;

        private List<Case> listItems;

        private string title;

        private int totalCount;

        private string subHeaderTitle;

        private string subHeaderId;

        private bool hasActiveCases;

        public TotalCasesMapViewModel(Item filter)
        {
            Title = filter.Title;
            caseService = new CaseService();
            selectedFilter = filter;
            SubHeaderTitle = AppResources.UNIT;
            HasActiveCases = false;
            MapItemList = new List<MapListItem>();
            setSubheaderId();
            ListItems = new List<Case>();
            // Not awaited, so the constructor returns at once. ListItems, Count and MapItemList
            // fill in only when the response arrives.
            getAllCases(1, 50);
        }

        public ICommand AddMorePinsCommand
        {
            get
            {
                return addMorePinsCommand;
            }

            set
            {
                if (object.Equals(addMorePinsCommand, value))
                {
                    return;
                }

                addMorePinsCommand = value;
                OnPropertyChanged("AddMorePinsCommand");
            }
        }

        public MapListItem SelectedItem
        {
            get
            {
                return selectedMapItem;
            }

            set
            {
                if (object.Equals(selectedMapItem, value))
                {
                    return;
                }

                selectedMapItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public List<MapListItem> MapItemList
        {
            get
            {
                return mapItemList;
            }

            set
            {
                if (object.Equals(mapItemList, value))
                {
                    return;
                }

                mapItemList = value;
                OnPropertyChanged("MapItemList");
            }
        }

        public Case SelectedCase
        {
            get
            {
                return selectedCase;
            }

            set
            {
                if (object.Equals(selectedCase, value))
                {
                    return;
                }

                selectedCase = value;
                OnPropertyChanged("SelectedCase");
            }
        }

        public List<Case> ListItems
        {
            get
            {
                return listItems;
            }

            set
            {
                if (object.Equals(listItems, value))
                {
                    return;
                }

                listItems = value;
                OnPropertyChanged("ListItems");
            }
        }

        public override string Title
        {
            get
            {
                return title;
            }

            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                OnPropertyChanged("Title");
            }
        }
        public override int Count
        {
            get
            {
                return totalCount;
            }
            set
            {
                if (totalCount == value)
                {
                    return;
                }

                totalCount = value;
                OnPropertyChanged("Count");
            }
        }

        public string SubHeaderTitle
        {
            get
            {
                return subHeaderTitle;
            }
            set
            {
                if (string.Equals(subHeaderTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                subHeaderTitle = value;
                OnPropertyChanged("SubHeaderTitle");
            }
        }

        public string SubHeaderId
        {
            get
            {
                return subHeaderId;
            }
            set
            {
                if (string.Equals(subHeaderId, value, StringComparison.Ordinal))
                {
                    return;
                }

                subHeaderId = value;
                OnPropertyChanged("SubHeaderId");
            }
        }

        public bool HasActiveCases
        {
            get
            {
                return hasActiveCases;
            }
            set
            {
                if (hasActiveCases == value)
                {
                    return;
                }

                hasActiveCases = value;
                OnPropertyChanged("HasActiveCases");
            }
        }

        public Color GetFilterColor()
        {
            // Cases are gray unless the app-wide selected item is a case filter. In that case
            // every fetched case, and so every single-case pin, takes that filter's color.
            return App.selectedItem == null || App.selectedItem.Type != Enum.FilterType.Case ? ColorUtils.ToColor("#666666") : App.selectedItem.Color;
        }

        /// <summary>
        /// The defaults (page 2, 100) apply only when arguments are left out; the constructor
        /// passes page 1 and 50.
        /// </summary>
        private async System.Threading.Tasks.Task getAllCases(int page = 2, int count = 100)
        {
            var result = await caseService.GetAll(selectedFilter, this, page, count);
            Color filterColor = GetFilterColor();
            if (result.IsSuccess)
            {
                // A successful but empty page leaves ListItems, Count and the map untouched.
                if (result.Data.Items.Count > 0)
                {
                    foreach (var item in result.Data.Items)
                    {
                        item.FilterColor = filterColor;

                        // Cases without valid coordinates still get the color but are dropped, so
                        // they count neither in Count nor on the map.
                        if (UtilityHelper.IsLatLngValid(item.Latitude, item.Longitude))
                        {
                            // ListItems is changed in place, so no ListItems change notice is
                            // raised; bindings learn of the new total through Count.
                            ListItems.Add(item);
                        }
                    }

                    Count = ListItems.Count;
                    // LoadMapData works over the whole of ListItems and appends to MapItemList
                    // without clearing it, so a second call adds a second pin for every earlier
                    // case.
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
            // The grouping key reads the ServiceProvider's latitude and longitude, so every case in
            // ListItems needs a ServiceProvider. Cases at providers in one place form one group.
            List<IGrouping<(double, double), Case>> caseGroups = ListItems.GroupBy(x => (x.ServiceProvider.Latitude, x.ServiceProvider.Longitude)).ToList();
            // Example: cases A and B at provider P and case C at provider Q give two groups, P
            // with 2 and Q with 1. That yields one provider pin with count 2 and one case pin for
            // C.
            foreach (IGrouping<(double, double), Case> caseGroup in caseGroups)
            {
                var listCount = caseGroup.ToList().Count;
                if (listCount > 1)
                {
                    // GroupBy never yields an empty group, so element 0 exists. Every case in the
                    // group shares the grouping position, so the first case's provider stands for
                    // the whole group.
                    var serviceProvider = caseGroup.ElementAtOrDefault(0).ServiceProvider;

                    if (serviceProvider != null&&UtilityHelper.IsLatLngValid(serviceProvider.Latitude,serviceProvider.Longitude))
                    {
                        CreateServiceProviderPin(listCount, serviceProvider, caseGroup.ToList());
                    }
                }
                else
                {
                    // ItemType.Case marks a single-case pin whose Data is the Case itself.
                    var mapItem = new MapListItem()
                    {
                        Latitude = caseGroup.ElementAtOrDefault(0).Latitude,
                        Longitude = caseGroup.ElementAtOrDefault(0).Longitude,
                        Type = ItemType.Case,
                        Title = $"UNIT #{caseGroup.ElementAtOrDefault(0).Id}",
                        Data = caseGroup.ElementAtOrDefault(0),
                        PinColor = caseGroup.ElementAtOrDefault(0).FilterColor
                    };
                    // A lone case is pinned at its own coordinates, not at its provider's, titled
                    // "UNIT #" plus its Id.
                    MapItemList.Add(mapItem);
                }
            }

            if (MapItemList.Count > 0)
            {
                // AddMorePinsCommand must not be null here. IsBusy is cleared in this method only
                // when no pins were made; otherwise it is left as it is.
                AddMorePinsCommand.Execute(null);
            }
            else
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// The provider is changed in place. For example, three cases at one provider give it
        /// ActiveCaseCount 3 and make it non-selectable, and the ItemType.ServiceProvider pin
        /// carries all three cases in list.
        /// </summary>
        private void CreateServiceProviderPin(int count, ServiceProvider serviceProvider, List<Case> caseList)
        {
            serviceProvider.ActiveCaseCount = count;
            serviceProvider.HasActiveCases = true;
            serviceProvider.IsSelectable = false;

            var item = new MapListItem()
            {
                Count = count,
                Type = ItemType.ServiceProvider,
                Latitude = serviceProvider.Latitude,
                Longitude = serviceProvider.Longitude,
                Title = serviceProvider.Name,
                Data = serviceProvider,
                list = caseList,
                PinColor = Color.FromHex("#0074aa")
            };
            // Provider pins use a fixed color rather than the filter color, and they carry their
            // cases in list for later use.
            MapItemList.Add(item);
        }

        private void setSubheaderId()
        {
            // Gives "#" plus the unit id, or an empty string while no asset is set.
            SubHeaderId = assetDetails == null ? string.Empty : $"#{assetDetails.UnitId}";
        }
        /// <summary>
        /// These callbacks are passed as this to GetAll, but results are read from the value GetAll
        /// returns, so both stay empty.
        /// </summary>
        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
    }
}
