/*
 * Callback raised when a service provider is selected on the map.
 */
namespace Rendator
{
    public interface IServiceProviderSelectorMap
    {
        void onServiceProviderSelectedFromMap(ServiceProvider provider, object sender);
    }
}
