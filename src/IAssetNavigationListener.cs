/*
 * Event handlers for the six asset-menu entries that BaseAssetViewModel also holds as commands,
 * each taking the usual sender and EventArgs pair.
 */
using System;

namespace Rendator
{
    public interface IAssetNavigationListener
    {
        void OnQRCodeItemClick(object sender, EventArgs e);

        void OnServiceHistoryItemClick(object sender, EventArgs e);

        void OnWarrantyItemClick(object sender, EventArgs e);

        void OnNewServiceRequestClicked(object sender, EventArgs e);

        void OnDiagnosticClicked(object sender, EventArgs e);

        void OnActiveCaseClicked(object sender, EventArgs e);
    }
}
