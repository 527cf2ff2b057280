using System;
using System.Threading.Tasks;
using Aid.Ntrip;
using Aid.Rtcm;

namespace GnssCorrection.Client {
    /// <summary>
    /// The correction stream client as the service and the status screens use it: the NTRIP v1,
    /// raw TCP and Hokuren client of GnssCorrectionDataStreamClient under the names those callers
    /// give its settings, status and RTCM output.
    /// </summary>
    public class GnssCorrectionClient : GnssCorrectionDataStreamClient, GnssCorrectionDataStreamClient.IRtcmMessageHandler {
        #region enum
        /// <summary>
        /// The values follow ConnectionProtocolEnum; the service selects them by number.
        /// </summary>
        public enum ConnectionProtocol {
            None,
            TcpRaw,
            NtripV1,
            NtripV2,
            Hokuren
        }

        /// <summary>
        /// The first nine values follow ConnectionStatusEnum. The screens name some of them
        /// otherwise; the states that the stream client never reaches have values of their own.
        /// </summary>
        public enum ConnectionStatus {
            ConnectionStopped,
            ConnectionStarted,
            ConnectionError,
            ReceivingData,
            Unauthorized,
            MissingMountPoint,
            OfflineMountPoint,
            ConnectionTimeout,
            RetryTimesOver,
            Closed,
            PlanError,
            BusyError,
            ConnectionLocked,
            PeriodOver,
            NoUsersId,
            NoExpiryDate,
            Disconnected,
            Ready,
            ConnectingWithoutCredential,

            Idle = ConnectionStopped,
            Inactive = ConnectionStopped,
            Connecting = ConnectionStarted,
            Active = ConnectionStarted,
            Unavailable = ConnectionError,
            Connected = ReceivingData,
            AuthError = Unauthorized,
            Timeout = ConnectionTimeout,
        }
        #endregion

        public GnssCorrectionClient() : base(null) {
            this.RtcmMessageHandler = this;
        }

        /// <summary>
        /// Receives each RTCM message of the stream, in order, each frame in a message of its own.
        /// </summary>
        public Func<RtcmMessage, Task> OnReceivedRtcmMessageAsync {
            get;
            set;
        }

        public ConnectionStatus Status => (ConnectionStatus)base.ConnectionStatus;

        public ConnectionProtocol Protocol {
            get => (ConnectionProtocol)base.ConnectionProtocol;
            set => base.ConnectionProtocol = (ConnectionProtocolEnum)value;
        }

        public new ushort Port {
            get => (ushort)base.Port;
            set => base.Port = value;
        }

        public string Mountpoint {
            get => this.MountPoint;
            set => this.MountPoint = value;
        }

        public string Username {
            get => this.UserName;
            set => this.UserName = value;
        }

        /// <summary>
        /// Set by the service from its remote settings; this client knows one Hokuren server.
        /// </summary>
        public bool HokurenUseOldServer {
            get;
            set;
        }

        /// <summary>
        /// Takes the receiver's GGA sentence that is sent back to the caster.
        /// </summary>
        public void NtripUpdateNmea(string gxggaMessage) {
            this.LastGxggaMessage = gxggaMessage;
            this.SendGgaMessage = !string.IsNullOrEmpty(gxggaMessage);
        }

        public void Stop() {
            this.Stop(retryClear: true);
        }

        void IRtcmMessageHandler.OnRtcmMessageReceived(RtcmMessage rtcmMessage) {
            this.OnReceivedRtcmMessageAsync?.Invoke(rtcmMessage)?.Wait();
        }
    }
}
