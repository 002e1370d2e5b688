/*
 * Opens the page a push-notification message points to, marks the message read, and deletes
 * messages. The protected entry points read the page's BindingContext as a BaseMessagesViewModel
 * into the viewModel field. The private navigation helpers then use that field to fetch a case,
 * asset, note or service request and push the matching page. Each helper shows the loader,
 * fetches, pushes on success or shows an error dialog on failure, and then hides the loader.
 */
using Rendator.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Rendator.Enum;

namespace Rendator
{
    public partial class BaseMessagesView : BaseView
    {
        /// <summary>
        /// Set only by ShouldNavigatePushNotification and DeleteMessage, so the private helpers
        /// depend on one of them running first.
        /// </summary>
        BaseMessagesViewModel viewModel;
        public BaseMessagesView()
        {
            InitializeComponent();
       }

        protected async Task ShouldNavigatePushNotification(Message notification)
        {
            viewModel = BindingContext as BaseMessagesViewModel;

            // The enum's zero value opens the case overview. A value matching no branch skips
            // navigation, but the message is still marked read.
            if (notification.HandleNavigation == default(NavigateTo))
            {
              await  NavigateToCaseOverView(notification);
            }

            else if (notification.HandleNavigation == NavigateTo.ASSET)
            {
               await NavigateToAssetOverview(notification);
            }
            else if (notification.HandleNavigation == NavigateTo.NOTE)
            {
                await NavigateToSingleNote(notification);
            }
           else if (notification.HandleNavigation == NavigateTo.ESTIMATE)
            {
                await NavigateToEstimateScreen(notification);
            }

           else if (notification.HandleNavigation == NavigateTo.SERVICE_REQUEST)
            {
                await NavigateToServiceRequestScreen(notification);
            }


            // Runs after any navigation attempt, whether or not the fetch succeeded.
            await SetMessageStatusAsRead(notification);

        }

        async Task NavigateToCaseOverView(Message notification)
        {
            App.CurrentApp.ShowLoader();
            // The fetch returns success as a bool and stores the loaded case in SelectedCase,
            // which is then passed to the new page.
            if ( await viewModel.getCaseObject(notification.CaseId))
            {
                 await AwaitedPush(new CaseDetailView(viewModel.SelectedCase, false), true);
            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
            }
            App.CurrentApp.HideLoader();

        }

        async Task NavigateToServiceRequestScreen(Message notification)
        {
            App.CurrentApp.ShowLoader();
            // The service request is looked up by the message's CaseId, and the result is shown in
            // a CaseDetailView built from SelectedCase.
            if (await viewModel.getServiceRequestObject(notification.CaseId))
            {
                await AwaitedPush(new CaseDetailView(viewModel.SelectedCase, false), true);
            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, AppResources.SERVICE_REQUEST_NOT_FOUND);
            }
            App.CurrentApp.HideLoader();
        }

        async Task NavigateToAssetOverview(Message notification)
        {
            App.CurrentApp.ShowLoader();
            if (await viewModel.getAssetObject(notification.AssetId))
            {
                await AwaitedPush(new AssetOverviewView(viewModel.SelectedAsset), true);
            }
            else
            {
              DialogUtils.instance().show(AppResources.ERROR, AppResources.ASSET_NOT_FOUND);
            }
            App.CurrentApp.HideLoader();
        }

        async Task NavigateToSingleNote(Message notification)
        {
            App.CurrentApp.ShowLoader();
            if (await viewModel.getCaseObject(notification.CaseId))
            {
                // getNote also receives the CaseId. If it returns false, nothing is pushed and no
                // dialog is shown, but the loader is still hidden.
                if(await viewModel.getNote(notification.CaseId))
                {
                    await AwaitedPush(new SingleNoteView(viewModel.SelectedNote, viewModel.SelectedCase), true);
                }

            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
            }
            App.CurrentApp.HideLoader();
        }

        async Task NavigateToEstimateScreen(Message notification)
        {
            App.CurrentApp.ShowLoader();
            if (await viewModel.getCaseObject(notification.CaseId))
            {
                await AwaitedPush(new EstimateView(viewModel.SelectedCase, false), true);
            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, AppResources.CASE_NOT_FOUND);
            }
            App.CurrentApp.HideLoader();
        }

        async Task SetMessageStatusAsRead(Message notification)
        {
            await viewModel.SetMessageStatusAsRead(notification.MessageId);
            // The badge count is refreshed only when an app instance exists.
            if (App.CurrentApp != null)
            {
                App.CurrentApp.UpdatePushNotificationCount();
            }
        }



        protected async Task DeleteMessage(Message notification)
        {
            App.CurrentApp.ShowLoader();
            // Read again here because deletion can run without the navigation path having set the
            // field.
            viewModel = BindingContext as BaseMessagesViewModel;
            var messageDeleted = await viewModel.DeleteMessage(notification.MessageId);
            // The loader is hidden before either result dialog is shown.
            App.CurrentApp.HideLoader();
            if (messageDeleted)
            {
                await DialogUtils.instance().showDialog(String.Empty, AppResources.MESSAGE_DELETED_SUCCESSFULLY);
                // The count update and the list refresh run only after the awaited dialog call
                // completes.
                if(App.CurrentApp != null)
                {
                    App.CurrentApp.UpdatePushNotificationCount();
                }
                // Calls the view model's pull-to-refresh handler after the deletion.
                viewModel.OnPullToRefresh();
            }
            else
            {
              await DialogUtils.instance().showDialog(AppResources.ERROR, AppResources.ERROR_DELETING_MESSAGE);
            }
        }


    }
}
