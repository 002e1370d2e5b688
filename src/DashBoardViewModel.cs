/*
 * Runs a two-tab dashboard (assets and cases) and exposes bindable properties, most of which raise
 * a change notification only when the stored value differs. The constructor marks tab 0 as
 * selected and then starts an unawaited setup sequence. That sequence loads user data, fetches the
 * dashboard Filter, the unread message status and listing data, starts the token refresh service
 * and finally hands control to the listener's push notification flow. A Filter from either GetData
 * or the Success callback is stored and re-applied through TabSelected, which copies the current
 * tab's count, type and list into HeaderCount, HeaderTitle and Items. Commands forward taps to the
 * IDashboard listener or toggle the unit/VIN check images, and the get methods load single records
 * into the selected properties.
 */
using System;
using System.Net;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Text;


namespace Rendator
{
	public class DashboardViewModel : BaseViewModel,IServiceResponse
	{
		/// <summary>
		/// 0 means the assets tab and any other value the cases tab; it is kept so that a newly
		/// arrived Filter is shown on the same tab.
		/// </summary>
		short SelectedItemIndex = 0;
		/// <summary>
		/// True means the unit option is checked; it changes only through OnUnitTapped and
		/// OnVinTapped, together with UnitImage and VinImage.
		/// </summary>
		public Boolean IsUnitSelected = true;
		string _UnitImage;
		string _VinImage;
        /// <summary>
        /// Read only at the end of GetSetupData, after all of its awaited calls, to choose the iOS
        /// continuation; false selects the Android one.
        /// </summary>
        public bool CountiuneToNotificationFlowForIOS = false;
		public string UnitImage{
			get{
				return _UnitImage;
			}
			set{
				if (_UnitImage != value) {            
					_UnitImage = value;
					OnPropertyChanged("UnitImage");
				}
			}
		}


		public string VinImage{
			get{
				return _VinImage;
			}
			set{
				if (_VinImage != value) {            
					_VinImage = value;
					OnPropertyChanged("VinImage");
				}
			}
		}


		public override string Title {
			get {
				return Resources.AppResources.DASHBOARD;
			}
		}

		string _headerTitle;
		public string HeaderTitle {
			get {
				return  _headerTitle;
			}
			set {
				if (_headerTitle == value) {
					return;
				}
				_headerTitle = value;
				OnPropertyChanged("HeaderTitle");
			}
		}

		List<Item> _items;
		public List<Item> Items {
			get {
				return _items;
			}

			set {
				if (_items == value) {
					return;
				}
				_items = value;
				OnPropertyChanged("Items");
			}
		}

		int _headerCount;
		public int HeaderCount {
			get {
				return _headerCount;
			}
			set {
				if (_headerCount == value) {
					return;
				}
				_headerCount = value;
				OnPropertyChanged("HeaderCount");
			}

		}
		bool _isAssetSelected;
		public bool IsAssetSelected {
			get {
				return _isAssetSelected;
			}
			set {
				if (_isAssetSelected == value) {
					return;
				}
				_isAssetSelected = value;
				OnPropertyChanged("IsAssetSelected");
			}

		}

		double _assetOpacity;

		public double AssetOpacity {
			get {
				return _assetOpacity;
			}
			set {
				if (_assetOpacity == value) {
					return;
				}
				_assetOpacity = value;
				OnPropertyChanged("AssetOpacity");
			}


		}

		double _caseOpacity;

		public double CaseOpacity {
			get {
				return _caseOpacity;
			}
			set {
				if (_caseOpacity == value) {
					return;
				}
				_caseOpacity = value;
				OnPropertyChanged("CaseOpacity");
			}


		}

		Color _assetsSelectionColor;

		public Color AssetsSelectionColor {
			get {
				return _assetsSelectionColor;
			}
			set {
				if (_assetsSelectionColor == value) {
					return;
				}
				_assetsSelectionColor = value;
				OnPropertyChanged("AssetsSelectionColor");
			}


		}
		Color _casesSelectionColor;
		public Color CasesSelectionColor {
			get {
				return _casesSelectionColor;
			}
			set {
				if (_casesSelectionColor == value) {
					return;
				}
				_casesSelectionColor = value;
				OnPropertyChanged("CasesSelectionColor");
			}


		}

