/*
 * Connects the shared AgriBusGPlusCore decoder and estimator to a Bluetooth SPP link taken from
 * the navigation service. HookBluetoothRxDataHandler makes this object the link's receive handler,
 * so OnReceived appends incoming bytes to MessageDecoder. DoMessageHandle drains the decoder,
 * passing each message first to the base HandleMessage and then to a local dispatcher that answers
 * device-authentication requests. Authentication replies, firmware-version requests and RTK-mode
 * requests are all written under one lock. Update copies the IMU settings into the core before the
 * base update, and the IPositionAndAttitudeHandler members forward to the base class.
 */
using Aid.AgriBusGPlus;
using Aid.BluetoothSpp;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Rtcm;
using System;

namespace Aid.AgriBusNavi
{
    public class AgriBusGMini : AgriBusGPlusCore, IBluetoothSppRxDataHandler, IPositionAndAttitudeHandler
    {
        private AgriBusNaviService NaviService { get; set; }
        /// <summary>
        /// Read once in the constructor and may be null; each send path checks it and skips the
        /// write when it is absent.
        /// </summary>
        private BluetoothSppService? BluetoothSppService { get; set; }

        /// <summary>
        /// Every Write in this class takes this lock, so one frame is written completely before
        /// another write from a different thread can begin.
        /// </summary>
        private object BluetoothSppWriteSyncRoot { get; } = new object();

        public AgriBusGMini(AgriBusNaviApplication naviApplication, AgriBusNaviService naviService)
        {
            // A null naviService throws here, before the link is read from it.
            this.NaviService = naviService ?? throw new ArgumentNullException();
            BluetoothSppService = NaviService.BluetoothSppService;
        }

