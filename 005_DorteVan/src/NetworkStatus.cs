using System;
using System.Net.NetworkInformation;

namespace DorteVan
{
    public delegate void NetworkStatusChangedHandler(object sender, NetworkStatusChangedArgs e);

    /// <summary>
    /// Whether the network is available now, told to NetworkStatus.AvailabilityChanged subscribers.
    /// </summary>
    public class NetworkStatusChangedArgs : EventArgs
    {
        public NetworkStatusChangedArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        public bool IsAvailable { get; private set; }
    }

    /// <summary>
    /// The machine's network availability, as the system reports it, and its changes.
    /// </summary>
    public static class NetworkStatus
    {
        private static NetworkStatusChangedHandler availabilityChanged;

        public static bool IsAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// Raised on each change the system reports; the first subscriber starts listening.
        /// </summary>
        public static event NetworkStatusChangedHandler AvailabilityChanged
        {
            add
            {
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                }
                availabilityChanged += value;
            }
            remove
            {
                availabilityChanged -= value;
                if (availabilityChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                }
            }
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            NetworkStatusChangedHandler handler = availabilityChanged;
            if (handler != null)
            {
                handler(null, new NetworkStatusChangedArgs(e.IsAvailable));
            }
        }
    }
}
