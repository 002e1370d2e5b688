/*
 * Shows an asset cell's header and passes each of its three button clicks, with the bound Asset,
 * to a static listener that every header shares. The constructor binds the view to itself, so
 * handlers pass a null asset until a parent supplies an Asset context. Each later context change
 * sets which buttons respond, based on the asset's cases and faults.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    public partial class AssetCellHeader : StackLayout
    {
        /// <summary>
        /// Because this is static, one listener serves every header; while it is null, clicks are
        /// ignored.
        /// </summary>
        public static IAssetListener Listener;

        public AssetCellHeader()
        {
            this.InitializeComponent();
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
                Asset asset = BindingContext as Asset;
                Listener.OnNewServiceRequestClicked(asset, sender);
            }
        }

        void onDiagnosticClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                Asset asset = BindingContext as Asset;
                Listener.OnDiagnosticClicked(asset, sender);
            }
        }

        void onActiveCasesClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                Asset asset = BindingContext as Asset;
                Listener.OnActiveCaseClicked(asset, sender);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not an Asset, such as the view itself set in the constructor,
            // leaves the buttons unchanged.
            Asset asset = BindingContext as Asset;
            if (asset != null)
            {
                activeCasesButton.IsEnabled = asset.HasActiveCases;
                // Exactly one of the two buttons is enabled, so a new request is offered only when
                // the asset has no active cases.
                serviceRequestButton.IsEnabled = !asset.HasActiveCases;
                diagnosticButton.InputTransparent = !asset.HasFaults;
            }
        }
    }
}
