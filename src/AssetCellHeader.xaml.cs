using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class AssetCellHeader : StackLayout
    {
        /// <summary>
        /// Shared by every header; while it is null, all button taps are ignored.
        /// </summary>
        public static IAssetListener Listener;

        public AssetCellHeader()
        {
            this.InitializeComponent();
            // Until an Asset is bound, the handlers pass a null asset and the button states are
            // left untouched.
            BindingContext = this;
        }

        public TPButton ServiceRequestButton { get { return serviceRequestButton; } }
        public SeverityIndicator DignosticButton { get { return diagnosticButton; } }
        public TPButton ActiveCasesButton { get { return activeCasesButton; } }
        public TPLabel UnitLabel { get{ return unitLabel; } }

        void onNewServiceRequestClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                Asset as_ = BindingContext as Asset;
                Listener.OnNewServiceRequestClicked(as_, sender);
            }
        }

        void onDiagnosticClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                Asset as_ = BindingContext as Asset;
                Listener.OnDiagnosticClicked(as_, sender);
            }
        }

        void onActiveCasesClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                Asset as_ = BindingContext as Asset;
                Listener.OnActiveCaseClicked(as_, sender);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            Asset as_ = BindingContext as Asset;
            // If the context is not an Asset, the buttons keep whatever state they had before.
            if (as_ != null)
            {
                // Exactly one of these two buttons is enabled: a new service request only when the
                // asset has no active cases.
                activeCasesButton.IsEnabled = as_.HasActiveCases;
                serviceRequestButton.IsEnabled = !as_.HasActiveCases;
                // Taps pass through when the asset has no faults.
                diagnosticButton.InputTransparent = !as_.HasFaults;
            }
        }
    }
}
