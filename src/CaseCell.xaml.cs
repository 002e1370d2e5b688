/*
 * Shows one case in a list as a grid whose clickable parts forward taps, with the bound case and
 * the tapped view, to a single static listener shared by every cell. Two bindable properties
 * control shortening: when DescriptionEllipsize is on, each change of binding context rewrites the
 * description and complaint labels with shortened text, plus extra cleanup on iOS. Because the
 * listener is static, a screen sets it before taps matter and clears it through RemoveListener
 * when done.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Rendator
{
    public partial class CaseCell : Grid
    {
        /// <summary>
        /// Static, so one listener serves all cells at once; assigning it replaces whatever screen
        /// registered before.
        /// </summary>
        public static ICaseListener Listener;

        public CaseCell()
        {
            InitializeComponent();
            // The cell starts bound to itself; the tap handlers and ellipsizing act on a case only
            // once a Case becomes the binding context, and the handlers pass null otherwise.
            BindingContext = this;
        }

        /// <summary>
        /// Off by default; it is read only inside OnBindingContextChanged, so switching it on later
        /// does not reshorten text already shown.
        /// </summary>
        public static readonly BindableProperty DescriptionEllipsizeProperty = BindableProperty.Create<CaseCell, bool>(
            p => p.DescriptionEllipsize, defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public bool DescriptionEllipsize
        {
            get { return (bool)GetValue(DescriptionEllipsizeProperty); }
            set
            {
                // Equal values are skipped, avoiding a redundant set and an extra change
                // notification.
                if (DescriptionEllipsize == value)
                {
                    return;
                }

                SetValue(DescriptionEllipsizeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maximum description length passed to Ellipsize, 40 unless set; the complaint uses fixed
        /// lengths instead.
        /// </summary>
        public static readonly BindableProperty EllipsizeLengthProperty = BindableProperty.Create<CaseCell, int>(
            p => p.EllipsizeLength, defaultValue: 40, defaultBindingMode: BindingMode.TwoWay);

        public int EllipsizeLength
        {
            get { return (int)GetValue(EllipsizeLengthProperty); }
            set
            {
                if (EllipsizeLength == value)
                {
                    return;
                }

                SetValue(EllipsizeLengthProperty, value);
                OnPropertyChanged();
            }
        }

        public TPLabel UnitLabel
        {
            get
            {
                return unitLabel;
            }
            set
            {
                if (Object.Equals(unitLabel, value))
                {
                    return;
                }
                OnPropertyChanged();
            }
        }

        public TPButton ComplaintLabel
        {
            get
            {
                return complaintLabel;
            }
            set
            {
                if (Object.Equals(complaintLabel, value))
                {
                    return;
                }
                OnPropertyChanged();
            }
        }

        public TPLabel StatusLabel
        {
            get
            {
                return statusLabel;
            }
            set
            {
                if (Object.Equals(statusLabel, value))
                {
                    return;
                }
                OnPropertyChanged();
            }
        }

        public TPButton EstimateLabel
        {
            get
            {
                return estimateLabel;
            }
            set
            {
                if (Object.Equals(estimateLabel, value))
                {
                    return;
                }
                OnPropertyChanged();
            }
        }

        public Label InvoiceLabel
        {
            get
            {
                return invoiceLabel;
            }
            set
            {
                OnPropertyChanged();
            }
        }

        void onUnitIdClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnUnitIdClicked(caseEntity, sender);
            }
        }

		void onComplaintClicked(object sender, EventArgs e)
		{
            var caseEntity = this.BindingContext as Case;

			// Taps on an empty complaint are ignored, so the listener only hears about cases that
			// have complaint text.
			if (Listener != null && !String.IsNullOrEmpty(caseEntity.Complaint)) {
                
				Listener.OnComplaintClicked (caseEntity, sender);
			}
        }

        void onEstimateClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnEstimateClicked(caseEntity, sender);
            }
        }

        void onInvoiceClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnInvoiceClicked(caseEntity, sender);
            }
        }

        async void OnCancelRequestClicked(object sender, EventArgs e)
        {
            // The listener is notified only when this dialog resolves true; the listener check
            // comes after the await, so a listener cleared while the dialog is open is not called.
            var confirm = await DialogUtils.instance().showDialogWithPostiveButton(string.Empty, "Are you sure you want to cancel this request?", "PROCEED", "BACK");

			if (confirm && Listener != null) {
				var caseEntity = this.BindingContext as Case;
				Listener.OnServiceRequestCancelClicked (caseEntity, sender);
			}
        }

        /// <summary>
        /// Clears the shared listener only if its runtime type equals the screen's type, so a
        /// screen leaving does not remove a listener that a different kind of screen has since
        /// installed; the match is by type, not by instance.
        /// </summary>
        public static void RemoveListener(Object screen)
        {
            if (CaseCell.Listener != null && CaseCell.Listener.GetType() == screen.GetType())
            {
                CaseCell.Listener = null;
            }
        }

        protected override void OnBindingContextChanged()
        {
            // Shortening happens only if the flag is already on when the new context arrives.
            if (DescriptionEllipsize)
            {
                onDescritionEllipize();
            }

            base.OnBindingContextChanged();
        }

        void onDescritionEllipize()
        {
            // Leaves the labels untouched unless the context is a Case, for example while the cell
            // is still bound to itself.
            if (null != this.BindingContext && this.BindingContext is Case)
            {
                Case entity = this.BindingContext as Case;
                
                descriptionLabel.Text = entity.Description.Ellipsize(this.EllipsizeLength);
                // The complaint is cut to 25 on every platform before the iOS branch may shorten
                // it further.
                complaintLabel.Text = entity.Complaint.Ellipsize(25);
                Device.OnPlatform(iOS: () =>
                {
                    // Remove carriage returns and show new lines as spaces
                    descriptionLabel.Text = descriptionLabel.Text.Replace("\r", string.Empty);
                    // Because "\r" was removed first, a "\r\n" line break ends up here as a single
                    // space rather than leaving a stray carriage return.
                    descriptionLabel.Text = descriptionLabel.Text.Replace(Environment.NewLine, " ");

                    // On a screen width of exactly 320 the complaint limit drops from 25 to 22.
                    if (DeviceUtils.GetScreenWidth().Equals(320))
                    {
                        complaintLabel.Text = entity.Complaint.Ellipsize(22);
                    }
                });
            }
        }
    }
}