		List<Color> tabColors=new List<Color>();
		private IDashboard listener;
		private DashboardService dashboardService;
		Filter filters;

		/// <summary>
		/// TabSelected(0) runs while filters is still null, so it only sets colors and opacities.
		/// dashboardService must be assigned before GetSetupData, which uses it through GetData.
		/// GetSetupData is async void and not awaited, so the constructor returns while setup is
		/// still running.
		/// </summary>
		public DashboardViewModel (IDashboard listener,DashboardService dashboardService)
		{
			this.listener = listener;
			TabSelected (0); 
			this.dashboardService = dashboardService;
			GetSetupData ();
			tabColors.Add (AssetsSelectionColor);
			tabColors.Add (CasesSelectionColor);
			this.DeleteLogs ();
			VinImage = "unchecked";
			UnitImage = "checked";
		}


		public ICommand OnTabClickCommand{
			// The parameter goes through ToString and Int16.Parse, so XAML may pass "0" or "1" as
			// text; a non-numeric parameter throws FormatException.
			get{ return new Command((index) => {
					this.TabSelected(Int16.Parse(index.ToString()));});}
			protected set {
				if (OnTabClickCommand == value) {
					return;
				}
				OnPropertyChanged ("OnTabClickCommand");
			}

		}

		public ICommand OnAllItemClick{
			// Clears App.selectedItem and opens the total listing for the current tab: index 0
			// opens the assets total, any other index the cases total.
			get{ return new Command(()=>{
					App.selectedItem = null;
					if(SelectedItemIndex == 0){
						listener.OnAssetItemSelection(new Item{ Title = Resources.AppResources.TOTAL_ASSETS});
					}else{
						listener.OnCaseItemSelection(new Item{ Title = Resources.AppResources.TOTAL_CASES});
					}
				});}
			protected set {
				if (OnAllItemClick == value) {
					return;
				}
				OnPropertyChanged ("OnAllItemClick");
			}

		}

		protected override void OnNetworkConnectionResume(){
			base.OnNetworkConnectionResume ();
			GetSetupData ();
		}


		public async Task GetData ()
		{
			// On success the Filter is stored and HeaderBinding points at this view model. A 401
			// shows the session-expired dialog, awaits it, then calls OnSessionExpired. Any other
			// error goes to ShowError.
			var response = await dashboardService.GetData (this);
			if (response.IsSuccess) {
				SetFilter (response.Data);
				HeaderBinding = this;
			} else {
				if(response.Error.Code == (int)HttpStatusCode.Unauthorized){
					await DialogUtils.instance().showDialog(Resources.AppResources.MODAL_TITLE_ERROR, Resources.AppResources.SESSION_EXPIRED);
					listener.OnSessionExpired();
				} else {
					ShowError (response.Error);
				}
			}
		}

		/// <summary>
		/// Each step waits for the one before it, and IsBusy stays true until all have finished.
		/// The push token is sent only while "new_login" is set, and the flag is cleared afterwards
		/// so that runs from OnNetworkConnectionResume skip it.
		/// </summary>
		private async void GetSetupData(){
			IsBusy = true;
			await FillUserData ();
			await GetData ();
			await FetchUnReadMessages ();
			await FillListingData ();
			startRefreshTokenService ();
			if (DeviceUtils.getBoolean ("new_login")) {
				await UpdatePushNotificationToken ();
				DeviceUtils.setBoolean ("new_login", false);
			}
			IsBusy = false;

            if (CountiuneToNotificationFlowForIOS)
            {
                await listener.CountineToPushNotificationFlowForIOS();
            }
            else
            {
                await listener.CountineToPushNotificationFlowForAndroid();
            }
		}

		public async Task<Boolean> UpdatePushNotificationToken(){
            // With no stored value under this key, no device update is sent and true is returned.
            if (string.IsNullOrEmpty(DeviceUtils.GetString("66DHQXHk64vaPS4U")))
            {
                return true;
            }
			var response = await new AuthService ().UpdateDeviceID(DeviceUtils.GetDeviceToken(),DeviceUtils.GetOS(),this);
			return response.IsSuccess;
		}

