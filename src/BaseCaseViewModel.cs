using System.Windows.Input;

namespace Rendator
{
    /// <summary>
    /// Base of the case pages' view models: the commands of the case menu.
    /// </summary>
    public class BaseCaseViewModel : BaseViewModel
    {
        public ICommand DiagonsticsItemCommand { get; set; }

        public ICommand NotesItemCommand { get; set; }

        public ICommand StatusItemCommand { get; set; }

        public ICommand ServiceProviderItemCommand { get; set; }

        public ICommand ComplaintItemCommand { get; set; }

        public ICommand EstimateItemCommand { get; set; }

        public ICommand AssetOverviewItemCommand { get; set; }
    }
}
