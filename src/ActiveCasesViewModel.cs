/*
 * Loads one asset's active cases page by page and exposes them to bindable list and sub-header
 * properties. The constructor stores the asset id in kvpForApiUrl and starts loading page 1
 * without awaiting it. getActiveCases asks CaseService for a page and appends its items to
 * ListItems, but a result whose count is one goes straight to SwitchToCaseOverview instead. Paging
 * and pull-to-refresh call the same loader, and showLoader/hideLoader choose which busy flag the
 * view sees.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Rendator.Resources;
using static Rendator.Enum;

namespace Rendator
{
    public class ActiveCasesViewModel : BaseAssetViewModel, IServiceResponse
    {
        public Asset assetDetails;
        CaseService caseService;
        public ICommand SwitchToCaseOverview;

        bool listViewLoading;
        /// <summary>
        /// Setting the same value again raises no change notification; the other properties follow
        /// the same pattern.
        /// </summary>
        public bool ListViewLoading
        {
            get
            {
                return this.listViewLoading;
            }
            set
            {
                if (this.listViewLoading == value)
                    return;
                listViewLoading = value;
                this.OnPropertyChanged("ListViewLoading");

            }
        }
        public ActiveCasesViewModel(CaseService caseService, Asset asset)
        {
            this.ListItems = new ObservableCollection<Case>();
            this.Title = AppResources.TITLE_ACTIVE_CASES;
            this.caseService = caseService;
            // The "{assetId}" key holds the asset id as text, and this dictionary goes with every
            // page request to the service.
            this.kvpForApiUrl["{assetId}"] = Convert.ToString(asset.Id);
            // The returned task is not awaited, so the constructor finishes before the first page
            // arrives and the assignments below run first.
            this.getActiveCases(1);
            this.assetDetails = asset;
            this.HasActiveCases = true;
            SubHeaderTitle = AppResources.UNIT;
        }

        public Xamarin.Forms.Color GetFilterColor()
        {
            // Uses grey unless the app's selected filter exists and is of type Case, in which case
            // that filter's own colour is used.
            return App.selectedItem == null || App.selectedItem.Type != FilterType.Case ? ColorUtils.ToColor("#666666") : App.selectedItem.Color;
        }

        async Task getActiveCases(int page = 1)
        {
            this.showLoader();
            DataTransferObject<CaseModel> response = await caseService.GetAllActiveCases(this, this.kvpForApiUrl, page);
            if(response.IsSuccess)
            {
                // A single case skips the list: its item is passed to the overview command, and
                // ListItems, Count and CurrentPage stay as they were.
                if(response.Data.Count == 1)
                {
                    this.SwitchToCaseOverview.Execute(response.Data.Items[0]);
                }
                else
                {
                    // Items are appended, not replaced, so successive pages build one growing
                    // list; only pull-to-refresh empties it.
                    foreach (Case _case in response.Data.Items)
                        this.ListItems.Add(_case);
                    this.Count = response.Data.Count;
                    this.CurrentPage = response.Data.CurrentPage;
                }
            }
            else
            {
                base.ShowError(response.Error);
            }
            // Runs after both success and error, so neither busy indicator stays on.
            this.hideLoader();
        }
        void showLoader()
        {
            // When rows are already shown, only the list's own indicator is set so existing items
            // stay visible; an empty list gets the full-page IsBusy indicator.
            if (this.ListItems.Count > 0)
                this.ListViewLoading = true;
            else
                this.IsBusy = true;
        }

        public new void Success(BaseEntity entity)
        {

        }

        public new void Failure(Error error)
        {

        }

        void hideLoader()
        {
            // Both flags are cleared because it is not recorded which one showLoader set.
            this.IsBusy = false;
            this.ListViewLoading = false;
        }

        Case selectedCase;
        public Case SelectedCase
        {
            get
            {
                return this.selectedCase;
            }
            set
            {
                if (object.Equals(this.selectedCase, value))
                    return;
                this.selectedCase = value;
                OnPropertyChanged("SelectedCase");
            }
        }

        ObservableCollection<Case> listItems;
        public ObservableCollection<Case> ListItems
        {
            get
            {
                return this.listItems;
            }
            set
            {
                if (object.Equals(this.listItems, value))
                    return;
                this.listItems = value;
                OnPropertyChanged("ListItems");
            }
        }

        string title;
        public override string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (string.Equals(this.title, value))
                    return;
                this.title = value;
                OnPropertyChanged("Title");
            }

        }

        int count;
        public override int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                if (this.count == value)
                    return;
                this.count = value;
                OnPropertyChanged("Count");
            }
        }

        int currentPage;
        public int CurrentPage
        {
            get
            {
                return this.currentPage;
            }
            set
            {
                if (this.currentPage == value)
                    return;
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        string subHeaderTitle;
        /// <summary>
        /// Gives the sub-header this view model as its context only while HasActiveCases is true,
        /// and null otherwise.
        /// </summary>
        public ActiveCasesViewModel SubHeaderBindingContext => (HasActiveCases ? this : null);

        public string SubHeaderTitle
        {
            get
            {
                return this.subHeaderTitle;
            }
            set
            {
                if (string.Equals(this.subHeaderTitle, value))
                    return;
                this.subHeaderTitle = value;
                OnPropertyChanged("SubHeaderTitle");
            }
        }

        /// <summary>
        /// For a UnitId of 42 this gives "#42"; with no asset it gives an empty string.
        /// </summary>
        public string SubHeaderId => this.assetDetails == null ? string.Empty : String.Format("#{0}", this.assetDetails.UnitId);


        bool hasActiveCases;
        public bool HasActiveCases
        {
            get
            {
                return this.hasActiveCases;
            }
            set
            {
                if (this.hasActiveCases == value)
                    return;
                this.hasActiveCases = value;
                // SubHeaderBindingContext is computed from HasActiveCases, so its change is raised
                // here for bindings to re-read it.
                OnPropertyChanged("SubHeaderBindingContext");
                OnPropertyChanged("HasActiveCases");
            }
        }


        protected override void OnPageChange(int nextPage)
        {
            base.OnPageChange(nextPage);
            // Loads the requested page only while HasActiveCases is true, after the base class has
            // handled the page change.
            if(HasActiveCases)
                getActiveCases(nextPage);
        }

        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            // Clearing first makes showLoader pick the full-page IsBusy indicator and keeps page 1
            // from being appended after the old rows.
            this.ListItems.Clear();
            if (HasActiveCases)
                getActiveCases(1);
        }
    }
}
