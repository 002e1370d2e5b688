/*
 * Event handlers for the seven case-menu entries that BaseCaseViewModel also holds as commands,
 * each with the sender and EventArgs of a Xamarin.Forms event.
 */
using System;

namespace Rendator
{
    public interface ICaseNavigationListener
    {
        void OnDiagnosticClicked(object sender, EventArgs e);

        void OnNotesClicked(object sender, EventArgs e);

        void OnStatusClicked(object sender, EventArgs e);

        void OnServiceProviderClicked(object sender, EventArgs e);

        void OnComplaintClicked(object sender, EventArgs e);

        void OnEstimateClicked(object sender, EventArgs e);

        void OnAssetClicked(object sender, EventArgs e);
    }
}
