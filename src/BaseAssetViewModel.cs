using System.Windows.Input;

namespace Rendator
{
    /// <summary>
    /// Base of the asset pages' view models: the commands of the asset menu.
    /// </summary>
    public class BaseAssetViewModel : BaseViewModel
    {
        public ICommand QRCodeItemCommand { get; set; }

        public ICommand ServiceHistoryItemCommand { get; set; }

        public ICommand WarrantyItemCommand { get; set; }

        public ICommand NewServiceRequestCommand { get; set; }

        public ICommand DiagonsticsCommand { get; set; }

        public ICommand ActiveCasesCommand { get; set; }
    }
}
