/*
 * A popup that checks the mileage, sends the date, mileage and engine hours through AssetService
 * for this asset and operation, and closes itself. It then shows a success or error dialog, and on
 * success it tells the listener to reload the operation hours.
 */
using System;
using Rendator.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Resets a scheduled maintenance of an asset: the service done on a date, at a mileage and
    /// engine hours. The asset overview reloads its operations after a reset.
    /// </summary>
    public partial class ResetOperationDialog : BasePopupView, IServiceResponse
    {
        readonly Asset asset;
        readonly Opeartion opeartion;
        readonly IAssetOverviewListener listener;

        public ResetOperationDialog(Asset asset, Opeartion opeartion, IAssetOverviewListener listener)
        {
            InitializeComponent();
            this.asset = asset;
            this.opeartion = opeartion;
            this.listener = listener;
            operationLabel.Text = opeartion.Title;
            // The service date starts at today.
            serviceDate.Date = DateTime.Today;
        }

        async void OnResetClicked(object sender, EventArgs e)
        {
            double mileage;
            // "" or "abc" fail to parse and "0" or "-5" fail the positive rule, so each shows the
            // mileage error; "1200.5" passes. The typed text, not the parsed number, is what gets
            // sent.
            if (!double.TryParse(entryMileage.Text, out mileage) || mileage <= 0)
            {
                entryMileage.IsError = true;
                entryMileage.LabelText = AppResources.ERROR_MILEAGE;
                return;
            }
            // Disabled so further taps cannot send again while the request is awaited.
            ResetButton.IsEnabled = false;
            var model = new OpeartionPactchModel
            {
                Date = serviceDate.Date.ToString("yyyy-MM-dd"),
                Reading = entryMileage.Text,
                EngineHours = entryHours.Text
            };
            var response = await new AssetService().UpdateAssetOperation(model, this, asset.Id, opeartion.Id);
            // The popup closes before the result dialog, whatever the outcome.
            await PopupNavigation.PopAsync(true);
            if (response.IsSuccess)
            {
                DialogUtils.instance().show(string.Empty, AppResources.UPDATE_OPERATION_SUCCESS);
                // Only a successful reset asks the listener to reload.
                listener.ShouldUpdateOpearationHours();
            }
            else
            {
                DialogUtils.instance().show(AppResources.ERROR, AppResources.UPDATE_OPERATION_ERROR);
            }
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
    }
}
