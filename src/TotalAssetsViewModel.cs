/*
 * Shows a paged list of assets for one dashboard filter, tinting each asset with the filter's
 * colour. One constructor starts loading page 1 from AssetService at once. The other shows a
 * supplied list under a provider sub-header and makes no service call. LoadDataFromService appends
 * 20-item pages to Assets and is driven by construction, page changes and pull-to-refresh. When a
 * response's Count is 1, it hands that asset to SwitchToAssetDetail instead of listing it. A
 * separate unit and VIN radio pair only swaps image names and a flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;


namespace Rendator
{
	public class TotalAssetsViewModel : BaseViewModel , IServiceResponse
    {

        #region ~ Variable Declaration ~

        /// <summary>
        /// The filter sent to AssetService.GetAll on every load. Its Title becomes the page title.
        /// </summary>
        public Item selectedFilter;

        private AssetService assetService;

        /// <summary>
        /// Starts true to match UnitImage being set to "checked" in both constructors.
        /// </summary>
        public bool IsUnitSelected = true;

        private string _unitImage;
        public string UnitImage
        {
            get { return _unitImage; }
            set
            {
                if (string.Equals(_unitImage, value, StringComparison.CurrentCulture))
                    return;
                _unitImage = value;
                OnPropertyChanged("UnitImage");
            }
        }

        private string _vinImage;

        public string VinImage
        {
            get { return _vinImage; }
            set
            {
                if (string.Equals(_vinImage, value, StringComparison.CurrentCulture))
                    return;
                _vinImage = value;
                OnPropertyChanged("VinImage");
            }
        }

        /// <summary>
        /// Assets is created before loading because showLoader and the append loop both read it.
        /// LoadDataFromService is async void, so the constructor returns before any data arrives.
        /// It may run SwitchToAssetDetail, which the view assigns, before that assignment happens.
        /// </summary>
        public TotalAssetsViewModel(AssetService service, Item filter)
        {
            Assets = new ObservableCollection<Asset>();

            assetService = service;
            selectedFilter = filter;
            Title = selectedFilter.Title;
            IsSubHeaderVisible = false;
            LoadDataFromService();
            VinImage = "unchecked";
            UnitImage = "checked";
        }

        /// <summary>
        /// Count comes from the supplied list, and nothing is fetched here. CurrentPage stays 0
        /// unless a later page change loads more.
        /// </summary>
        public TotalAssetsViewModel(AssetService service, List<Asset> assets, Item filter, ServiceProvider provider)
        {
            Assets = new ObservableCollection<Asset>(assets);
            loadService(service: service, filter: filter);
            Count = assets.Count;
            SubHeaderTitle = provider.Name;
            IsSubHeaderVisible = true;
            VinImage = "unchecked";
            UnitImage = "checked";
        }

        /// <summary>
        /// Shared setup for the second constructor. The first constructor repeats these three
        /// assignments inline.
        /// </summary>
        private void loadService(AssetService service, Item filter)
        {
            assetService = service;
            selectedFilter = filter;
            Title = selectedFilter.Title;
        }

        #endregion 

        #region ~ ovverride methods

        /// <summary>
        /// The base handling runs first, then the requested page is fetched and appended after the
        /// items already shown, so earlier pages stay in Assets.
        /// </summary>
        protected override void OnPageChange(int nextPage)
        {
            base.OnPageChange(nextPage);
            LoadDataFromService(nextPage);
        }

        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            OnRefreshList();
        }

        /// <summary>
        /// Clearing first makes showLoader pick the full-screen IsBusy indicator and restarts from
        /// page 1. In the provider-list case this replaces the supplied assets with the filter's
        /// results from the service.
        /// </summary>
        public void OnRefreshList()
        {
            Assets.Clear();
            LoadDataFromService();
        }
        #endregion 

        #region  ~ service methods ~

       /// <summary>
       /// Only a selected filter of type Asset supplies its own colour. No selection, or any other
       /// type, falls back to grey #666666.
       /// </summary>
       public Color GetFilterColor() {
            return App.selectedItem != null && App.selectedItem.Type== Enum.FilterType.Asset ? App.selectedItem.Color : ColorUtils.ToColor("#666666");
        }

        #endregion

        /// <summary>
        /// Requests page `page` with a page size of 20. The colour is read once per load, so every
        /// asset in one response gets the same tint even if App.selectedItem changes later.
        /// </summary>
        public async void LoadDataFromService(int page = 1)
        {
			showLoader();
            var result = await assetService.GetAll(selectedFilter, this , page, 20);
            var assetColor = GetFilterColor();
			if (result.IsSuccess)
			{
                // When Count is 1, the item is tinted and passed to SwitchToAssetDetail, and
                // Assets, Count and CurrentPage stay untouched. SwitchToAssetDetail has to be
                // assigned by then because it is executed without a check.
                if(result.Data.Count == 1){
                    result.Data.Items[0].FilterColor = assetColor;
                    SwitchToAssetDetail.Execute(result.Data.Items[0]);
                    hideLoader();
                    return;
                }
				foreach (Asset item in result.Data.Items)
				{
                    item.FilterColor = assetColor;
					Assets.Add(item);
				}
				// Count and CurrentPage come from the response, not from how many items Assets now
				// holds.
				Count = result.Data.Count;
				CurrentPage = result.Data.CurrentPage;
			}
			else
			{
				// On failure nothing is added. The loader is still hidden below.
				ShowError(result.Error);
			}
			hideLoader();
        }

		/// <summary>
		/// An empty list shows the full-screen IsBusy indicator, while later pages, e.g. page 2
		/// after 20 items, show ListViewLoading instead.
		/// </summary>
		private void showLoader()
		{
			if (Assets == null || Assets.Count == 0)
			{
				IsBusy = true;
			}
			else
			{
				ListViewLoading = true;
			}
		}

		/// <summary>
		/// Clears both indicators whichever one showLoader set.
		/// </summary>
		private void hideLoader()
		{
			IsBusy = false;
			ListViewLoading = false;
		}

        #region ~ viewmodel properties ~

        /// <summary>
        /// Gets a value indicating whether the list view is loading.
        /// </summary>
        /// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
        bool _listViewLoading;
        public bool ListViewLoading
        {
            get { return _listViewLoading; }
            set
            {
                if (_listViewLoading == value)
                    return;
                _listViewLoading = value;
                OnPropertyChanged("ListViewLoading");
            }
        }

        Asset _selectedAsset;
        /// <summary>
        /// A public field assigned from outside with no change notification, unlike the properties
        /// around it.
        /// </summary>
        public ICommand SwitchToAssetDetail;

        public Asset SelectedAsset
        {
            get { return _selectedAsset; }
            set
            {
                if (Equals(_selectedAsset, value))
                    return;
                _selectedAsset = value;
                OnPropertyChanged("SelectedAsset");
            }
        }

        private ObservableCollection<Asset> _assets;


        public ObservableCollection<Asset> Assets
        {
            get { return _assets; }
            set
            {
                if (Equals(_assets, value))
                    return;
                _assets = value;
                OnPropertyChanged("Assets");
            }
        }

        private string _title;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.CurrentCulture))
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

		private int _count;
		/// <summary>
		/// Overrides the base count, so bindings to Count see the value from the last response or
		/// the supplied list.
		/// </summary>
		public override int Count
		{
			get { return _count; }
			set
			{
				if (_count == value)
					return;
				_count = value;
				OnPropertyChanged("Count");
			}
		}

		private int _currentPage;
		public int CurrentPage
		{
			get { return _currentPage; }
			set
			{
				if (_currentPage == value)
					return;
				_currentPage = value;
				OnPropertyChanged("CurrentPage");
			}
		}

        public void Success(BaseEntity entity)
        {

        }
        public void Failure(Error error)
        {

        }

        private string _subHeaderTitle;
        public string SubHeaderTitle
        {
            get
            {
                return _subHeaderTitle;
            }

            set
            {
                if (string.Equals(_subHeaderTitle, value, StringComparison.CurrentCulture))
                    return;
                _subHeaderTitle = value;
                OnPropertyChanged("SubHeaderTitle");
            }
        }


        /// <summary>
        /// A constant getter that never raises notification. SubHeaderId below is likewise fixed at
        /// 0.
        /// </summary>
        public bool IsUnitVisible
        {
            get { return false; }
        }

       


        public int SubHeaderId
        {
            get { return 0; }
        }

        bool _isSubHeaderVisible;
        public bool IsSubHeaderVisible
        {
            get { return _isSubHeaderVisible; }
            set
            {
                if (_isSubHeaderVisible == value)
                {
                    return;
                }
                _isSubHeaderVisible = value;
                OnPropertyChanged("IsSubHeaderVisible");
            }
        }

        /// <summary>
        /// Search and SearchDashboard store the command assigned to them and raise notification,
        /// unlike the tap commands below.
        /// </summary>
        ICommand _search;
        public ICommand Search
        {
            get { return _search; }
            set
            {
                if (Equals(_search, value))
                    return;
                _search = value;
                OnPropertyChanged("Search");
            }
        }

        ICommand _searchDashboard;
        public ICommand SearchDashboard
        {
            get { return _searchDashboard; }
            set
            {
                if (Equals(_searchDashboard, value))
                    return;
                _searchDashboard = value;
                OnPropertyChanged("SearchDashboard");
            }
        }

        #endregion

        #region -- Commands --

        /// <summary>
        /// Each read returns a new Command. The protected setter stores nothing and only raises
        /// notification.
        /// </summary>
        public ICommand OnUnitTappedCommand
        {
            get
            {
                return new Command(() =>
                {
                    OnUnitTapped();
                });
            }

            protected set
            {
                if (object.Equals(OnUnitTappedCommand, value))
                    return;
                OnPropertyChanged("OnUnitTappedCommand");
            }
        }

        public ICommand OnVinTappedCommand
        {

            get
            {
                return new Command(() =>
                {
                    OnVinTapped();
                });
            }

            protected set
            {
                if (object.Equals(OnVinTappedCommand, value))
                    return;
                OnPropertyChanged("OnVinTappedCommand");
            }
        }
        #endregion

        #region -- Commands Action --

        /// <summary>
        /// Does nothing when unit is already chosen. It only swaps the images and the flag and does
        /// not reload Assets.
        /// </summary>
        public void OnUnitTapped()
        {
            if (IsUnitSelected)
                return;

            VinImage = "unchecked";
            UnitImage = "checked";
            IsUnitSelected = true;
        }

        /// <summary>
        /// The mirror of OnUnitTapped: it returns early when VIN is already chosen.
        /// </summary>
        void OnVinTapped()
        {
            if (!IsUnitSelected)
                return;

            VinImage = "checked";
            UnitImage = "unchecked";
            IsUnitSelected = false;
        }

        #endregion

    }
}
