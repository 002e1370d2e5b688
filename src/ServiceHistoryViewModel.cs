/*
 * Loads one asset's service history, a paged list of cases, into an observable collection. The
 * constructor stores the asset id under the "{assetId}" key of kvpForApiUrl, creates an empty list
 * and starts loading page 1. Every load goes through GetDataFromService: it picks an indicator,
 * asks CaseService for the page, and appends the returned cases. Pull-to-refresh clears the list
 * and reloads page 1, and a page change appends the next page. A response with exactly one case
 * opens that case directly through SwitchToCaseOverview instead of listing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
	public class ServiceHistoryViewModel : BaseAssetViewModel, IServiceResponse
	{
		ObservableCollection<Case> listItems;
        readonly CaseService _caseService;
		Asset asset;
		/// <summary>
		/// This is assigned from outside and is executed whenever a load returns a single case.
		/// </summary>
		public ICommand SwitchToCaseOverview;
		bool listViewLoading;
		int count;
		int currentPage;

		public ServiceHistoryViewModel(CaseService caseService, Asset selectedAsset)
		{
			_caseService = caseService;
            this.selectedAsset = selectedAsset;
			// The key/value map is passed to the service with every request, so the id is set once
			// here for all pages.
			kvpForApiUrl["{assetId}"] = Convert.ToString(selectedAsset.Id);
            ListItems = new ObservableCollection<Case>();
			// The load runs without being awaited, so the constructor returns before any data
			// arrives.
			GetDataFromService(); //First time
		}

		public ObservableCollection<Case> ListItems
        {
            get { return listItems; }
            set
            {
                if (Equals(listItems, value))
                {
                    return;
                }
                listItems = value;
                OnPropertyChanged("ListItems");
            }
        }

        public Asset selectedAsset {
			get { return asset;}
            set
            {
                if (Equals(asset, value))
                {
                    return;
                }
				asset = value;
				// SubHeaderId is computed from the asset, so it is notified whenever the asset
				// changes.
				OnPropertyChanged("SubHeaderId");
                OnPropertyChanged("selectedAsset");
            }
		}

		public string SubHeaderTitle
		{
			get { return AppResources.UNIT; }
		}

		public string SubHeaderId
		{
			get
			{
                return string.Format("#{0}", this.selectedAsset.UnitId);
			}
		}

		public bool ListViewLoading
        {
            get { return listViewLoading; }
            set
            {
				if (listViewLoading == value)
				{
					return;
				}
				listViewLoading = value;
				OnPropertyChanged("ListViewLoading");
            }
        }

		public override string Title
		{
			get
			{
				return AppResources.SERVICE_HISTORY;
			}
		}

		public override void OnPullToRefresh()
		{
			base.OnPullToRefresh();
			// Clearing first also makes showLoader choose the full-screen IsBusy indicator,
			// because the list is then empty.
			ListItems.Clear();
			GetDataFromService();
		}

		public override int Count
        {
            get { return count; }
            set
            {
                if (count == value)
                {
                    return;
                }
				count = value;
				OnPropertyChanged("Count");
            }
        }

        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage == value)
                {
                    return;
                }
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public void Success(BaseEntity entity)
        {
            
        }

        public void Failure(Error error)
        {
            
        }

		async void GetDataFromService(int page = 1)
		{
			showLoader();
            var serviceHistoryData = await _caseService.GetServiceHistory(this, kvpForApiUrl,page);
			if (serviceHistoryData.IsSuccess)
			{
                //Open Case Overview Directly if there is only one case
                if(serviceHistoryData.Data.Count == 1)
                {
                    // The first case is passed as the command parameter. Count, CurrentPage and
                    // the list are left unchanged in this branch.
                    SwitchToCaseOverview.Execute(serviceHistoryData.Data.Items[0]);
                    hideLoader();
                    return;
                }

                // Count and CurrentPage are taken from the response rather than from the number of
                // items in the list.
                Count = serviceHistoryData.Data.Count;
                CurrentPage = serviceHistoryData.Data.CurrentPage;
                foreach (var caseItem in serviceHistoryData.Data.Items)
                {
                    // Items are appended, so successive pages build up in one list until a refresh
                    // clears it.
                    ListItems.Add(caseItem);
                }
			}
            hideLoader();
		}

		void showLoader()
		{
			// With items already shown, only the small list indicator is used. An empty list gets
			// the full-screen busy state.
			if (ListItems.Count > 0)
			{
				ListViewLoading = true;
			}
			else {
			IsBusy = true;
			}
		}

		void hideLoader()
		{
			// Both flags are cleared whichever one showLoader set.
			IsBusy = false;
			ListViewLoading = false;
		}

		protected override void OnPageChange(int nextPage)
		{
			base.OnPageChange(nextPage);
			GetDataFromService(nextPage);
		}
	}
}