        private void GPlusMessageRxEvent(AgriBusGPlusMessage msg)
        {
            // Only DeviceAuthentication is handled here; other message types are left to the base
            // HandleMessage, which DoMessageHandle calls first.
            switch ((MessageTypeEnum)msg.MessageType)
            {
                case MessageTypeEnum.DeviceAuthentication:
                    // Rebuilds the reply's bytes so that the buffer written below is current.
                    DeviceAuthentication.UpdateBinaryData();
                    // The authentication reply is written under BluetoothSppWriteSyncRoot when the
                    // link service is present, and it is sent even if the connection state is
                    // not checked first.
                    if (BluetoothSppService != null)
                    {
                        lock (BluetoothSppWriteSyncRoot)
                        {
                            BluetoothSppService.Write(DeviceAuthentication.BinaryData);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        private void MessageRxEvent(IBinaryMessage? msg)
        {
            // Null messages and messages of other types are ignored.
            if (msg is AgriBusGPlusMessage agri_msg)
            {
                GPlusMessageRxEvent(agri_msg);
            }
        }

        void IBluetoothSppRxDataHandler.OnReceived(byte[] buffer, int startIndex, int length)
        {
            // Decoding starts at startIndex of the buffer and reads length bytes.
            MessageDecoder.AppendByteArray(buffer, startIndex, length);
        }

        public void HookBluetoothRxDataHandler()
        {
            // The null-forgiving operator gives no check, so a missing link throws here rather
            // than being skipped as in the send methods.
            NaviService.BluetoothSppService!.RxDataHandler = this;
        }

        public void DoMessageHandle(ILogger logger)
        {
            // Keeps calling GetNextMessage until it yields null, so one call handles every message
            // the decoder can return at that moment.
            do
            {
                MessageDecoder.GetNextMessage(out var msg);
                if (msg != null)
                {
                    // Base handling runs before the local dispatcher, so the core has already seen
                    // a message before any authentication reply is built for it.
                    HandleMessage(msg);
                    MessageRxEvent(msg);
                }
                else
                {
                    break;
                }
            } while (true);
        }

        public override void Update(ulong elapsedTime)
        {
            // Settings are read again on every call, so edited IMU settings take effect on the
            // next Update; null Settings throws.
            MountingFace = NaviService.Settings!.ImuSettings.MountingFace;
            DeviceFace = NaviService.Settings!.ImuSettings.DeviceFace;
            MountingAttitude = NaviService.Settings!.ImuSettings.MountingAttitude;
            ImuGyroDrift = NaviService.Settings!.ImuSettings.GyroDrift;

            base.Update(elapsedTime);
        }

        public void SendFwVersionRequest(AddressEnum address)
        {
            // When the link is missing or not Connected, the request is dropped with no queueing
            // or retry.
            if (BluetoothSppService != null && BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected)
            {
                var msg = new RequestMessage(MessageTypeEnum.DeviceFwVersion, address: address);
                msg.UpdateBinaryData();
                // The CRC step runs after the binary data is built, so it works on the freshly
                // built bytes.
                msg.UpdateCrc24();

                lock (BluetoothSppWriteSyncRoot)
                {
                    BluetoothSppService.Write(msg.BinaryData);
                }
            }
        }

        public void SendRtkModeRequest()
        {
            if (BluetoothSppService != null && BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected)
            {
                // No address is passed here, unlike the firmware request, so the constructor's
                // default is used.
                var msg = new RequestMessage(MessageTypeEnum.DeviceRtkMode);
                msg.UpdateBinaryData();
                msg.UpdateCrc24();

                lock (BluetoothSppWriteSyncRoot)
                {
                    BluetoothSppService.Write(msg.BinaryData);
                }
            }
        }

        #region IPositionAndAttitudeHandler

        /// <summary>
        /// These explicit members expose base-class state through the interface; each setter writes
        /// directly to the core.
        /// </summary>
        GnssProperties IPositionAndAttitudeHandler.CalculatedGnssProperties => CalculatedGnssProperties;

        GnssProperties IPositionAndAttitudeHandler.GnssPropertiesSource => GnssPropertiesSource;

        Vector3 IPositionAndAttitudeHandler.GnssAntennaPosFromRefPoint { get => GnssAntennaPosFromRefPoint; set => GnssAntennaPosFromRefPoint = value; }
        Attitude IPositionAndAttitudeHandler.GnssAntennaAttitudeOffset { get => GnssAntennaAttitudeOffset; set => GnssAntennaAttitudeOffset = value; }
        MobileStatus.DirectionEnum IPositionAndAttitudeHandler.Direction => Direction;

        bool IPositionAndAttitudeHandler.UseGeoMagHeading { get => UseGeoMagHeading; set => UseGeoMagHeading = value; }
        float IPositionAndAttitudeHandler.MagOffset { get => MagOffset; set => MagOffset = value; }
        ImuSourceEnum IPositionAndAttitudeHandler.ImuSource { get => ImuSource; set => ImuSource = value; }

        double IPositionAndAttitudeHandler.SingleAntennaHeadingLowPassFilterRatio { get => SingleAntennaHeadingLowPassFilterRatio; set => SingleAntennaHeadingLowPassFilterRatio = value; }
        double IPositionAndAttitudeHandler.ImuAccelLowPassFilterRatio { get => ImuAccelLowPassFilterRatio; set => ImuAccelLowPassFilterRatio = value; }
        double IPositionAndAttitudeHandler.ImuGyroLowPassFilterRatio { get => ImuGyroLowPassFilterRatio; set => ImuGyroLowPassFilterRatio = value; }

        void IPositionAndAttitudeHandler.UpdateMobileStatus(MobileStatus mobileStatus, Vector3 refPositionOffset)
        {
            // Forwards unchanged to the base implementation, as does EstimatePositionAndAttitude
            // below.
            base.UpdateMobileStatus(mobileStatus, refPositionOffset);
        }

        void IPositionAndAttitudeHandler.EstimatePositionAndAttitude(double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset)
        {
            base.EstimatePositionAndAttitude(forecastTime, out heading, out roll, out pitch, out positionOffset);
        }

        #endregion
    }
}
