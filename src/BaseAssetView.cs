/*
 * Gives asset screens a shared base: InitalizeMainMenu binds six menu commands on the view model
 * to callbacks on a navigation listener, and ShowDialog shows a not-available alert under a given
 * title.
 */
using System;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    public partial class BaseAssetView : BaseView
    {
        public BaseAssetView()
        {
            InitializeComponent();
        }

        protected void InitalizeMainMenu(BaseAssetViewModel baseViewModel, IAssetNavigationListener iAssetNavigationListener)
        {
            // If either argument is null nothing is assigned, so any commands set earlier on the
            // view model stay in place.
            if (baseViewModel == null || iAssetNavigationListener == null) return;

            // Each command calls the listener with null for both arguments, and the lambda
            // captures the listener, so later taps reach this same listener instance.
            baseViewModel.QRCodeItemCommand = new Command(() => { iAssetNavigationListener.OnQRCodeItemClick(null, null); });
            baseViewModel.ServiceHistoryItemCommand = new Command(() => { iAssetNavigationListener.OnServiceHistoryItemClick(null, null); });
            baseViewModel.WarrantyItemCommand = new Command(() => { iAssetNavigationListener.OnWarrantyItemClick(null, null); });

            baseViewModel.NewServiceRequestCommand = new Command(() => { iAssetNavigationListener.OnNewServiceRequestClicked(null, null); });
            baseViewModel.DiagonsticsCommand = new Command(() => { iAssetNavigationListener.OnDiagnosticClicked(null, null); });
            baseViewModel.ActiveCasesCommand = new Command(() => { iAssetNavigationListener.OnActiveCaseClicked(null, null); });
        }

        protected void ShowDialog(String title)
        {
            DisplayAlert(title, AppResources.MESSAGE_NOT_AVAILABLE, AppResources.CLOSE);
        }
    }
}
