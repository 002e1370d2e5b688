/*
 * Holds the complaint suggestions passed in by the caller and the one the user picks. Each
 * property raises a change notification only when it gets a different value.
 */
using System.Net.Http;
using Xamarin.Forms;
using System.  Collections.ObjectModel;
using Rendator.Resources;

namespace Rendator
{
    public class SelectComplaintViewModel : BaseViewModel
    {
        public SelectComplaintViewModel(ObservableCollection<ComplaintData> ComplaintSuggestions)
        {
            this.ComplaintSuggestions = ComplaintSuggestions;
            
        }

        private ObservableCollection<ComplaintData> _complaintSuggestions;
        public ObservableCollection<ComplaintData> ComplaintSuggestions
        {
            get { return _complaintSuggestions; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references. A
                // new collection with the same items still counts as a change, while re-assigning
                // the same instance raises nothing.
                if (Equals(_complaintSuggestions, value))
                    return;
                _complaintSuggestions = value;
                OnPropertyChanged();
            }
        }

        private ComplaintData _selectedComplaint;

        public ComplaintData SelectedComplaint
        {
            get { return _selectedComplaint; }
            set
            {
                if (Equals(_selectedComplaint, value))
                    return;
                _selectedComplaint = value;
                OnPropertyChanged();
            }
        }

        public override string Title
        {
            get
            {
                // ToUpperInvariant keeps the casing independent of the device's current culture
                // rules.
                return AppResources.COMPLAINT.ToUpperInvariant();
            }
        }
    }
}
