/*
 * Carries a network status change as previous and current values, fixed after construction.
 */
using System;

namespace Aid.AgriBusConnect {
    public class NetworkStatusChangedEventArgs : EventArgs {
        public NetworkStatusEnum CurrentStatus { get; private set; }
        public NetworkStatusEnum LastStatus { get; private set; }

        /// <summary>
        /// Takes the previous status first, then the current one.
        /// </summary>
        public NetworkStatusChangedEventArgs(NetworkStatusEnum lastStatus,
            NetworkStatusEnum currentStatus) {
            this.CurrentStatus = currentStatus;
            this.LastStatus = lastStatus;
        }

    }
}
