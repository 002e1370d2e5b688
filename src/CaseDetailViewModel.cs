/*
 * View model for a case detail page whose asset, title and sub-header are all read from
 * CaseDetail. The refresh methods fetch a case from CaseService, set its filter colour, clear its
 * unit and VIN display flags, then replace CaseDetail, which raises every derived property.
 * UpdateCaseRepairStatus deletes the case's service request and, on success, reloads through
 * FetchServiceRequest. Both fetches set static flags on other views so those views refresh their
 * data.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rendator
{
    public class CaseDetailViewModel : BaseCaseViewModel, IServiceResponse
    {
        Case caseDetail;
        public CaseService caseService;

        public CaseDetailViewModel(CaseService caseService, Case selectedCase)
        {            
            this.caseService = caseService;
            CaseDetail = caseService.GetDetail(selectedCase, this);
        }

        /// <summary>
        /// Leaves CaseDetail null; the derived getters and both fetch methods dereference it, so it
        /// must be assigned before they are used.
        /// </summary>
        public CaseDetailViewModel()
        {
            this.caseService = new CaseService();          
        }

        public Case CaseDetail
        {
            get { return caseDetail; }
            set
            {
                if (object.Equals(caseDetail, value))
                {
                    return;
                }
                caseDetail = value;
                // Asset, Title, SubHeaderTitle and SubHeaderId all read CaseDetail, so each is
                // raised when it changes.
                OnPropertyChanged("Asset");
                OnPropertyChanged("Title");
                OnPropertyChanged("SubHeaderTitle");
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged("CaseDetail");
            }
        }

        public Asset Asset
        {
            get { return CaseDetail.Asset; }
        }

        public override string Title 
        { 
            get 
            {
                return CaseDetail.PageTitle;
            }
        }

        public string SubHeaderTitle
        {
            get
            {
                // A pending or declined request shows the asset-detail label and no id; otherwise
                // the unit label is shown, and SubHeaderId becomes, for example, "#42" for UnitId
                // 42.
                if (CaseDetail.IsCaseRequestPendingOrDeclined())
                {
                    return Resources.AppResources.ASSET_DETAIL;
                }
                else
                {
                    return Resources.AppResources.UNIT;
                }

            }
        }

        public string SubHeaderId
        {
            get
            {
                if (CaseDetail.IsCaseRequestPendingOrDeclined())
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("#{0}", CaseDetail.Asset.UnitId);
                }

            }
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }

        public async Task FetchCaseDetail()
        {
            IsBusy = true;
            // Set before the request, so the case list is refreshed even if the call fails.
            TotalCaseView.ShouldRefreshCaseList = true;
            DataTransferObject<CaseDetailModel> caseDetailResponseObject = await caseService.GetCase(this, CaseDetail.Id);
            if (caseDetailResponseObject.IsSuccess)
            {
                // The fetched case is adjusted before it is assigned, so bindings see its final
                // values when the change notification fires.
                caseDetailResponseObject.Data.Case.FilterColor = GetFilterColor();
                caseDetailResponseObject.Data.Case.IsUnitShown = false;
                caseDetailResponseObject.Data.Case.IsVinShown = false;
                CaseDetail = caseDetailResponseObject.Data.Case;
            }
            else
            {
                ShowError(caseDetailResponseObject.Error);
            }
            IsBusy = false;
        }

        public Color GetFilterColor()
        {
            // Uses the app-wide selected filter's colour only when that filter is a case filter;
            // otherwise a fixed grey.
            if (App.selectedItem != null && App.selectedItem.Type == Enum.FilterType.Case)
            {
                return App.selectedItem.Color;
            }
            else
            {
                return ColorUtils.ToColor("#666666");
            }

        }

        public async Task UpdateCaseRepairStatus(Case selectedCase)
        {
            IsBusy = true;
            var serviceResponse = await caseService.DeleteCaseServiceRequest(this, selectedCase.Id);
            if (serviceResponse.IsSuccess)
            {
                // On success IsBusy stays true here and FetchServiceRequest clears it when it
                // ends; on failure it is cleared in the else branch.
                await FetchServiceRequest();
            }
            else
            {
                IsBusy = false;
                ShowError(serviceResponse.Error);
            }
                      
        }


        public async Task FetchServiceRequest()
        {
            IsBusy = true;
            TotalCaseView.ShouldRefreshCaseList = true;
            DataTransferObject<CaseDetailModel> caseDetailResponseObject = await caseService.GetServiceRequest(this, CaseDetail.Id);
            if (caseDetailResponseObject.IsSuccess)
            {
                caseDetailResponseObject.Data.Case.FilterColor = GetFilterColor();
                // Unlike ShouldRefreshCaseList, the dashboard is marked dirty only when the
                // request succeeds.
                DashboardView.isDirty = true;
                caseDetailResponseObject.Data.Case.IsUnitShown = false;
                caseDetailResponseObject.Data.Case.IsVinShown = false;
                this.CaseDetail = caseDetailResponseObject.Data.Case;
            }
            else
            {
                ShowError(caseDetailResponseObject.Error);
            }
            IsBusy = false;
        }
    }
}
