/*
 * Shows a popup where the user enters a new unit number for an asset, sends it as a patch through
 * AssetService, then closes and reports the outcome. Pressing return in the entry, losing focus on
 * iOS, or the update button all go through OnUpdateClicked, which the update button's
 * InputTransparent flag guards against repeat submissions.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace Rendator
{
	public partial class UpdateUnitNumberDialog : BasePopupView, IServiceResponse
	{

		#region Private Fields

		// The private copy of the asset
		Asset asset;

		#endregion Private Fields

		#region Constructor

		// This constructor receives an asset
		public UpdateUnitNumberDialog (Asset asset)
		{
			InitializeComponent ();

			this.asset = asset;
			unitLabel.Text = string.Format("#{0}", asset.UnitId);
			entryUnitNumber.Entry.Completed += (sender, e) => {
				entryUnitNumber.Entry.Unfocus();
				OnUpdateClicked(null, null);
			};

			// Device.OnPlatform with one action runs it only on iOS.
			entryUnitNumber.Entry.Unfocused += (sender, e) => Device.OnPlatform(() => OnUpdateClicked(null, null));

		}

		#endregion Constructor

		#region Interface Implementation

		public void Failure(Error error)
		{
		}

		public void Success(BaseEntity entity)
		{
		}

		#endregion Interface Implementation
			
		#region Private Methods

		void OnUpdateClicked(object sender, EventArgs e)
		{
			// InputTransparent is set once a request starts, so later triggers are ignored.
			if (this.UpdateButton.InputTransparent == true) {
				return;
			}
			
			entryUnitNumber.Unfocus();
			// Empty input sends nothing and leaves the dialog open.
			if (!string.IsNullOrEmpty(entryUnitNumber.Text)) {
				OnUpdateUnitNumber();
			}
		}

		async void OnUpdateUnitNumber()
		{
			ActivityLoader.IsRunning = true;
			this.CancelButton.InputTransparent = true;
			// The buttons are never restored, because the popup closes after the response.
			this.UpdateButton.InputTransparent = true;

			AssetService service = new AssetService();
			PatchModel model = new PatchModel();
			model.unitNumber = entryUnitNumber.Text;
			// The result is read from the response, since Success and Failure do nothing.
			var response = await service.UpdateUnitNumber(model, this, asset.Id);
			ActivityLoader.IsRunning = false;
			Device.BeginInvokeOnMainThread(async () => {
				await PopupNavigation.PopAsync(true);
				if (response.IsSuccess) {
					DialogUtils.instance().show(string.Empty, Rendator.Resources.AppResources.ASSET_NUMBER_UPDATED);
					TotalAssetsView.HasUnitIdUpdate = true;
				} else {

					DialogUtils.instance().show(Rendator.Resources.AppResources.ERROR, Rendator.Resources.AppResources.ERROR_UNIT_NUMBER_UPDATE);
				}
			});
		}


		protected override bool OnBackgroundClicked()
		{
			// Returning false keeps the popup open on background taps.
			return false;
		}

		#endregion Private Methods
	}
}
