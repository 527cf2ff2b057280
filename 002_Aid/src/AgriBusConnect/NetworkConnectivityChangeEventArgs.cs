/*
 * Event data that tells handlers whether the device is now connected to a network.
 */
using System;

namespace Aid.AgriBusConnect
{
    public class NetworkConnectivityChangeEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }

        public NetworkConnectivityChangeEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }
    }
}
