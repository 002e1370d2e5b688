/*
 * Holds the six asset-menu commands that BaseView reads on a page's first OnAppearing. BaseView
 * adds a secondary toolbar item only for each non-null command, in this order: new service
 * request, active cases, diagnostics, service history, warranty, QR code. Each setter stores the
 * command and then calls OnPropertyChanged. BaseView builds the menu only once, so a command set
 * after the first appearance reaches bindings but never the toolbar.
 */
using System.Windows.Input;

namespace Rendator
{
    /// <summary>
    /// Base of the asset pages' view models: the commands of the asset menu. A page may set
    /// them after its bindings are made, so each change is announced.
    /// </summary>
    public class BaseAssetViewModel : BaseViewModel
    {
        /// <summary>
        /// Each field stays null until a page sets it, and a null command gets no menu item.
        /// </summary>
        ICommand qRCodeItemCommand;
        ICommand serviceHistoryItemCommand;
        ICommand warrantyItemCommand;
        ICommand newServiceRequestCommand;
        ICommand diagonsticsCommand;
        ICommand activeCasesCommand;

        /// <summary>
        /// BaseView labels this item with MENU_ITEM_QR_CODE and puts it last in the asset menu.
        /// </summary>
        public ICommand QRCodeItemCommand
        {
            get { return qRCodeItemCommand; }
            set { qRCodeItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand ServiceHistoryItemCommand
        {
            get { return serviceHistoryItemCommand; }
            set { serviceHistoryItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand WarrantyItemCommand
        {
            get { return warrantyItemCommand; }
            set { warrantyItemCommand = value; OnPropertyChanged(); }
        }

        public ICommand NewServiceRequestCommand
        {
            get { return newServiceRequestCommand; }
            set { newServiceRequestCommand = value; OnPropertyChanged(); }
        }

        public ICommand DiagonsticsCommand
        {
            get { return diagonsticsCommand; }
            set { diagonsticsCommand = value; OnPropertyChanged(); }
        }

        public ICommand ActiveCasesCommand
        {
            get { return activeCasesCommand; }
            set { activeCasesCommand = value; OnPropertyChanged(); }
        }
    }
}
