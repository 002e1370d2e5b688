/*
 * Loads the diagnostics of either an asset or a case, page by page, into an observable list a page
 * binds to. Each constructor records the identifying id under a URL placeholder key in
 * kvpForApiUrl and starts getDiagnostics, which calls the service, appends the returned items and
 * updates Count and CurrentPage. Pull-to-refresh clears the list and reloads page one; a page
 * change fetches the next page and appends to what is already shown. Whether the list is empty
 * when a load begins decides which loading indicator appears.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Rendator.Resources;

namespace Rendator
{
    public class DiagnosticViewModel : BaseAssetViewModel, IServiceResponse
    {
        private int _count;

        private int _currentPage;

        private Asset _asset;

        private Case _case;

        private String title;

        private readonly DiagnosticService dignosticService;

        public ICommand SwitchToDignosticDetail;

        private bool _listViewLoading;

        private ObservableCollection<Diagnostic> _diagnostics;

        public DiagnosticViewModel(DiagnosticService dignosticService, Asset selectedAsset)
        {
            Asset = selectedAsset;
            this.dignosticService = dignosticService;
            Diagnostics = new ObservableCollection<Diagnostic>();
            // The asset id is converted to text before going into the placeholder map; the case
            // constructor fills "{caseId}" instead.
            kvpForApiUrl["{assetId}"] = Convert.ToString(selectedAsset.Id);
            // getDiagnostics is async void, so the constructor continues before any data arrives
            // and the list fills in later.
            getDiagnostics();
            title = Asset.Title != null ? AppResources.TITLE_DIAGNOSTIC_HISTORY : AppResources.TITLE_DIAGNOSTIC;
        }

        public DiagnosticViewModel(DiagnosticService dignosticService, Case selectedCase)
        {

            Case = selectedCase;
            // Asset comes from the case, so both constructors leave Asset set; the title line
            // below reads Asset.Title and throws if the case has no asset.
            Asset = selectedCase.Asset;
            this.dignosticService = dignosticService;
            Diagnostics = new ObservableCollection<Diagnostic>();
            kvpForApiUrl["{caseId}"] = selectedCase.Id;
            getDiagnostics(true); // Pass param to get, call by caseId
            title = Asset.Title != null ? AppResources.TITLE_DIAGNOSTIC_HISTORY : AppResources.TITLE_DIAGNOSTIC;
        }

        public override int Count
        {
            get
            {
                return _count;
            }
            set
            {
                if (_count == value)
                {
                    return;
                }
                _count = value;
                OnPropertyChanged("Count");
            }
        }

        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public Asset Asset
        {
            get { return _asset; }
            set
            {
                if (Equals(_asset, value))
                {
                    return;
                }
                _asset = value;
                OnPropertyChanged("Asset");
            }
        }

        public Case Case
        {
            get { return _case; }
            set
            {
                if (Equals(_case, value))
                {
                    return;
                }
                _case = value;
                OnPropertyChanged("Case");
            }
        }

        /// <summary>
        /// Get diagnostics by calling api concurrent and appending to existing collection
        /// </summary>
        /// <returns></returns>
        private async void getDiagnostics(bool ifCase = false, int page = 1)
        {
            showLoader();
            // Passes this as the response target together with the placeholder map; ifCase selects
            // the lookup by case id rather than asset id.
            var result = await dignosticService.GetAll(this, kvpForApiUrl, ifCase, page);
            if (result.IsSuccess)
            {
                if (result.Data.DiagnosticsList.Count > 0)
                {
                    // Only a first page holding a single item opens it. The early return skips
                    // the Count and CurrentPage updates below.
                    if (page == 1 && result.Data.DiagnosticsList.Count == 1)
                    {
                        /* Last or Only one diagnostics available so navigate to detail page*/
                        SwitchToDignosticDetail.Execute(result.Data.DiagnosticsList[0]);
                        hideLoader();
                        return;
                    }
                    // Later pages land after the items already shown, so the list grows as the
                    // user pages down.
                    foreach (Diagnostic item in result.Data.DiagnosticsList)
                    {
                        Diagnostics.Add(item);
                    }
                    // Diagnostics[0] is the first item of the whole list, so on later pages this
                    // flag lands again on the item from page one.
                    Diagnostics[0].IsSeverityCountVisible = false; // Hide severity count for latest dignosis
                }
                else
                {
                    DialogUtils.instance().show(AppResources.TITLE_DIAGNOSTIC, AppResources.ERROR_FAULTS);
                }
                // A non-positive total from the service falls back to the number loaded so far: a
                // reported 0 with 12 items in the list gives Count 12.
                Count = result.Data.Count <= 0 ? Diagnostics.Count : result.Data.Count;
                CurrentPage = result.Data.CurrentPage;
            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, result.Error.Message);
            }
            // Runs on every path that does not return early, including errors, so neither
            // indicator stays on.
            hideLoader();
        }

        /// <summary>
        /// Show loader on refresh and on bottom for paging
        /// </summary>
        private void showLoader()
        {
            // An empty list means a first load, shown with the full busy indicator; a non-empty
            // one means paging, shown with the list's own indicator.
            if (Diagnostics.Count > 0)
            {
                ListViewLoading = true;
            }
            else
            {
                IsBusy = true;
            }
        }

        /// <summary>
        /// Hide busy indicator on callback from service
        /// </summary>
        private void hideLoader()
        {
            // Clears both flags because showLoader may have set either one.
            IsBusy = false;
            ListViewLoading = false;
        }

        public bool ListViewLoading
        {
            get { return _listViewLoading; }
            set
            {
                if (_listViewLoading == value)
                {
                    return;
                }
                _listViewLoading = value;
                OnPropertyChanged("ListViewLoading");
            }
        }

        public ObservableCollection<Diagnostic> Diagnostics
        {
            get { return _diagnostics; }
            set
            {
                if (Equals(_diagnostics, value))
                {
                    return;
                }
                _diagnostics = value;
                OnPropertyChanged("Diagnostics");
            }
        }

        public override String Title
        {
            get { return title; }
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }

        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            // Case is set only by the case constructor, so reloading keeps the same kind of
            // lookup.
            Boolean ifCase = !(Case == null);
            // Clearing first makes showLoader see an empty list and show the full busy indicator,
            // and keeps the reloaded page from being appended to stale items.
            Diagnostics.Clear();
            getDiagnostics(ifCase);
        }

        protected override void OnPageChange(int nextPage)
        {
            base.OnPageChange(nextPage);
            // The list is not cleared here, so the next page is appended and the list-bottom
            // indicator is used.
            getDiagnostics(!(Case == null), nextPage); 
        }
    }
}
