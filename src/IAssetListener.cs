/*
 * Reports taps on an asset's actions, passing the Asset and the tapped sender.
 */
namespace Rendator
{
    public interface IAssetListener
    {
        void OnNewServiceRequestClicked(Asset entity, object sender);

        void OnActiveCaseClicked(Asset entity, object sender);

        void OnDiagnosticClicked(Asset entity, object sender);
    }
}
