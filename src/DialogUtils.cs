using System.Threading.Tasks;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Alerts over the app's current page.
    /// </summary>
    public class DialogUtils
    {
        static readonly DialogUtils dialogUtils = new DialogUtils();

        DialogUtils()
        {
        }

        public static DialogUtils instance()
        {
            return dialogUtils;
        }

        /// <summary>
        /// Shows the alert and returns at once.
        /// </summary>
        public void show(string strTitle, string strMessage)
        {
            Device.BeginInvokeOnMainThread(async () => await showDialog(strTitle, strMessage));
        }

        /// <summary>
        /// Shows the alert; the task ends when it is closed.
        /// </summary>
        public Task showDialog(string title, string message)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, AppResources.DONE);
        }

        /// <summary>
        /// True when the positive button closed the alert.
        /// </summary>
        public Task<bool> showDialogWithPostiveButton(string title, string message, string okButtonTitle, string cancelButtonTitle)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, okButtonTitle, cancelButtonTitle);
        }
    }
}
