/*
 * Callbacks from a provider card or row: provider selected, active cases tapped, phone tapped.
 */
namespace Rendator
{
    public interface IServiceProviderSelector
    {
        void onServiceProviderSelected(ServiceProvider provider, object sender);

        void onActiveCasesClicked(ServiceProvider provider, object sender);

        void onPhoneNumberClicked(object sender);
    }
}
