/*
 * Hosts an autocomplete complaint picker seeded with the given suggestions. The page acts as the
 * listener for its own Complaints control and passes each chosen suggestion on to the
 * caller-supplied listener before popping itself.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Rendator
{
    public partial class SelectComplaintView : BaseView, IAutoComplete
    {
        SelectComplaintViewModel viewModel;
        IAutoComplete Listener;
        public SelectComplaintView(ObservableCollection<ComplaintData> ComplaintSuggestions,IAutoComplete Listener)
        {
            InitializeComponent();
            viewModel = new SelectComplaintViewModel(ComplaintSuggestions);
            BindingContext = viewModel;
            this.Listener = Listener;
        }

        public async void OnSuggestionSelected(string suggestion)
        {
            // The outer listener may be null, and the page still pops in that case.
            if (Listener != null)
                Listener.OnSuggestionSelected(suggestion);
            await AwaitedPop();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // After appearing, the page waits 500 ms before attaching itself as the control's
            // listener, clearing the entry and focusing it.
            await Task.Delay(500);
            Complaints.Listener = this;
            Complaints.Entry.Clear();
            Complaints.Entry.SetFocus();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
