/*
 * Wires a case view model's menu item commands to a case navigation listener, so tapping any of
 * the seven menu items invokes the matching listener callback. It also provides a helper that
 * shows a "not available" alert. Subclasses call InitializeMainMenuListeners with their view model
 * and listener to set this up.
 */
using Rendator.Resources;
using System;
using System.Security;
using Xamarin.Forms;

namespace Rendator
{
    public partial class BaseCaseView : BaseView
    {
        /// <summary>
        /// Listener stored for subclasses; the wired commands do not read this field.
        /// </summary>
        protected ICaseNavigationListener iCaseNavigationListener;
        public BaseCaseView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each lambda captures the listener parameter, which shadows the field, so reassigning the
        /// field later leaves the wired commands unchanged.
        /// </summary>
        protected void InitializeMainMenuListeners(BaseCaseViewModel viewModel, ICaseNavigationListener iCaseNavigationListener)
        {
            this.iCaseNavigationListener = iCaseNavigationListener;

            viewModel.DiagonsticsItemCommand = new Command(() =>
            {
                // Every callback gets null sender and null event args.
                iCaseNavigationListener.OnDiagnosticClicked(null, null);
            });

            viewModel.NotesItemCommand = new Command(() =>
            {

                iCaseNavigationListener.OnNotesClicked(null, null);

            });

            viewModel.StatusItemCommand = new Command(() =>
            {

                iCaseNavigationListener.OnStatusClicked(null, null);

            });

            viewModel.ServiceProviderItemCommand = new Command(() =>
            {
                iCaseNavigationListener.OnServiceProviderClicked(null, null);
            });


            viewModel.ComplaintItemCommand = new Command(() =>
            {

                iCaseNavigationListener.OnComplaintClicked(null, null);

            });

            viewModel.EstimateItemCommand = new Command(() =>
            {

                iCaseNavigationListener.OnEstimateClicked(null, null);

            });

           viewModel.AssetOverviewItemCommand = new Command(() =>
            {

                iCaseNavigationListener.OnAssetClicked(null, null);

            });

        }

        protected void ShowDialog(String title)
        {
            // The Task from DisplayAlert is not awaited, so ShowDialog returns before the alert is
            // dismissed.
            DisplayAlert(title, AppResources.MESSAGE_NOT_AVAILABLE, AppResources.CLOSE);

        }


    }
}
