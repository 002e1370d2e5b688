/*
 * Holds the seven case-menu commands that BaseView turns into secondary toolbar items on a page's
 * first OnAppearing. Items appear in this order: status, complaint, estimate or invoice, notes,
 * service provider, diagnostics, asset overview. A command left null is skipped. Each setter
 * stores its command, then calls OnPropertyChanged. The toolbar is built once per page, so setting
 * a command later changes only what bindings see.
 */
using System.Windows.Input;

namespace Rendator
{
    /// <summary>
    /// Base of the case pages' view models: the commands of the case menu. A page may set
    /// them after its bindings are made, so each change is announced.
    /// </summary>
    public class BaseCaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Unset fields stay null, and BaseView adds no toolbar item for a null command.
        /// </summary>
        ICommand diagonsticsItemCommand;
        ICommand notesItemCommand;
        ICommand statusItemCommand;
        ICommand serviceProviderItemCommand;
        ICommand complaintItemCommand;
        ICommand estimateItemCommand;
        ICommand assetOverviewItemCommand;

        public ICommand DiagonsticsItemCommand
        {
            get { return diagonsticsItemCommand; }
            set { diagonsticsItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand NotesItemCommand
        {
            get { return notesItemCommand; }
            set { notesItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand StatusItemCommand
        {
            get { return statusItemCommand; }
            set { statusItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand ServiceProviderItemCommand
        {
            get { return serviceProviderItemCommand; }
            set { serviceProviderItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand ComplaintItemCommand
        {
            get { return complaintItemCommand; }
            set { complaintItemCommand = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// BaseView gives this item the MENU_ITEM_ESTIMATE_SLASH_INVOICE text, so one entry serves
        /// both estimate and invoice.
        /// </summary>
        public ICommand EstimateItemCommand
        {
            get { return estimateItemCommand; }
            set { estimateItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand AssetOverviewItemCommand
        {
            get { return assetOverviewItemCommand; }
            set { assetOverviewItemCommand = value; OnPropertyChanged(); }
        }
    }
}
