/*
 * Shows the status of one case. The case comes from the constructor or is replaced by a fetch
 * through CaseService, and the sub header shows "#" followed by the case id.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    public class StatusViewModel : BaseCaseViewModel, IServiceResponse
    {
        public StatusViewModel(CaseService caseService)
        {
            Case = new Case();
            this.caseService = caseService;
            

        }
        public StatusViewModel(CaseService caseService, Case selectedCase)
        {
            Case = new Case(); 
            this.caseService = caseService; 
            // The caller's case object itself receives the colours below, so they also apply
            // wherever that same instance is bound.
            Case = selectedCase; 
            Case.TitleColor = Color.FromHex("#0375a8");
            Case.ServiceProviderColor = Color.FromHex("#666666");


        }
        public override String Title
        {
            get
            {
                return AppResources.STATUS;
            }
        }
        CaseService caseService;
        private async void getCaseStatus(string caseId)
        {

            // The busy flag covers the whole awaited service call.
            IsBusy = true;

            DataTransferObject<Case> result = await caseService.GetCaseStatus(this, caseId, kvpForApiUrl);
            if (result.IsSuccess)
            {
                // On failure the previous Case stays in place, and IsBusy is still cleared below.
                Case = result.Data;
            }
            IsBusy = false;

        }
        public String SubHeaderTitle
        {
            get { return AppResources.CASE; }
        }

        public String SubHeaderId
        {
            get { return String.Format("#{0}", Case.Id); }
        }
        private Case _case;
        public Case Case
        {
            get { return _case; }
            set
            {
                if (Equals(_case, value))
                    return;
                _case = value;
                // SubHeaderId reads Case.Id, so its binding needs a refresh whenever the case is
                // swapped.
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged();
            }
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
    }
}
