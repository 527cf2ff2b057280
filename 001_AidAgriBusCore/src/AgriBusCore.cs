using System;
using Aid.AgriBusNavi;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Rtcm;

namespace Aid.AgriBusCore
{
    /// <summary>
    /// The device as the app sees it: the bytes it sends are decoded by MessageDecoder, and
    /// HandleMessage copies each message into the typed instance that the app reads. Acks go to
    /// AckMessageQueue, where a command waits for them. The connection itself belongs to the
    /// derived class.
    /// </summary>
    public class AgriBusCore
    {
        #region Decoding
        public MessageDecoder MessageDecoder { get; } = new MessageDecoder();

        public AckMessageQueue AckMessageQueue { get; } = new AckMessageQueue();
        #endregion

        #region Received status
        public AutoDriveSteerStatusMessage AutoDriveSteerStatus { get; } = new AutoDriveSteerStatusMessage();

        public AutoSteerMotorStatusMessage AutoSteerMotorStatus { get; } = new AutoSteerMotorStatusMessage();

        public HxgnSteerStatusMessage HxgnSteerStatus { get; } = new HxgnSteerStatusMessage();

        public KeyaSteerStatusMessage KeyaSteerStatus { get; } = new KeyaSteerStatusMessage();

        public MamSteerStatusMessage MamSteerStatus { get; } = new MamSteerStatusMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Mam);

