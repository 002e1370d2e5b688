/*
 * View model for an asset overview screen with two collapsible drop-downs: a list of scheduled
 * operations and a list of campaign names. The constructor gets the asset's details from the
 * service synchronously, fills the campaign list from the asset it was given, and starts with both
 * arrows pointing down and the operations tab closed. The operations list is loaded only when the
 * tab is first tapped. OnOperationTabClicked decides between fetching and toggling, and
 * getScheduleOpeations loads the rows, sizes the list and opens the tab. After every change to the
 * open flag, the operation arrow is set again from that flag.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Rendator
{
    public class AssetOverviewViewModel : BaseAssetViewModel, IServiceResponse
    {
        /// <summary>
        /// Backing field for AssetDetail, which both title strings are computed from.
        /// </summary>
        Asset assetDetail;
        ObservableCollection<Opeartion> _operationList;
        ObservableCollection<string> _campaignList;
        AssetService assetService;
        bool _isOpeartionTabOpened;
        bool _showActivtyIndicator;
        public bool IsScheduleOperationCalled;
        string _campaignArrowImageSource;
        string _opearationArrowImageSource;
        int _operationListHeight;

        public AssetOverviewViewModel(AssetService assetService, Asset asset)
        {
            this.assetService = assetService;
            // Passes itself as the IServiceResponse callback; the campaign list on the next lines
            // is built from the asset argument, not from the AssetDetail returned here.
            AssetDetail = assetService.GetAssetDetails(asset, this);
            OperationList = new ObservableCollection<Opeartion>();
            CampaignList = new ObservableCollection<string>(asset.Campaigns);
            IsOpeartionTabOpened = false;
            setUIForDropDown();
        }

        public Asset AssetDetail
        {
            get { return assetDetail; }
            set
            {
                // Reference or overridden equality; assigning the same asset raises no
                // notifications.
                if (object.Equals(assetDetail, value))
                {
                    return;
                }
                assetDetail = value;
                // OperationTitle and CampaignTitle are computed from AssetDetail, so they are
                // raised here to refresh their bindings.
                OnPropertyChanged("OperationTitle");
                OnPropertyChanged("CampaignTitle");
                OnPropertyChanged("AssetDetail");
            }
        }

        public ObservableCollection<Opeartion> OperationList
        {
            get { return _operationList; }
            set
            {
                if (object.Equals(_operationList, value))
                {
                    return;
                }
                _operationList = value;
                OnPropertyChanged("OperationList");
            }
        }

        public ObservableCollection<string> CampaignList
        {
            get { return _campaignList; }
            set
            {
                if (object.Equals(_campaignList, value))
                {
                    return;
                }
                _campaignList = value;
                OnPropertyChanged("CampaignList");
            }
        }

        public bool IsOpeartionTabOpened
        {
            get { return _isOpeartionTabOpened; }
            set
            {
                if (this._isOpeartionTabOpened == value)
                {
                    return;
                }
                this._isOpeartionTabOpened = value;
                OnPropertyChanged("IsOpeartionTabOpened");
            }
        }

        public bool ShowActivtyIndicator
        {
            get { return _showActivtyIndicator; }
            set
            {
                if (this._showActivtyIndicator == value)
                {
                    return;
                }
                this._showActivtyIndicator = value;
                OnPropertyChanged("ShowActivtyIndicator");
            }
        }

        /// <summary>
        /// The IsOpeartionTabOpened setter does not touch the arrow, so this must be called after
        /// each change to keep the arrow matching the tab state.
        /// </summary>
        void ShoudlUpdateOperationImageSource()
        {
            if (IsOpeartionTabOpened)
            {
                OpearationArrowImageSource = "up_arrow.png";
            }
            else
            {
                OpearationArrowImageSource = "down_arrow.png";
            }
        }

        /// <summary>
        /// With zero campaigns the arrow keeps its current image, which starts as the down arrow. A
        /// null AssetDetail throws here.
        /// </summary>
        public void ShoudlUpdateCampaignImageSource(bool shouldShowUpButton)
        {
            if (AssetDetail.Campaigns.Count > 0)
            {
                if (shouldShowUpButton)
                {
                    CampaignArrowImageSource = "up_arrow.png";
                }
                else
                {
                    CampaignArrowImageSource = "down_arrow.png";
                }
            }

        }

        public string CampaignArrowImageSource
        {
            get
            {
                return _campaignArrowImageSource;
            }

            set
            {
                // Ordinal comparison, so a notification is raised only when the image name really
                // changes.
                if (string.Equals(_campaignArrowImageSource, value, StringComparison.Ordinal))
                    return;
                _campaignArrowImageSource = value;
                OnPropertyChanged("CampaignArrowImageSource");

            }
        }

        public string OpearationArrowImageSource
        {
            get
            {
                return _opearationArrowImageSource;
            }
            set
            {
                if (string.Equals(_opearationArrowImageSource, value, StringComparison.Ordinal))
                    return;
                _opearationArrowImageSource = value;
                OnPropertyChanged("OpearationArrowImageSource");
            }
        }

        /// <summary>
        /// Set by getScheduleOpeations to 180 per row, e.g. 3 operations give 540.
        /// </summary>
        public int OperationListHeight
        {
            get
            {
                return this._operationListHeight;
            }
            set
            {
                if (this._operationListHeight == value)
                {
                    return;
                }
                this._operationListHeight = value;
                OnPropertyChanged("OperationListHeight");
            }
        }

        /// <summary>
        /// Starting drop-down state: spinner hidden and both arrows down, matching the closed tab
        /// set just before in the constructor.
        /// </summary>
        void setUIForDropDown()
        {
            ShowActivtyIndicator = false;
            OpearationArrowImageSource = "down_arrow.png";
            CampaignArrowImageSource = "down_arrow.png";
        }

        public override string Title
        {
            get { return Resources.AppResources.ASSET_OVERVIEW; }
        }


        public string OperationTitle
        {
            get
            {
                // With a null AssetDetail the null concatenates as empty, giving the label
                // followed by " ()"; with a count of 4 it gives the label followed by " (4)".
                return Resources.AppResources.OPERATIONS + " (" + AssetDetail?.ScheduledOperationsCount + ")";
            }
            set
            {
                if (string.Equals(OperationTitle, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged("OperationTitle");
            }
        }

        public string CampaignTitle
        {
            get
            {
                // A null AssetDetail yields empty parentheses, but a non-null asset with a null
                // Campaigns list throws.
                return Resources.AppResources.CAMPAIGNS + " (" + AssetDetail?.Campaigns.Count + ")";
            }
            set
            {
                if (string.Equals(CampaignTitle, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged("CampaignTitle");
            }
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }

        /// <summary>
        /// open/close operation tab and call service to get data
        /// </summary>
        public async Task OnOperationTabClicked()
        {
            // First tap when operations exist but none are loaded: fetch instead of toggling,
            // because the fetch opens the tab itself on success. With a count of 0 the tab just
            // toggles over an empty list.
            if (AssetDetail.ScheduledOperationsCount > 0 && OperationList.Count == 0)
            {
                await getScheduleOpeations();
                return;
            }
            else
            {
                if (IsOpeartionTabOpened)
                {
                    IsOpeartionTabOpened = false;
                    
                }
                else
                {
                    IsOpeartionTabOpened = true;
                   
                }
                // Sync the arrow with the toggled state.
                ShoudlUpdateOperationImageSource();
            }
        }

        /// <summary>
        /// call service and update UI
        /// </summary>
        public async Task getScheduleOpeations()
        {
            // Set before the await, so taps during the request do nothing. It is cleared again when
            // the fetch fails or brings no items, so a later tap fetches again.
            if (!IsScheduleOperationCalled)
            {
                // The tab is kept closed and the spinner shown while the request runs.
                ShowActivtyIndicator = true;
                IsOpeartionTabOpened = false;
                ShoudlUpdateOperationImageSource();
                IsScheduleOperationCalled = true;
                DataTransferObject<OpeartionModel> assetOperationObject;
                assetOperationObject = await assetService.GetAssetOperations(AssetDetail.Id, this);
                if (assetOperationObject.IsSuccess)
                {
                    if (assetOperationObject.Data.Items.Count > 0)
                    {
                        // Hides the separator on the last row so no line is drawn after the final
                        // item.
                        assetOperationObject.Data.Items[assetOperationObject.Data.Items.Count - 1].ShouldShowSeparator = false;
                    }
                    foreach (var item in assetOperationObject.Data.Items)
                    {
                        OperationList.Add(item);
                    }
                    // Height covers every row in the list, at 180 each.
                    OperationListHeight = OperationList.Count * 180;
                    IsOpeartionTabOpened = true;
                }
                else
                {
                    // On failure the tab stays closed and the list keeps whatever it held.
                    ShowError(assetOperationObject.Error);
                }
                // A success with zero items still marks the tab open, but leaves this false, so a
                // later tap with a positive count fetches again instead of toggling.
                IsScheduleOperationCalled = OperationList.Count > 0;
                ShowActivtyIndicator = false;
                // The arrow is updated last, after the open state has been decided.
                ShoudlUpdateOperationImageSource();
            }


        }

    }
}
