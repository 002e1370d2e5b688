/*
 * Supplies the About screen's title and a version label, built from localized resources and the
 * platform info service resolved through Xamarin.Forms DependencyService.
 */
using Xamarin.Forms;

using Rendator.Resources;

using Rendator.Interfaces;

namespace Rendator
{
    class AboutAndHelpViewModel : BaseViewModel
    {


        #region Constructors

        public AboutAndHelpViewModel()
        {

        }

        #endregion

        public override string Title
        {
            get
            {
                return AppResources.TITLE_ABOUT;
            }
        }

        public string AppVersion
        {
            get
            {
                // The service is resolved once per part; a version name of 2.1 and code 40 give
                // the VERSION text followed by "2.1 (40)".
                return $"{AppResources.VERSION} {DependencyService.Get<IInfoService>().AppVersionName} ({DependencyService.Get<IInfoService>().AppVersionCode})";
            }
        }

    }
}