        public HxgnSafetyFeedbackMessage HxgnSafetyFeedbackMessage { get; } = new HxgnSafetyFeedbackMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Can1);

        public NtripClientStatusMessage NtripClientStatus { get; } = new NtripClientStatusMessage();

        public ModemStatusMessage ModemStatus { get; } = new ModemStatusMessage();

        public RtkModeMessage RtkModeMessage { get; } = new RtkModeMessage();

        /// <summary>
        /// The firmware of the device's two controllers: the communication one (first MCU
        /// address) and the GNSS one (second MCU address).
        /// </summary>
        public FwVersionMessage FwVersionEsp { get; } = new FwVersionMessage(AddressEnum.Navi, AddressEnum.MCU1);

        public FwVersionMessage FwVersionNxp { get; } = new FwVersionMessage(AddressEnum.Navi, AddressEnum.MCU2);

        public DigitalInDataMessage DigitalInDataMessage { get; } = new DigitalInDataMessage();

        /// <summary>
        /// The switch state of each digital input; a press that has been released reads
        /// PressCompleted until the reader resets it.
        /// </summary>
        public DigitalInSWStateTypeEnum[] DigitalInSWState { get; } = new DigitalInSWStateTypeEnum[DigitalInDataMessage.MaxDigitalInChannels];

        public FWUpdateStatusMessage FWUpdateStatus { get; } = new FWUpdateStatusMessage();

        public AutoDriveSteerSwitchMessage AutoDriveSteerSwitchMessage { get; } = new AutoDriveSteerSwitchMessage();

        /// <summary>
        /// Null until the device has answered a device info request.
        /// </summary>
        public GPlusDeviceInfoValueMessage GPlusDeviceInfoValueMessage { get; set; }

        public UbxNavSatMessage Gnss1UbxNavSatMessage { get; } = new UbxNavSatMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss1);

        public UbxNavSatMessage Gnss2UbxNavSatMessage { get; } = new UbxNavSatMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss2);

        /// <summary>
        /// What the NMEA sentences of the device's receiver tell: fix quality, satellites,
        /// position and time.
        /// </summary>
        public GnssProperties Gnss1Properties { get; } = new GnssProperties();

        public UbxNavPvtMessage Gnss1UbxNavPvtMessage { get; } = new UbxNavPvtMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss1);

        public UbxNavPvtMessage Gnss2UbxNavPvtMessage { get; } = new UbxNavPvtMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss2);

        /// <summary>
        /// The moving-baseline report of the second receiver, which gives the heading between the
        /// two antennas.
        /// </summary>
        public UbxNavRelposNedMessage UbxNavRelposNedMessage { get; } = new UbxNavRelposNedMessage(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss2);

        public GnssMblStatusEnum HeadingStatus => UbxNavRelposNedMessage.Available ? UbxNavRelposNedMessage.HeadingStatus : GnssMblStatusEnum.None;

        public float? MultiAntennaHeading => UbxNavRelposNedMessage.Available ? UbxNavRelposNedMessage.MultiAntennaHeading : null;
        #endregion

        #region IMU
        private const double AccelLowPassFilterBaseTime = 1000d;
        private const double GyroLowPassFilterBaseTime = 1000d;

        public ImuMountingFaceEnum MountingFace { get; set; } = ImuMountingFaceEnum.Floor;

        public ImuDeviceFaceEnum DeviceFace { get; set; } = ImuDeviceFaceEnum.Top;

        public Attitude MountingAttitude { get; set; } = Attitude.Zero;

        public Vector3 GnssAntennaPosFromRefPoint { get; set; } = Vector3.Zero;

        public Attitude GnssAntennaAttitudeOffset { get; set; } = Attitude.Zero;

        public ImuDimensionConverter ImuDimensionConv { get; } = new ImuDimensionConverter();

        public double SingleAntennaHeadingLowPassFilterRatio { get; set; } = 0.5d;

        public double ImuAccelLowPassFilterRatio { get; set; } = 0.25d;

        public double ImuGyroLowPassFilterRatio { get; set; } = 0.25d;

        /// <summary>
        /// The last values from the device's IMU, in its own axes.
        /// </summary>
        public Vector3 ImuAccelRaw { get; private set; } = Vector3.Zero;

        public Attitude ImuGyroRaw { get; private set; } = Attitude.Zero;

        /// <summary>
        /// The raw values turned to the vehicle's axes by the mounting and device faces.
        /// </summary>
        public Vector3 ImuAccelRawConverted => ImuDimensionConv.Convert(ImuAccelRaw);

        public Attitude ImuGyro
        {
            get
            {
                var gyro = ImuDimensionConv.Convert(new Vector3(ImuGyroRaw.X, ImuGyroRaw.Y, ImuGyroRaw.Z));
                return new Attitude(gyro.X, gyro.Y, gyro.Z);
            }
        }

        public Attitude ImuGyroDrift { get; set; } = Attitude.Zero;

        public Attitude ImuGyroCalibrated => ImuGyro - ImuGyroDrift;

        /// <summary>
        /// Low-pass filtered by Update: the acceleration in the vehicle's axes and the gyro.
        /// </summary>
        public Vector3 ImuAccel { get; private set; } = Vector3.Zero;

        public Attitude ImuGyroLowPass { get; private set; } = Attitude.Zero;

        /// <summary>
        /// Degrees, from the filtered gravity, less the mounting attitude.
        /// </summary>
        public float ImuRoll { get; private set; }

        public float ImuPitch { get; private set; }
        #endregion

        #region Position and attitude
        private const double HeadingLowPassFilterBaseTime = 2000d;

        /// <summary>
        /// The received GNSS values, and the ones Update makes of them with the antenna offsets and
        /// the filters.
        /// </summary>
        public GnssProperties GnssPropertiesSource => Gnss1Properties;

        public GnssProperties CalculatedGnssProperties { get; } = new GnssProperties();

        /// <summary>
        /// The course over ground that the receiver reports (0 before it reports one).
        /// </summary>
        public float SingleAntennaHeadingFromPosition => GnssPropertiesSource.SingleAntennaHeading ?? 0;

        public MobileStatus.DirectionEnum Direction { get; private set; } = MobileStatus.DirectionEnum.Forward;

        public bool UseGeoMagHeading { get; set; }

        public float MagOffset { get; set; }

        public ImuSourceEnum ImuSource { get; set; }

        public double ImuAccelCompressionFilterRatio { get; set; } = 0.01d;

        /// <summary>
        /// Pitch, roll and heading of the vehicle as of the last Update.
        /// </summary>
        public Attitude ImuIntegratedAttitude { get; private set; } = Attitude.Zero;
        #endregion

        #region Commands
        public AutoDriveSteerCommandMessage AutoDriveSteerCommmnd { get; } = new AutoDriveSteerCommandMessage();

        public AutoDriveSpeedAndDirectionCommandMessage AutoDriveSpeedAndDirectionCommand { get; } = new AutoDriveSpeedAndDirectionCommandMessage();

        public AutoDriveHitchAndPtoCommandMessage AutoDriveHitchAndPtoCommand { get; } = new AutoDriveHitchAndPtoCommandMessage();

        public AutoSteerMotorCommandMessage AutoSteerMotorCommand { get; } = new AutoSteerMotorCommandMessage();

        public MamSteerCommandMessage MamSteerCommmnd { get; } = new MamSteerCommandMessage(MessageFunctionEnum.Command, AddressEnum.Mam, AddressEnum.Navi);

        public MamRobotCommandMessage MamRobotCommmnd { get; } = new MamRobotCommandMessage(MessageFunctionEnum.Command, AddressEnum.Mam, AddressEnum.Navi);

        public DeviceAuthenticationMessage DeviceAuthentication { get; } = new DeviceAuthenticationMessage();
        #endregion

        /// <summary>
        /// The ISO 11783 network behind the device; the working-set frames that the device hands on
        /// go to its virtual terminal.
        /// </summary>
        public Aid.IsoNetwork.IsoNetworkProxy IsoNetworkProxy { get; } = new Aid.IsoNetwork.IsoNetworkProxy();

        #region Device state
        public DeviceTypeEnum DeviceType { get; protected set; } = DeviceTypeEnum.Invalid;

        public bool Activated { get; set; }

        /// <summary>
        /// The last activation state of the MAM steer that the app has acted on.
        /// </summary>
        public bool MamSteerActivated { get; set; }

        public bool IsInBootloaderMode => GPlusDeviceInfoValueMessage?.IsInBootloaderMode == true;

        /// <summary>
        /// True while the device reports a firmware update that has neither completed nor stopped.
        /// </summary>
        public bool IsFlashUpdating
        {
            get
            {
                if (!FWUpdateStatus.Available)
                {
                    return false;
                }
                switch (FWUpdateStatus.Status)
                {
                    case FWUpdateStatusMessage.StatusEnum.Complete:
                    case FWUpdateStatusMessage.StatusEnum.Abort:
                    case FWUpdateStatusMessage.StatusEnum.ModeError:
                        return false;
                    default:
                        return true;
                }
            }
        }
        #endregion

        #region Message handling
        /// <summary>
        /// Copies a decoded message into the instance that holds its kind. Messages of a kind
        /// the app does not read, or of a wrong length, are ignored.
        /// </summary>
        public void HandleMessage(IBinaryMessage msg)
        {
            try
            {
                if (msg is AgriBusMessage agriBusMessage)
                {
                    HandleAgriBusMessage(agriBusMessage);
                }
                else if (msg is Nmea0183Message nmea0183Message)
                {
                    Nmea0183Decoder.DecodeMessage(Gnss1Properties, nmea0183Message.Message, true);
                }
            }
            catch (ArgumentException)
            {
                // 長さ不一致のメッセージは読み捨てる
            }
        }

        private void HandleAgriBusMessage(AgriBusMessage msg)
        {
            if (msg.MessageFunction == MessageFunctionEnum.Ack)
            {
                AckMessageQueue.Enqueue(msg);
                return;
            }

            switch (msg.MessageType)
            {
                case MessageTypeEnum.AutoDriveSteerStatus:
                    AutoDriveSteerStatus.OverWriteWith(msg);
                    AutoDriveSteerSwitchMessage.Update(AutoDriveSteerStatus.KAutoDriveSW);
                    break;
                case MessageTypeEnum.AutoSteerMotorStatus:
                    AutoSteerMotorStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.HxgnSteerStatus:
                    HxgnSteerStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.KeyaSteerStatus:
                    KeyaSteerStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.CanData:
                    HandleCanDataMessage(msg);
                    break;
                case MessageTypeEnum.NtripClientStatus:
                    NtripClientStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.ModemStatus:
                    ModemStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.ImuData:
                case MessageTypeEnum.ImuDataNew:
                    HandleImuDataMessage(msg);
                    break;
                case MessageTypeEnum.DeviceFwVersion:
                    (msg.SourceAddress == AddressEnum.MCU2 ? FwVersionNxp : FwVersionEsp).OverWriteWith(msg);
                    break;
                case MessageTypeEnum.DeviceRtkMode:
                    RtkModeMessage.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.DigitalInData:
                    DigitalInDataMessage.OverWriteWith(msg);
                    UpdateDigitalInSWState();
                    break;
                case MessageTypeEnum.FWUpdateStatus:
                    FWUpdateStatus.OverWriteWith(msg);
                    break;
                case MessageTypeEnum.GPlusDeviceInfo:
                    var deviceInfo = new GPlusDeviceInfoValueMessage();
                    deviceInfo.OverWriteWith(msg);
                    GPlusDeviceInfoValueMessage = deviceInfo;
                    break;
                case MessageTypeEnum.SerialData:
                    HandleSerialDataMessage(msg);
                    break;
                case MessageTypeEnum.IsoWSData:
                    var wsMessage = new IsoWSMessage();
                    wsMessage.OverWriteWith(msg);
                    IsoNetworkProxy.VTServer.HandleMessage(wsMessage.WsMessage);
                    break;
                case MessageTypeEnum.IsoWSDataFragment:
                    var wsFragmentMessage = new IsoWSFragmentMessage();
                    wsFragmentMessage.OverWriteWith(msg);
                    IsoNetworkProxy.VTServer.HandleMessage(wsFragmentMessage.WsMessage);
                    break;
            }
        }

        /// <summary>
        /// CAN frames are told apart by their CAN id.
        /// </summary>
        private void HandleCanDataMessage(AgriBusMessage msg)
        {
            int index = AgriBusMessage.PayloadStartIndex + 2;
            uint canId = (uint)(msg.BinaryData[index] | (msg.BinaryData[index + 1] << 8) | (msg.BinaryData[index + 2] << 16) | (msg.BinaryData[index + 3] << 24));
            if (canId == MamSteerStatus.CanId)
            {
                MamSteerStatus.OverWriteWith(msg);
            }
            else if (canId == HxgnSafetyFeedbackMessage.CanId)
            {
                HxgnSafetyFeedbackMessage.OverWriteWith(msg);
            }
        }

        /// <summary>
        /// A receiver's UBX report comes wrapped as serial data from that receiver's address.
        /// </summary>
        private void HandleSerialDataMessage(AgriBusMessage msg)
        {
            int index = AgriBusMessage.PayloadStartIndex;
            if (msg.PayloadLength < UbloxMessage.MinRawDataLength || msg.BinaryData[index] != MessageDecoder.UbxSync1 || msg.BinaryData[index + 1] != MessageDecoder.UbxSync2)
            {
                return;
            }

            if (msg.BinaryData[index + 2] != UbloxMessage.UbxClassNav)
            {
                return;
            }
            var ubxId = (UbloxMessage.UbxNAV)msg.BinaryData[index + 3];
            bool gnss2 = msg.SourceAddress == AddressEnum.Gnss2;
            if (ubxId == UbloxMessage.UbxNAV.Pvt)
            {
                (gnss2 ? Gnss2UbxNavPvtMessage : Gnss1UbxNavPvtMessage).OverWriteWith(msg);
            }
            else if (ubxId == UbloxMessage.UbxNAV.RelPosNed)
            {
                UbxNavRelposNedMessage.OverWriteWith(msg);
                Gnss1Properties.MultiAntennaHeading = UbxNavRelposNedMessage.MultiAntennaHeading;
            }
            else if (ubxId == UbloxMessage.UbxNAV.Sat)
            {
                (gnss2 ? Gnss2UbxNavSatMessage : Gnss1UbxNavSatMessage).OverWriteWith(msg);
            }
        }

        /// <summary>
        /// The IMU sends one of two layouts, each with its own message type.
        /// </summary>
        private void HandleImuDataMessage(AgriBusMessage msg)
        {
            if (msg.MessageType == MessageTypeEnum.ImuDataNew)
            {
                var imu = new ImuDataNewMessage();
                imu.OverWriteWith(msg);
                ImuAccelRaw = imu.Accel;
                ImuGyroRaw = imu.Gyro;
            }
            else
            {
                var imu = new ImuDataMessage();
                imu.OverWriteWith(msg);
                ImuAccelRaw = imu.Accel;
                ImuGyroRaw = imu.Gyro;
            }
        }

        private void UpdateDigitalInSWState()
        {
            for (int i = 0; i < DigitalInDataMessage.NumOfChannels; i++)
            {
                if (DigitalInDataMessage.Data[i].State != 0)
                {
                    DigitalInSWState[i] = DigitalInSWStateTypeEnum.Pressed;
                }
                else if (DigitalInSWState[i] == DigitalInSWStateTypeEnum.Pressed)
                {
                    DigitalInSWState[i] = DigitalInSWStateTypeEnum.PressCompleted;
                }
            }
        }
        #endregion

        /// <summary>
        /// 1エポック毎に行う処理
        /// </summary>
        public virtual void Update(ulong elapsedTime)
        {
            // The messages received since the last epoch are taken in first.
            while (MessageDecoder.GetNextMessage(out IBinaryMessage msg))
            {
                HandleMessage(msg);
            }

            ImuDimensionConv.MountingFace = MountingFace;
            ImuDimensionConv.DeviceFace = DeviceFace;

            // The blend weight is elapsedTime divided by the time constant, capped at 1.
            var accelRatio = (double)elapsedTime / Math.Max(ImuAccelLowPassFilterRatio * AccelLowPassFilterBaseTime, elapsedTime);
            ImuAccel += (ImuAccelRawConverted - ImuAccel) * accelRatio;
            var gyroRatio = (double)elapsedTime / Math.Max(ImuGyroLowPassFilterRatio * GyroLowPassFilterBaseTime, elapsedTime);
            ImuGyroLowPass += gyroRatio * (ImuGyro - ImuGyroLowPass);

            ImuRoll = (float)(Math.Atan2(-ImuAccel.X, ImuAccel.Z) * GnssConst.RadiansToDegree - MountingAttitude.Y);
            ImuPitch = (float)(Math.Atan2(ImuAccel.Y, ImuAccel.Z) * GnssConst.RadiansToDegree - MountingAttitude.X);

            // The course over ground is filtered along the shorter turn.
            double currentHeading = CalculatedGnssProperties.SingleAntennaHeading ?? 0d;
            var deltaHeading = Wrap180((GnssPropertiesSource.SingleAntennaHeading ?? 0d) - currentHeading);
            var headingRatio = (double)elapsedTime / Math.Max(SingleAntennaHeadingLowPassFilterRatio * HeadingLowPassFilterBaseTime, elapsedTime);
            var singleAntennaHeading = Wrap180(currentHeading + deltaHeading * headingRatio);

            // The antennas' heading, roll and pitch take the mounting offsets; without them the
            // IMU gives roll and pitch.
            float? multiAntennaHeading = GnssPropertiesSource.MultiAntennaHeading.HasValue ? Wrap180(GnssPropertiesSource.MultiAntennaHeading.Value + GnssAntennaAttitudeOffset.Z) : null;
            float roll = GnssPropertiesSource.Roll.HasValue ? Wrap180(GnssPropertiesSource.Roll.Value + GnssAntennaAttitudeOffset.Y) : ImuRoll;
            float pitch = GnssPropertiesSource.Pitch.HasValue ? Wrap180(GnssPropertiesSource.Pitch.Value + GnssAntennaAttitudeOffset.X) : ImuPitch;

            double heading = singleAntennaHeading;
            Direction = MobileStatus.DirectionEnum.Forward;
            if (multiAntennaHeading.HasValue)
            {
                // The antennas show where the vehicle points; against the course they tell whether
                // it moves forward, sideways or backward.
                heading = multiAntennaHeading.Value;
                if (GnssPropertiesSource.SingleAntennaHeading.HasValue)
                {
                    var deviation = Math.Abs(Wrap180(heading - GnssPropertiesSource.SingleAntennaHeading.Value));
                    Direction = deviation < 70d ? MobileStatus.DirectionEnum.Forward : deviation < 110d ? MobileStatus.DirectionEnum.Right : MobileStatus.DirectionEnum.Backward;
                }
            }
            ImuIntegratedAttitude = new Attitude(pitch, roll, heading);

            CalculatedGnssProperties.UpdateWith(GnssPropertiesSource, singleAntennaHeading, GnssPropertiesSource.SingleAntennaVelocity, multiAntennaHeading, roll, pitch);
        }

        private static float Wrap180(double angle)
        {
            angle = ((angle % 360d) + 360d) % 360d;
            return (float)(180d < angle ? angle - 360d : angle);
        }

        /// <summary>
        /// The reference point's position, attitude and velocity, from the antenna position less
        /// its offset turned by the attitude.
        /// </summary>
        public void UpdateMobileStatus(MobileStatus mobileStatus, Vector3 refPositionOffset)
        {
            var attitudeMatrix = ImuIntegratedAttitude.MatrixZyx;
            mobileStatus.Heading = (float)ImuIntegratedAttitude.Z;
            mobileStatus.Angle = ImuIntegratedAttitude;
            mobileStatus.Position = CalculatedGnssProperties.UtmPoint + attitudeMatrix * (-1 * GnssAntennaPosFromRefPoint);
            mobileStatus.Velocity = attitudeMatrix * new Vector3(0, CalculatedGnssProperties.SingleAntennaVelocity, 0);
            mobileStatus.IsActive = CalculatedGnssProperties.PositionStatus.IsActive;
            mobileStatus.GnssStatus = CalculatedGnssProperties.GnssStatus;
            mobileStatus.Direction = Direction;
        }

        /// <summary>
        /// Predicts the attitude after forecastTime seconds from the calibrated yaw rate, and the
        /// move of the position meanwhile from the speed.
        /// </summary>
        public void EstimatePositionAndAttitude(double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset)
        {
            heading = Wrap180(ImuIntegratedAttitude.Z + forecastTime * ImuGyroCalibrated.Z);
            roll = (float)ImuIntegratedAttitude.Y;
            pitch = (float)ImuIntegratedAttitude.X;

            var velocity = CalculatedGnssProperties.SingleAntennaVelocity;
            var velocityInVehicle = new Vector3(0, Direction == MobileStatus.DirectionEnum.Backward ? -velocity : velocity, 0);
            // Half of the move is along the present heading and half along the predicted one.
            var estimated = new Attitude(pitch, roll, heading);
            positionOffset = (ImuIntegratedAttitude.MatrixZyx * velocityInVehicle + estimated.MatrixZyx * velocityInVehicle) * (0.5 * forecastTime);
        }
    }
}
