// Stand-in for the Plugin.Connectivity package, which the registry does not serve: only the members
// the app calls, answered by System.Net.NetworkInformation.
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : System.EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly IConnectivity current = new Connectivity();

        public static IConnectivity Current => current;

        /// <summary>
        /// Connected while any network interface is up; the loopback one counts, since a server on
        /// this machine is reachable through it.
        /// </summary>
        class Connectivity : IConnectivity
        {
            public Connectivity()
            {
                NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
            }

            public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);

            public event ConnectivityChangedEventHandler ConnectivityChanged;
        }
    }
}
