/*
 * Backs a screen that shows the QR code of one selected asset, with a header built from the
 * asset's unit id. The constructor copies the asset's QRCodeImageUrl into a notifying property,
 * while QRCode and IsLoading are set from outside. IsLoading is mirrored into IsBusy so one flag
 * drives both indicators. When the network comes back, the OnNetworkResume command is run, so it
 * must be assigned before that happens.
 */
using System;
using Rendator;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
	public class QRCodeViewModel : BaseAssetViewModel
    {
        bool isLoading;
        public Asset selectedAsset;
        ImageSource qRCode;
        string qRCodeImageUrl;
        Command onNetworkResume;

        public QRCodeViewModel (Asset selectedAsset)
		{
            this.selectedAsset = selectedAsset;
            QRCodeImageUrl = this.selectedAsset.QRCodeImageUrl;
		}

        public ImageSource QRCode
        {
            get { return qRCode; }
            set
            {
                if (Equals(qRCode, value))
                {
                    return;
                }
                qRCode = value;
                OnPropertyChanged("QRCode");
            }
        }

        public override string Title
        {
            get
            {

                return AppResources.QR_CODE;
            }
        }

        public string SubHeaderTitle
        {
            get { return AppResources.UNIT; }
        }

        public string SubHeaderId
        {
            get
            {
                // A UnitId of 42 is shown as "#42".
                return string.Format("#{0}", this.selectedAsset.UnitId);
            }
        }

        public string QRCodeImageUrl
        {
            get { return qRCodeImageUrl; }
            set
            {
                // Ordinal comparison means any change in character or case counts as new and
                // raises a notice.
                if (string.Equals(qRCodeImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                qRCodeImageUrl = value;
                OnPropertyChanged("QRCodeImageUrl");
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                {
                    return;
                }
				isLoading = value;
				OnPropertyChanged("IsLoading");
				// IsBusy follows IsLoading only after the IsLoading notice, and only when the
				// value actually changed.
				IsBusy = isLoading;
            }
        }

        public Command OnNetworkResume
        {
            get { return onNetworkResume; }
            set
            {
				if (Equals(onNetworkResume, value))
				{
					return;
				}
				onNetworkResume = value;
				OnPropertyChanged("OnNetworkResume");
            }
        }

    	protected override void OnNetworkConnectionResume()
		{
			base.OnNetworkConnectionResume();
			// The command is executed with a null parameter, so its handler must not rely on one.
			OnNetworkResume.Execute(null);
		}
	}
}
