/*
 * Asset page that shows the selected asset's QR code, decoded from a base64 string stored in
 * QRCodeImageUrl. Its buttons lead to the asset overview, service history, new service request,
 * diagnostics, active cases and warranty pages. Each page is pushed only when the asset has
 * matching data, and RemovePageAtOffset(1) follows the push; otherwise a dialog titled for that
 * section appears. On network resume the image source is rebuilt so the QR code reloads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
	public partial class QRCodeView : BaseAssetView, IAssetNavigationListener
	{
		QRCodeViewModel viewModel;

		public QRCodeView(Asset selectedAsset)
		{
			InitializeComponent();

			viewModel = new QRCodeViewModel(selectedAsset);
			InitalizeMainMenu(viewModel, this);

			// Each read of ImageSource builds a new stream-backed source, or null when the string
			// is empty or not base64.
			viewModel.QRCode = ImageSource;

			BindingContext = viewModel;

			viewModel.OnNetworkResume = new Command(() =>
			{
				// Clearing Source and then assigning a freshly built source makes the image
				// control load the QR code again.
				QRImage.Source = null;
				QRImage.Source = ImageSource;
			});
		}

		#region TopBar implementation

		protected override bool ShouldShowBackButton()
		{
			return true;
		}


		public async void OnSubHeaderTapped(object sender, EventArgs args)
		{
			// An AssetOverviewView already in the stack is reused, and a new one is pushed only if
			// none could be popped to.
			var isReopened = await AwaitedPopToPage(typeof(AssetOverviewView));

			if (!isReopened)
			{
				await AwaitedPush(new AssetOverviewView(viewModel.selectedAsset), sender as View);
			}
		}

		#endregion

		Xamarin.Forms.ImageSource image;

		public Xamarin.Forms.ImageSource ImageSource
		{
			get
			{

 if (!String.IsNullOrEmpty(viewModel.selectedAsset.QRCodeImageUrl))
			{
				// Only the text after the first comma is checked, so a prefix such as
				// "data:image/png;base64," is skipped; with no comma, IndexOf gives -1 and the
				// whole string is checked.
				if ( EncodingHelper.IsBase64(viewModel.selectedAsset.QRCodeImageUrl.Substring(viewModel.selectedAsset.QRCodeImageUrl.IndexOf(',') + 1 )))
				{
				image = ImageSource.FromStream(() =>
				{
					// Decoding happens inside the stream factory, each time the image asks for its
					// stream, using the same substring as the check above.
					byte[] byteArray =  Convert.FromBase64String(viewModel.selectedAsset.QRCodeImageUrl.Substring(viewModel.selectedAsset.QRCodeImageUrl.IndexOf(',') + 1));
					return new System.IO.MemoryStream (byteArray);
				});
	
				return image;
				}
				else
				{
					return null;
				}
			}
				else
				{
					return null;
				}

				}
			}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			setBlankIcon();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			setMenuIcon();
		}

		#region Click Events

		public void OnServiceHistoryItemClick(object sender, EventArgs e)
		{
			if (viewModel.selectedAsset.ServiceHistoryCount > 0)
			{
				Push(new ServiceHistoryView(viewModel.selectedAsset));
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(Rendator.Resources.AppResources.SERVICE_HISTORY);
			}
		}

		public async void OnNewServiceRequestClicked(object sender, EventArgs e)
		{
			// Nothing happens while the total asset list is flagged for refresh.
			if (TotalAssetsView.shouldRefreshTotalAssetList)
			{
				return;
			}
			if (viewModel.selectedAsset.HasActiveCases)
			{
				ShowDialog(Rendator.Resources.AppResources.TITLE_NEW_SERVICE_REQUEST);
			}
			else
			{
				await AwaitedPush(new ServiceRequestView(viewModel.selectedAsset), sender as Button);
				RemovePageAtOffset(1);
			}
		}

		public async void OnDiagnosticClicked(object sender, EventArgs e)
		{
			if (viewModel.selectedAsset.HasFaults)
			{
				await AwaitedPush(new DiagnosticView(viewModel.selectedAsset), sender as View);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(Rendator.Resources.AppResources.TITLE_DIAGNOSTIC);
			}
		}

		public async void OnActiveCaseClicked(object sender, EventArgs e)
		{
			if (viewModel.selectedAsset.HasActiveCases)
			{
				await AwaitedPush(new ActiveCasesView(viewModel.selectedAsset), sender as Button);
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(Rendator.Resources.AppResources.TITLE_ACTIVE_CASES);
			}
			
		}

		public void OnWarrantyItemClick(object sender, EventArgs e)
		{
			if (viewModel.selectedAsset.WarrantyCount > 0)
			{
				Push(new WarrantyView(viewModel.selectedAsset));
				RemovePageAtOffset(1);
			}
			else
			{
				ShowDialog(Rendator.Resources.AppResources.TITLE_WARRANTY);
			}
		}

		public void OnQRCodeItemClick(object sender, EventArgs e)
		{
			
		}

		#endregion

	}
}
