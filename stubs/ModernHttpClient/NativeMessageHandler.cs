// Stand-in for the ModernHttpClient package, which the registry does not serve: the native handler
// is the framework's HttpClientHandler here, which checks certificates by default.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification)
        {
        }
    }
}
