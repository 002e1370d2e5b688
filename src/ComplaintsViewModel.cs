/*
 * View model for the complaint screen of a case. It holds the selected case and a Complaint object
 * that Populate fills from that case. The constructor only stores the case and a new, empty
 * Complaint, so its fields stay unset until Populate is called.
 */
using System;

namespace Rendator
{
    public class ComplaintsViewModel : BaseCaseViewModel, IServiceResponse
    {
        Case _selectedCase;
        Complaint _complaintDetails;

        public ComplaintsViewModel(CaseService caseService, Case selectedCase)
        {           
            this.SelectedCase = selectedCase;
            this.ComplaintDetails = new Complaint();          
        }

        public Case SelectedCase
        {
            get { return _selectedCase; }
            set
            {
                if (object.Equals(_selectedCase, value))
                {
                    return;
                }
                _selectedCase = value;
                // SubHeaderId is built from SelectedCase, so it is raised along with it.
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged("SelectedCase");
            }
        }

        public Complaint ComplaintDetails
        {
            get { return _complaintDetails; }
            set
            {
                if (object.Equals(_complaintDetails, value))
                {
                    return;
                }
                _complaintDetails = value;
                OnPropertyChanged("ComplaintDetails");
            }
        }

        public override string Title { get { return Resources.AppResources.COMPLAINT; } }

        public void Failure(Error error)
        {
        }

        public void Success(BaseEntity entity)
        {
        }


        /// <summary>
        /// Writes onto the existing ComplaintDetails instance instead of replacing it, so the
        /// ComplaintDetails setter's notification is not raised. Title and Name both get the case's
        /// Complaint text.
        /// </summary>
        public void Populate(Case selectedCase)
        {
            this.ComplaintDetails.Title = selectedCase.Complaint;
            this.ComplaintDetails.Reason = selectedCase.ReasonForRepair;
            this.ComplaintDetails.Name = selectedCase.Complaint;
            this.ComplaintDetails.Description = selectedCase.Description;
            this.ComplaintDetails.SeverityIcon = selectedCase.SeverityIcon;
            this.ComplaintDetails.Priority = selectedCase.Priority;
            this.ComplaintDetails.Component = selectedCase.Component;
        }


        public string SubHeaderTitle
        {
            get
            {
                return Resources.AppResources.CASE;

            }
        }

        public string SubHeaderId
        {
            get
            {
                // Case Id 17 gives "#17"; a null SelectedCase throws.
                return string.Format("#{0}", SelectedCase.Id);

            }
        }

    }
}
