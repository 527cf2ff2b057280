/*
 * Watches Android callbacks for validated networks and forwards connectivity changes to the app's
 * connect session, but only after the application reports its start-up sequence finished. Enable
 * must run first: it stores the context, registers the callback and seeds the last known state
 * from MAUI Connectivity. OnAvailable and OnLost use that state to drop repeated online notices.
 */
namespace Aid.AgriBusNavi
{
    using Android.Content;
    using Android.Net;
    using Aid.AgriBusConnect;
    using Microsoft.Maui.Networking;

    public class ConnectionStateMonitor : ConnectivityManager.NetworkCallback
    {
        private Context ContextHomeActivity;

        private NetworkRequest NetworkRequest;

        private ConnectivityManager Cm;

        private NetworkStatusEnum? PreviousNetworkState;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStateMonitor"/> class.
        /// </summary>
        public ConnectionStateMonitor()
        {
            var builder = new NetworkRequest.Builder();
            // Limits callbacks to networks the system has validated as reaching the internet.
            builder.AddCapability(NetCapability.Validated);
            this.NetworkRequest = builder.Build();
        }

        public void Enable(Context context)
        {
            this.ContextHomeActivity = context;
            this.Cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            this.Cm?.RegisterNetworkCallback(this.NetworkRequest, this);

            // Seeding the state means a network already online at registration produces no
            // OnAvailable update.
            this.PreviousNetworkState = Connectivity.NetworkAccess == NetworkAccess.Internet ? NetworkStatusEnum.Online : NetworkStatusEnum.NoNetwork;
        }

        public void Disable()
        {
            this.Cm.UnregisterNetworkCallback(this);
        }

        public override void OnAvailable(Network network)
        {
            // Skips repeats, such as a second network appearing while already online.
            if (this.PreviousNetworkState == NetworkStatusEnum.Online)
                return;

            var app = (AgriBusNaviApplication)this.ContextHomeActivity.ApplicationContext;
            if (app?.HasFinisedStartUpSequence == true)
            {
                app?.NaviService?.ConnectSession?.UpdateNetworkState(network);
                // Before start-up finishes the state stays unchanged, so a later callback can
                // still report.
                this.PreviousNetworkState = NetworkStatusEnum.Online;
            }
        }

        public override void OnLost(Network network)
        {
            var app = (AgriBusNaviApplication)this.ContextHomeActivity.ApplicationContext;
            if (app?.HasFinisedStartUpSequence == true)
            {
                // Verifica se la conoessione con internet è Lost o se esiste ancora
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    return;

                app?.NaviService?.ConnectSession?.UpdateNetworkState(network);

                // Resetting to NoNetwork lets the next OnAvailable pass its guard and notify
                // again.
                this.PreviousNetworkState = NetworkStatusEnum.NoNetwork;
            }
        }
    }
}
