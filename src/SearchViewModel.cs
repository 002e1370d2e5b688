/*
 * Drives the search results screen for either cases or assets, chosen by the filter type. The
 * constructor stores the filter, query and unit flag, creates empty lists and starts the first
 * page load; later pages come through OnPageChange and a fresh search through OnSearchCommand.
 * Each load shows a loader and calls SearchService. It tints the returned items with the filter
 * color, appends them to the matching list, records the count and page, then runs
 * NoSearchResultCommand. That command must therefore be set before any load succeeds.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    public class SearchViewModel: BaseViewModel, IServiceResponse
    {
        Item selectedFilterCore;
        public Item selectedFilter
        {
            get => selectedFilterCore;
            set
            {
                if (Equals(selectedFilterCore, value))
                    return;
                selectedFilterCore = value;
                // Raising the change for OnSearchCommand makes bindings read it again, and the
                // getter builds a new command on each read.
                OnPropertyChanged(nameof(OnSearchCommand));
                OnPropertyChanged(nameof(selectedFilter));
            }
        }

        bool listViewLoadingCore;
        public bool ListViewLoading
        {
            get => listViewLoadingCore;
            set
            {
                if (listViewLoadingCore == value)
                    return;
                listViewLoadingCore = value;
                OnPropertyChanged(nameof(ListViewLoading));
            }
        }

        ObservableCollection<Case> caseListCore;
        public ObservableCollection<Case> CaseList
        {
            get => caseListCore;
            set
            {
                if (Equals(caseListCore, value))
                    return;
                caseListCore = value;
                OnPropertyChanged(nameof(OnSearchCommand));
                OnPropertyChanged(nameof(CaseList));
            }
        }

        ObservableCollection<Asset> assetListCore;
        public ObservableCollection<Asset> AssetList
        {
            get => assetListCore;
            set
            {
                if (Equals(assetListCore, value))
                    return;
                assetListCore = value;
                OnPropertyChanged(nameof(OnSearchCommand));
                OnPropertyChanged(nameof(AssetList));
            }
        }
        int CurrentPageCore;
        public int CurrentPage
        {
            get => CurrentPageCore;
            set
            {               
				if (CurrentPageCore == value)
					return;
                CurrentPageCore = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        string searchQueryCore;
        public string searchQuery
        {
            get => searchQueryCore;
            set
            {
                if (String.Equals(searchQueryCore, value, StringComparison.Ordinal))
                    return;
                searchQueryCore = value;
                OnPropertyChanged(nameof(searchQuery));
            }
        }

        ICommand NoSearchResultCommandCore;
        public ICommand NoSearchResultCommand
        {
            get => NoSearchResultCommandCore;
            set
            {
                if (Equals(NoSearchResultCommandCore, value))
                    return;
                NoSearchResultCommandCore = value;
                OnPropertyChanged(nameof(NoSearchResultCommand));
            }
        }

        bool shouldShowListCore;
        public bool shouldShowList {
            get => shouldShowListCore;
            set
            {
                if (shouldShowListCore == value)
                    return;
                shouldShowListCore = value;
                OnPropertyChanged(nameof(shouldShowList));
            }
        }

        /// <summary>
        /// Each read returns a new command that hides the list, clears both lists and reloads page
        /// one for the current filter type.
        /// </summary>
        public ICommand OnSearchCommand
        {
            get => new Command(() =>
            {
                    shouldShowList = false;
                    IsBusy = true;
                    // Both lists are cleared first because loads append rather than replace.
                    CaseList.Clear();
                    AssetList.Clear();
                    if (selectedFilter.Type == Enum.FilterType.Case) {
                        
                        getCases();
                    }
                    else {
                        getAssets();
                    }
                    
                
            });
            set
            {
                if (Equals(OnSearchCommand, value))
                    return;
                OnPropertyChanged(nameof(OnSearchCommand));
            }
        }

        readonly SearchService searchService;

        readonly bool IsUnitSelected;

        public SearchViewModel(Item filter, string searchQuery,bool IsUnitSelected)
        {
			  selectedFilter = filter;
			  this.searchQuery = searchQuery;
            this.IsUnitSelected = IsUnitSelected;
            searchService = new SearchService();
            shouldShowList = false;
            // The lists must exist before getCases or getAssets run, since showLoader reads their
            // counts and the loads append to them.
            AssetList = new ObservableCollection<Asset>();
			  CaseList = new ObservableCollection<Case>();
			 

			  // The first page starts loading during construction; the async void call returns at
			  // its first await, so the constructor does not wait for results.
			  if (selectedFilter.Type == Enum.FilterType.Case)
                    getCases();
			  else
				   getAssets();

        }

        public override string Title =>
            AppResources.SEARCH_RESULTS;

        public Color GetFilterColor()
        {
			  // Falls back to a fixed hex color when App.selectedItem is null.
			  return App.selectedItem == null ? ColorUtils.ToColor("#666666") : App.selectedItem.Color;
        }

        /// <summary>
        /// Loads one page of cases, page 1 by default. The method is async void, so callers cannot
        /// await it and its exceptions are not returned to them.
        /// </summary>
        async void getCases(int page = 1)
        {
            showLoader();
            var response = await searchService.GetCases(selectedFilter,IsUnitSelected,this,searchQuery, page);
            var color = GetFilterColor();
            if (response.IsSuccess)
            {
                foreach (var item in response.Data.Items)
                {
                    // Every returned case takes the current filter color before it is appended.
                    item.FilterColor = color;
                    CaseList.Add(item);
                }
                // Count and CurrentPage come from the response, so paging follows what the server
                // reports rather than the page requested.
                Count = response.Data.Count;
                CurrentPage = response.Data.CurrentPage;
                NoSearchResultCommand.Execute(null);
            }
            else
            {
                ShowError(response.Error);
            }
            // Runs on both success and failure, so the loader clears either way; an exception from
            // the call would skip it.
            hideLoader();
        }
        
        /// <summary>
        /// Same flow as getCases, but for assets and AssetList.
        /// </summary>
        async void getAssets(int page = 1)
        {
            showLoader();
            var response = await searchService.GetAssets(selectedFilter,IsUnitSelected, this, searchQuery, page);
            var color = GetFilterColor();
            if (response.IsSuccess)
            {
                foreach (var item in response.Data.Items)
                {
                    item.FilterColor = color;
                    AssetList.Add(item);
                }
                Count = response.Data.Count;
                CurrentPage = response.Data.CurrentPage;
                NoSearchResultCommand.Execute(null);
            }
            else
            {
                ShowError(response.Error);
            }
            hideLoader();
        }

        protected override void OnPageChange(int nextPage)
        {
            // The base handler runs first. Then the next page loads for the current filter type
            // and is appended to the existing list.
            base.OnPageChange(nextPage);
            if (selectedFilter.Type == Enum.FilterType.Case)
                  getCases(nextPage);
            else
                  getAssets(nextPage);
        }

        void showLoader()
        {
            // When the active list already has rows, only the list's loading indicator is shown;
            // an empty list uses the full-page busy flag. Because && binds tighter than ||, each
            // count is checked together with its own filter type.
            if ((CaseList.Count > 0 && selectedFilter.Type == Enum.FilterType.Case)
                || AssetList.Count > 0 && selectedFilter.Type == Enum.FilterType.Asset)
                ListViewLoading = true;
            else
                IsBusy = true;
        }

        void hideLoader()
        {
            // Clears both flags, whichever one showLoader set.
            IsBusy = false;
            ListViewLoading = false;
        }

        public void Failure(Error error)
        {
            
        }

        public void Success(BaseEntity entity)
        {
           
        }

        ICommand SearchCore;
        public ICommand Search
        {
            get => SearchCore;
            set
            {
                if (Equals(SearchCore, value))
                    return;
                SearchCore = value;
                OnPropertyChanged(nameof(Search));
            }
        }

        /// <summary>
        /// Deletes the case's service request, then reloads page one of cases from scratch. IsBusy
        /// stays on until the reload's hideLoader clears it.
        /// </summary>
        public async Task UpdateCaseRepairStatus(Case selectedCase)
        {
            IsBusy = true;
            var respone = await new CaseService().DeleteCaseServiceRequest(this, selectedCase.Id);
            if (respone.IsSuccess)
            {
                CaseList.Clear();
                getCases();
            }
            else
            {
                // Only the failure path clears IsBusy here; on success, getCases resets it when
                // its load finishes.
                IsBusy = false;
                ShowError(respone.Error);
            }
        }
    }
}