		private async Task FillListingData () {
			DataListService dataListService = new DataListService ();
			await dataListService.GetAllDataList (this);
		}


		/// <summary>
		/// Stores the Filter and redraws the current tab so that the header and list come from the
		/// new data.
		/// </summary>
		void SetFilter (Filter filter)
		{
			filters = filter;
			TabSelected (SelectedItemIndex);

		}

		/// <summary>
		/// Both tabs first get the deselected color and 0.4 opacity, then the chosen tab is raised
		/// to BaseColorDark and 1. Example: index 1 gives CaseOpacity 1, AssetOpacity 0.4,
		/// IsAssetSelected false and Items from filters.Cases. Before any Filter arrives, only the
		/// visuals change.
		/// </summary>
		public void TabSelected (short index)
		{
            SelectedItemIndex = index;

            Color DisSelectionColor = Color.FromHex(Theme.DashboardTabBarUnderlineDeselected);
            CasesSelectionColor = DisSelectionColor; ;
            AssetsSelectionColor = DisSelectionColor; ;
            CaseOpacity = AssetOpacity = 0.4;
            if (index == 0) {
                AssetsSelectionColor = Color.FromHex(Theme.BaseColorDark);
                AssetOpacity = 1;
                IsAssetSelected = true;
                if (filters != null)
                {
                    setData(filters.Assets);
                }
            } else {
                CasesSelectionColor = Color.FromHex(Theme.BaseColorDark);
                CaseOpacity = 1;
                IsAssetSelected = false;
                if (filters != null)
                {
                    setData(filters.Cases);
                }
            } 
		}

		/// <summary>
		/// Expects a non-null Items; Count, Type and List feed the header count, the header title
		/// and the bound list.
		/// </summary>
		void setData (Items items)
		{
            HeaderCount = items.Count;
			HeaderTitle = items.Type;
			this.Items = items.List;
		}

		/// <summary>
		/// Callback for services given this view model; it casts the entity to Filter, so any other
		/// entity type throws InvalidCastException.
		/// </summary>
		public void Success (BaseEntity entity)
		{
			IsBusy = false;
			filters = (Filter)entity;
			TabSelected (SelectedItemIndex);
		}

		/// <summary>
		/// Reloads only the Filter; unread messages and listing data are not fetched again.
		/// </summary>
		public async override void OnPullToRefresh ()
		{
			IsBusy = true;
			await GetData ();
			IsBusy = false;
		}

		public void Failure (Error error)
		{

		}
		/// <summary>
		/// Null until the first successful GetData, after which it refers to this same view model.
		/// </summary>
		DashboardViewModel _headerBinding;

		public DashboardViewModel HeaderBinding {
			get {
				return _headerBinding;
			}
			set {
				if (_headerBinding == value) {
					return;
				}
				_headerBinding = value;
				OnPropertyChanged ("HeaderBinding");
			}

		}
		// Used to Delete Logs which are 5 days old on every start of app and resume to dashboard
		async void DeleteLogs(){
			await Task.Run (() => {
				App.Logger.DeleteLogsOlderThan(5);
			});
		}
		/// <summary>
		/// Sends the start message from the main thread.
		/// </summary>
		void startRefreshTokenService(){
			Device.BeginInvokeOnMainThread (() => {
				startRefreshService ();
			});

		}
		/// <summary>
		/// Subscribers must listen for StartRefreshTokenTaskMessage under the key
		/// "StartRefreshTokenTaskMessage" to receive this.
		/// </summary>
		void startRefreshService(){
			var message = new RefreshTokenService.StartRefreshTokenTaskMessage();
			Xamarin.Forms.MessagingCenter.Send(message, "StartRefreshTokenTaskMessage");

		}


		public ICommand Search
		{
			get
			{ return new Command(()=>{
                    listener.SlideSearchView();
				});}
			set{
				if (Search == value) {
					return;
				}
				OnPropertyChanged ("Search");
			}

		}

		public ICommand SearchDashboard {
			get {
				return new Command(()=>{
                    listener.OpenSearchView();
				});
			}
			set {
				if (SearchDashboard == value) {
					return;
				}
				OnPropertyChanged ("SearchDashboard");
			}
		}

