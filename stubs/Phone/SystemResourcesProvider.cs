// Stands in for the Android head's system resources (the platform's Device.Styles): none.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// Gives Xamarin.Forms an empty dictionary of system styles.
    /// </summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
