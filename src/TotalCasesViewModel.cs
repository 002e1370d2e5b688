/*
 * Backs a Xamarin.Forms list of cases in one of two modes. With a CaseService and filter, the
 * constructor starts getAllCases, which fetches a page, appends it to ListItems and records Count
 * and CurrentPage; paging and pull to refresh fetch again, and a result of exactly one case opens
 * that case's overview instead of listing it. With a given list, HasActiveCases is true, so paging
 * and refresh return early and the list changes only in place, through a NoteViewModel message or
 * a cancelled request. A Unit/VIN toggle is kept in IsUnitSelected and two image names.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.Generic;

using System;

using System.Linq;

namespace Rendator
{
    /// <summary>
    /// Implements IServiceResponse so that it can be passed as the callback argument to CaseService
    /// calls.
    /// </summary>
    public class TotalCasesViewModel : BaseViewModel, IServiceResponse
    {
        private Item _selectedFilter;
        private string _unitImage;
        private string _vinImage;
        private bool _hasActiveCases;
        private bool _listViewLoading;
        private Case _selectedCase;
        private ObservableCollection<Case> _listItems;
        private string _title;
        private int _count;
        private int _currentpage;
        private string _subHeaderTitle;
        /// <summary>
        /// Read by SubHeaderId to build the "#UnitId" text.
        /// </summary>
        public Asset assetDetails;
        private CaseService caseService;
        /// <summary>
        /// Executed when a filter fetch returns exactly one case, so it must be assigned before
        /// that fetch completes.
        /// </summary>
        public ICommand SwitchToCaseOverview;
        private ICommand _searchTap;
        private ICommand _searchTapDashboard;
        /// <summary>
        /// Starts true to match the "checked" unit image that both constructors set.
        /// </summary>
        public bool IsUnitSelected = true;
        /// <summary>
        /// Filter mode: ListItems is created before getAllCases starts because fetched items are
        /// appended to it, and showLoader sees the empty list and raises the full-page busy state.
        /// </summary>
        public TotalCasesViewModel(CaseService caseService, Item filter)
        {
            Title = filter.Title;
            ListItems = new ObservableCollection<Case>();
            this.selectedFilter = filter;
            this.caseService = caseService;
            getAllCases();
            SubHeaderTitle = Resources.AppResources.UNIT;
            HasActiveCases = false;
            VinImage = "unchecked";
            UnitImage = "checked";
        }
        /// <summary>
        /// Fixed-list mode: the sub-header comes from caseList[0], so an empty list throws here.
        /// </summary>
        public TotalCasesViewModel(List<Case> caseList, Item filter)
        {
            Title = filter.Title;
            ListItems = new ObservableCollection<Case>(caseList);
            this.selectedFilter = filter;
            this.caseService = new CaseService();
            this.SubHeaderTitle = caseList[0].ServiceProvider.Name;
            Count = ListItems.Count;
            HasActiveCases = true;
			VinImage = "unchecked";
			UnitImage = "checked";
            // Keeps this given list in step with edits made in NoteViewModel while the view was
            // opened from the cases map list.
            MessagingCenter.Subscribe<NoteViewModel, Case>(this, "update_case_list_for_map", (sender, updatedCase) =>
            {
                if (TotalCaseView.IsComingFromCasesMapList)
                {
                    // Matches by Id because the message carries a different instance from the one
                    // held in ListItems.
                    Case myCase = ListItems.Where(i => i.Id == updatedCase.Id).FirstOrDefault();
                    int index = ListItems.IndexOf(myCase);
                    if (index != -1)
                    {
                    ListItems[index] = updatedCase;
                        // For a given list this runs only the base refresh, because HasActiveCases
                        // makes the override return early.
                        OnPullToRefresh();
                }
                else
                {
                    // The case is not in this list, so the subscription is dropped and later
                    // messages are ignored.
                    MessagingCenter.Unsubscribe<NoteViewModel, Case>(this, "update_case_list_for_map");
                    }
                }
                else
                {
                    // The view is no longer reached from the map list, so this model stops
                    // listening.
                    MessagingCenter.Unsubscribe<NoteViewModel, Case>(this, "update_case_list_for_map");
                }
            });
        }
        #region properties
        
        public Item selectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                // Each setter below returns early on an equal value, so bindings are notified only
                // on real changes.
                if (Equals(_selectedFilter, value)) return;
                _selectedFilter = value;
                OnPropertyChanged("selectedFilter");
            }
        }

        public String UnitImage
        {
            get { return _unitImage; }
            set
            {
                if (string.Equals(_unitImage, value)) return;
                _unitImage = value;
                OnPropertyChanged("UnitImage");
            }
        }

        public String VinImage
        {
            get { return _vinImage; }
            set
            {
                if (string.Equals(_vinImage, value)) return;
                _vinImage = value;
                OnPropertyChanged("VinImage");
            }
        }
        public bool HasActiveCases
        {
            get { return _hasActiveCases; }
            set
            {
                if (_hasActiveCases == value) return;
                _hasActiveCases = value;
                // SubHeaderBindingContext is derived from this flag, so its change is raised as
                // well.
                OnPropertyChanged("SubHeaderBindingContext");
                OnPropertyChanged("HasActiveCases");
            }
        }
        public bool ListViewLoading
        {
            get { return _listViewLoading; }
            set
            {
                if (_listViewLoading == value) return;
                _listViewLoading = value;
                OnPropertyChanged("ListViewLoading");
            }
        }
        public Case SelectedCase
        {
            get { return _selectedCase; }
            set
            {
                if (Equals(_selectedCase, value)) return;
                _selectedCase = value;
                OnPropertyChanged("SelectedCase");
            }
        }
        public ObservableCollection<Case> ListItems
        {
            get { return _listItems; }
            set
            {
                if (Equals(_listItems, value)) return;
                _listItems = value;
                OnPropertyChanged("ListItems");
            }
        }
        public override string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value)) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public override int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count == value) return;
                _count = value;
                OnPropertyChanged("Count");
            }
        }
        public int CurrentPage
        {
            get
            {
                return _currentpage;
            }
            set
            {
                if (_currentpage == value) return;
                _currentpage = value;
                OnPropertyChanged("CurrentPage");
            }
        }



        public string SubHeaderTitle
        {
            get { return _subHeaderTitle; }
            set
            {
                if (string.Equals(_subHeaderTitle, value)) return;
                _subHeaderTitle = value;
                OnPropertyChanged("SubHeaderTitle");
            }
        }
        public ICommand Search
        {
            get { return _searchTap; }
            set
            {
                if (Equals(_searchTap, value)) return;
                _searchTap = value;
                OnPropertyChanged("Search");
            }
        }
        public ICommand SearchDashboard
        {
            get { return _searchTapDashboard; }
            set
            {
                if (Equals(_searchTapDashboard, value)) return;
                _searchTapDashboard = value;
                OnPropertyChanged("SearchDashboard");
            }
        }
        public Color GetFilterColor()
        {
            // Uses the selected app filter's color only when it is a Case filter; otherwise every
            // item gets the grey "#666666".
            return App.selectedItem == null || App.selectedItem.Type != Enum.FilterType.Case ? ColorUtils.ToColor("#666666") : App.selectedItem.Color;
        }
        async void getAllCases(int page = 1)
        {
            showLoader();
            var dto = await caseService.GetAll(selectedFilter, this, page);
            Color color = GetFilterColor();
            if (dto.IsSuccess)
            {
                // Count is read as the total. With Count 1 the single item is opened at once and
                // nothing is added to the list; with Count 25 the page's items are appended and
                // Count and CurrentPage are updated.
                if (dto.Data.Count == 1)
                {
                    dto.Data.Items[0].FilterColor = color;
                    SwitchToCaseOverview.Execute(dto.Data.Items[0]);
                }
                else
                {
                    foreach (var item in dto.Data.Items)
                    {
                        item.FilterColor = color;
                        ListItems.Add(item);
                    }
                    Count = dto.Data.Count;
                    CurrentPage = dto.Data.CurrentPage;
                }
            }
            else
            {
                // On failure ListItems, Count and CurrentPage are left as they were.
                ShowError(dto.Error);
            }
            // Runs after both the success and failure paths, so the loading flags always end
            // cleared.
            hideLoader();
        }

        private void showLoader()
        {
            // An empty list shows the full-page busy state; a list that already has rows shows the
            // list's own loading state while a further page is fetched.
            if (ListItems == null || ListItems.Count == 0)
                IsBusy = true;
            else
                ListViewLoading = true;
        }

        private void hideLoader()
        {
            IsBusy = false;
            ListViewLoading = false;
        }

        public TotalCasesViewModel SubHeaderBindingContext
        {
            get
            {
                // Null when there are no active cases, so a sub-header bound to this property has
                // no data in filter mode.
                return HasActiveCases == false ? null : this;
            }
        }

        public string SubHeaderId
        {
            get
            {
                // For a UnitId of 42 this gives "#42"; with no asset it gives an empty string.
                return assetDetails == null ? string.Empty : string.Format("#{0}", assetDetails.UnitId);
            }
        }
        #endregion

        #region override
        protected override void OnPageChange(int nextPage)
        {
            base.OnPageChange(nextPage);
            // A given list is complete, so only filter mode fetches further pages, which are
            // appended and not swapped in.
            if (HasActiveCases)
                return;

            getAllCases(nextPage);
        }
        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            if (HasActiveCases)
                return;

            // Clears before the fetch so that page 1 replaces the list rather than being added
            // twice, and so showLoader picks the full-page busy state.
            ListItems.Clear();
            getAllCases();
        }
        #endregion

        #region interface implementation
        /// <summary>
        /// Results are read from the awaited response objects, so these callbacks take no action.
        /// </summary>
        public void Success(BaseEntity entity)
        {
        }
        public void Failure(Error error)
        {
        }

        #endregion

        public ICommand OnUnitTappedCommand
        {
            // Each read builds a new Command around OnUnitTapped; the setter stores nothing and
            // only raises the change notice.
            get { return new Command(() => OnUnitTapped()); }
            protected set
            {
                if (Equals(OnUnitTappedCommand, value)) return;
                OnPropertyChanged("OnUnitTappedCommand");
            }
        }

        public ICommand OnVinTappedCommand
        {
            get { return new Command(() => OnVinTapped()); }
            protected set
            {
                if (Equals(OnVinTappedCommand, value)) return;
                OnPropertyChanged("OnVinTappedCommand");
            }
        }

        public void OnUnitTapped()
        {
            // Tapping the option that is already selected changes nothing; otherwise both images
            // and the flag switch together.
            if (IsUnitSelected)
                return;

            VinImage = "unchecked";
            UnitImage = "checked";
            IsUnitSelected = true;
        }

        private void OnVinTapped()
        {
            // Mirror of OnUnitTapped: only switches when the unit option is currently selected.
            if (!IsUnitSelected)
                return;


            VinImage = "checked";
            UnitImage = "unchecked";
            IsUnitSelected = false;
        }

        public async Task UpdateCaseRepairStatus(Case selectedCase)
        {
            IsBusy = true;
            // Sends the request by the case's Id; the same selectedCase instance is then removed
            // from the list on success.
            var response = await caseService.DeleteCaseServiceRequest(this, selectedCase.Id);
            if (response.IsSuccess)
            {
                // Flags DashboardView as changed after a successful cancellation.
                DashboardView.isDirty = true;
                // A given set of cases is not reloaded, so the cancelled request leaves it here.
                if (HasActiveCases)
                {
                    ListItems.Remove(selectedCase);
                    Count = ListItems.Count;
                    IsBusy = false;
                }
                // In filter mode this clears and reloads page 1, and its fetch clears the busy
                // flag; for a given list it returns after the base refresh.
                OnPullToRefresh();
            }
            else
            {
                // On failure busy is cleared here. On success it stays set until the refresh's
                // fetch clears it, or is cleared above for a given set of cases.
                IsBusy = false;
                ShowError(response.Error);
            }
        }
    }


}