		public ICommand OnUnitTappedCommand {
			get {
				return new Command(()=>{
                        OnUnitTapped();
					});
			}
			set {
				if (OnUnitTappedCommand == value) {
					return;
				}
				OnPropertyChanged ("OnUnitTappedCommand");
			}
		}


		public ICommand OnVinTappedCommand {
			get {
				return new Command(()=>{
					OnVinTapped();
				});
			}
			protected set {
				if (OnVinTappedCommand == value) {
					return;
				}
				OnPropertyChanged ("OnVinTappedCommand");
			}
		}


		/// <summary>
		/// Does nothing if the unit option is already checked, so repeated taps raise no property
		/// changes.
		/// </summary>
		public void OnUnitTapped(){
			if (!IsUnitSelected) {
				VinImage = "unchecked";
				UnitImage = "checked";
				IsUnitSelected = true;
			}
		}
		void OnVinTapped(){
			if (IsUnitSelected) {
				VinImage = "checked";
				UnitImage = "unchecked";
				IsUnitSelected = false;
			}
		}

		Case _selectedCase;

		public Case selectedCase {
			get {
				return _selectedCase;
			}
			set {
				if (_selectedCase == value) {
					return;
				}
				_selectedCase = value;
				OnPropertyChanged ("selectedCase");
			}


		}
		Asset _selectedAsset;

		public Asset selectedAsset {
			get {
				return _selectedAsset;
			}
			set {
				if (_selectedAsset == value) {
					return;
				}
				_selectedAsset = value;
				OnPropertyChanged ("selectedAsset");
			}


		}

		Note _selectedNote;

		public Note selectedNote {
			get {
				return _selectedNote;
			}
			set {
				if (_selectedNote == value) {
					return;
				}
				_selectedNote = value;
				OnPropertyChanged ("selectedNote");
			}


		}
		/// <summary>
		/// On failure selectedCase keeps its previous value; the caller gets IsSuccess.
		/// </summary>
		public async Task<Boolean> getCaseObject(string caseId){
			var response = await new CaseService ().GetCase (this, caseId);

			if (response.IsSuccess) {
				selectedCase = response.Data.Case;

			}
			return response.IsSuccess;
		}

		/// <summary>
		/// Writes into the same selectedCase as getCaseObject, so whichever call finishes last
		/// decides the selection.
		/// </summary>
		public async Task<Boolean> getServiceRequestObject(string caseId){
			var response = await new CaseService ().GetServiceRequest (this, caseId);

			if (response.IsSuccess) {
				selectedCase = response.Data.Case;

			}
			return response.IsSuccess;
		}

		/// <summary>
		/// Stores the whole response data as selectedAsset; failure leaves the earlier selection in
		/// place.
		/// </summary>
		public async Task<Boolean> getAssetObject(string assetId){
			var response = await new AssetService ().GetAsset (this, assetId);

			if (response.IsSuccess) {
				selectedAsset = response.Data;

			}

			return response.IsSuccess;

		}


		public async Task<Boolean> getNote(string caseId){
			// kvpForApiUrl is shared, so this overwrites any earlier "{caseId}" value before the
			// URL is built.
			kvpForApiUrl ["{caseId}"] = caseId;
			var response = await new NoteService ().GetAllNotes (this, kvpForApiUrl);
			if (response.IsSuccess && response.Data.NoteList.Count > 0) {
				// The last note in the list is used. A case without notes selects none and
				// returns false.
				selectedNote = response.Data.NoteList [response.Data.NoteList.Count - 1];

			}
			return response.IsSuccess && response.Data.NoteList.Count > 0;
		}

		/// <summary>
		/// Always returns true. On success it sends the status to "ShouldUpdateMessagesIcon"
		/// subscribers and sets the iOS badge to TotalUnReadCount; on failure it does nothing.
		/// </summary>
		public async Task<bool> FetchUnReadMessages(){
			var response = await new NoteService ().GetMessagesStatus (this);
			if (response.IsSuccess) {
				MessagingCenter.Send(this, "ShouldUpdateMessagesIcon", response.Data);
                App.CurrentApp.UpdateiOSApplicationBadgeCount (response.Data.TotalUnReadCount);
            }
			return true;
		}

	}
}
