/*
 * Drives a Bluetooth SPP link to a GPlus-type device. Incoming bytes arrive through OnReceived and
 * are queued in the inherited MessageDecoder, and DoMessageHandle later drains them into
 * HandleMessage; outgoing frames go through BluetoothSppService.Write. Every write is taken under
 * BluetoothSppWriteSyncRoot. Methods that need confirmation write a message, then wait on
 * AckMessageQueue for a matching acknowledgement, retrying a fixed number of times. Activate runs
 * the start-up sequence of a device-info request and four configuration commands, and UpdateFirm
 * streams a firmware asset in 256-byte chunks between request and completion commands while
 * IsFlashUpdating keeps the ordinary send methods quiet.
 */
using System;
using System.IO;

using Aid.AgriBusGPlus;
using Aid.BluetoothSpp;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Rtcm;
using Aid.GeoInfo;
using Aid.Utility;

namespace Aid.AgriBusNavi
{
    #region AgriBusGPlus

    /// <summary>
    /// Combines the inherited protocol core with the SPP receive hook and the position/attitude
    /// interface; the IPositionAndAttitudeHandler members at the end only forward to base-class
    /// members.
    /// </summary>
    public class AgriBusGPlus : AgriBusGPlusCore, IBluetoothSppRxDataHandler, IPositionAndAttitudeHandler
    {
        /// <summary>
        /// Fallback key for the correction password, looked up in EctManager when the key named by
        /// the settings yields null.
        /// </summary>
        public const string GnssCorrectionServicePasswordKey = "GPlusGnssCorrectionServicePassword";
        /// <summary>
        /// Number of attempts used by the default TrySendMessage overload and by
        /// RequestDeviceInfoMessage.
        /// </summary>
        const int MessagingRetryCount = 3;
        /// <summary>
        /// Milliseconds: the acknowledgement wait per attempt, and the sleep after each device-info
        /// request.
        /// </summary>
        const int AckMessageWaitingTime = 1000;
        /// <summary>
        /// Millisecond sleeps before WaitFWUpdateStatus starts polling; the firmware-mode value is
        /// the one used on the path that reports the device rebooting.
        /// </summary>
        const int DataTxWaitingTimeInBootloaderMode = 1000;
        const int DataTxWaitingTimeInFirmwareMode = 10000;
        /// <summary>
        /// Second limits for the polling loop in WaitFWUpdateStatus; the firmware-mode value 100 is
        /// also the bound SendHxgnOverrideGainMessage compares its threshold setting against.
        /// </summary>
        const double DataTxWaitTimeoutInBootloaderMode = 10;
        const double DataTxWaitTimeoutInFirmwareMode = 100;

        /// <summary>
        /// Shared lock around every BluetoothSppService.Write in this class, so the bytes of two
        /// frames written from different threads never interleave. Where a command object's own
        /// SyncRoot is also held, that lock is taken first and this one inside it; keep that order
        /// so two senders cannot deadlock.
        /// </summary>
        object BluetoothSppWriteSyncRoot { get; } = new object();

        #region Construct

        AgriBusNaviService NaviService { get; set; }
        AgriBusNaviApplication NaviApplication { get; set; }
        /// <summary>
        /// Captured once from NaviService in the constructor; HookBluetoothRxDataHandler and
        /// SendHxgnOverrideGainMessage read NaviService.BluetoothSppService directly instead.
        /// </summary>
        BluetoothSppService BluetoothSppService { get; set; }

        public AgriBusGPlus(AgriBusNaviApplication naviApplication, AgriBusNaviService naviService)
        {
            // Both arguments are required; a null either throws ArgumentNullException before any
            // field is used.
            this.NaviApplication = naviApplication ?? throw new ArgumentNullException();
            this.NaviService = naviService ?? throw new ArgumentNullException();
            this.BluetoothSppService = this.NaviService.BluetoothSppService;

            // The application strings replace the English defaults assigned to the message
            // properties, so every flash-update event carries the application's text.
            this.FlashUpdateStartedMessage = this.NaviApplication.GetString(Resource.String.message_firmware_update_start);
            this.FlashUpdateDeviceRebootingMessage = this.NaviApplication.GetString(Resource.String.message_firmware_update_start_reboot);
            this.FlashUpdateDataTransferStartedMessage = this.NaviApplication.GetString(Resource.String.message_firmware_update_start_data_transfer);
            this.FlashUpdateCompletedMessage = this.NaviApplication.GetString(Resource.String.message_firmware_update_completed);
            this.FlashUpdateCanceledMessage = this.NaviApplication.GetString(Resource.String.message_firmware_update_canceled);
            this.FlashUpdateConnectionErrorMessage = this.NaviApplication.GetString(Resource.String.description_firmware_update_generic_connection_error);
            this.FlashUpdateNoResponseErrorMessage = this.NaviApplication.GetString(Resource.String.description_firmware_update_generic_no_response_error);
            this.FlashUpdateRebootErrorMessage = this.NaviApplication.GetString(Resource.String.description_firmware_update_start_reboot_no_reconnection_error);
            this.FlashUpdateDataTransferErrorMessage = this.NaviApplication.GetString(Resource.String.description_firmware_update_start_data_transfer_error);
            this.FlashUpdateUnknownErrorMessage = this.NaviApplication.GetString(Resource.String.description_firmware_update_generic_unknown_error);
        }

        #endregion

        #region Method

        /// <summary>
        /// Called by the SPP service only after HookBluetoothRxDataHandler has registered this
        /// object; it only queues bytes, and messages are produced when DoMessageHandle runs.
        /// </summary>
        void IBluetoothSppRxDataHandler.OnReceived(byte[] buffer, int startIndex, int length)
        {
            // Decoding starts at startIndex of the buffer and reads length bytes.
            this.MessageDecoder.AppendByteArray(buffer, startIndex, length);
        }

        public void HookBluetoothRxDataHandler()
        {
            // Replaces whatever handler was registered before; without this call OnReceived is
            // never invoked and no acknowledgement, status or device-info reply can be seen.
            this.NaviService.BluetoothSppService.RxDataHandler = this;
        }

        /// <summary>
        /// 実機の製品ステータスに応じて制御プロトコルの有効/無効を切り替え
        /// </summary>
        public void Activate()
        {
            // 最新の製品ステータスを取得
            this.RequestDeviceInfoMessage();

            // ブートローダーモードの場合は制御システムは無効
            if (this.GPlusDeviceInfoValueMessage != null)
            {
                // Activate first blocks for up to three one-second device-info attempts. A device
                // reporting bootloader mode is marked active without configuration, and so is one
                // that gave no info while GNSS1 reports an active position. Otherwise the four
                // configuration commands run in order and the first failure leaves Activated
                // false; since SendGnssCorrectionSettings returns false for a non-GPlus GNSS
                // source, activation then fails at that step.
                if (this.GPlusDeviceInfoValueMessage.IsInBootloaderMode)
                {
                    this.Activated = true;
                    return;
                }
            }
            else if (this.Gnss1Properties.PositionStatus.IsActive)
            {
                // 製品ステータスに取得失敗した場合はGNSS1のステータスで判定
                this.Activated = true;
                return;
            }
            
            // 受信機の出力モードを実行に変更
            if (!this.TrySendCommand(MessageTypeEnum.GPlusDataOutputModeCommand))
            {
                this.Activated = false;
                return;
            }

            // 受信機のGNSSモードを設定
            if (!this.SendGnssModeCommand(GPlusGnssModeCommandMessage.GnssModeEnum.AutoDrive))
            {
                this.Activated = false;
                return;
            }

            // GNSS補正条件の設定
            if (!this.SendGnssCorrectionSettings())
            {
                this.Activated = false;
                return;
            }

            // 出力データをMAM形式に設定
            if (!this.TrySendCommand(MessageTypeEnum.GPlusDataFormatToMamCommand))
            {
                this.Activated = false;
                return;
            }

            // Reached only when all four steps reported success, which includes steps that return
            // true without sending while in bootloader mode or updating.
            this.Activated = true;
        }


        /// <summary>
        /// 製品ステータス取得命令送信を送信して応答を待つ（リトライあり）
        /// </summary>
        /// <returns>実行回数</returns>
        int RequestDeviceInfoMessage()
        {
            // Counts requests sent, from 1 up to MessagingRetryCount; Activate ignores this value
            // and checks GPlusDeviceInfoValueMessage instead.
            int ret = 0;

            // Cleared first so a reply from an earlier call cannot end the loop; the loop ends
            // only when receive handling on another thread stores a new info message.
            this.GPlusDeviceInfoValueMessage = null;
            while (this.GPlusDeviceInfoValueMessage == null && ret < MessagingRetryCount)
            {
                this.SendRequestDeviceInfoMessage();
                ret++;
                // With no reply, three requests and three one-second sleeps block the caller for
                // about three seconds.
                System.Threading.Thread.Sleep(AckMessageWaitingTime); // 命令からレスポンスまでの時間
            }

            return ret;
        }

        /// <summary>
        /// 製品ステータス取得命令を送信
        /// </summary>
        public void SendRequestDeviceInfoMessage()
        {
            // Writes without checking the connection state and without waiting for an
            // acknowledgement; the reply is picked up asynchronously as
            // GPlusDeviceInfoValueMessage.
            var message = new RequestMessage(MessageTypeEnum.GPlusDeviceInfo);
            lock (this.BluetoothSppWriteSyncRoot)
            {
                this.BluetoothSppService.Write(message.BinaryData);
            }
        }

        /// <summary>
        /// コマンド命令送信を送信して応答を待つ
        /// </summary>
        /// <param name="messageType">コマンドコード</param>
        /// <returns>成功したらトゥルー</returns>
        bool TrySendCommand(MessageTypeEnum messageType)
        {
            // Wraps the command code in a CommandMessage and uses the default of three attempts
            // with a 1000 ms wait each.
            return this.TrySendMessage(new CommandMessage(messageType));
        }

        /// <summary>
        /// メッセージを送信して応答を待つ（リトライあり）
        /// </summary>
        /// <param name="message">送信するメッセージ</param>
        /// <returns>成功したらトゥルー</returns>
        bool TrySendMessage(AgriBusGPlusMessage message)
        {
            return TrySendMessage(message, AckMessageWaitingTime, MessagingRetryCount);
        }

        /// <summary>
        /// メッセージを送信して応答を待つ（リトライあり）
        /// </summary>
        /// <param name="message">送信するメッセージ</param>
        /// <param name="timeout">応答待ちの上限ミリ秒</param>
        /// <param name="retryCount">リトライ回数</param>
        /// <returns>成功したらトゥルー</returns>
        bool TrySendMessage(AgriBusGPlusMessage message, ulong timeout, int retryCount)
        {
            // Each attempt rewrites the same bytes and waits up to timeout ms for an ack matched
            // to this message; an ack with any result other than NoError counts as a failed
            // attempt and leads to the next write. With retryCount 0 nothing is written and false
            // is returned.
            for (int i = 0; i < retryCount; i++)
            {
                lock (this.BluetoothSppWriteSyncRoot)
                {
                    this.BluetoothSppService.Write(message.BinaryData);
                }

                AckMessage ackMessage = this.AckMessageQueue.WaitMatched(message, timeout);
                if ((ackMessage != null) && (ackMessage.Result == AckMessage.ResultEnum.NoError))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// メッセージ受信待ち（常に受信なしを返す）
        /// </summary>
        /// <param name="message">受信したメッセージ</param>
        /// <param name="timems">最大待ち時間（ミリ秒）</param>
        /// <returns>受信できたらトゥルー</returns>
        bool WaitMessage(ref AgriBusGPlusMessage message, uint timems)
        {
            // Does no waiting and ignores both parameters; callers always get false and message is
            // left as passed in.
            return false;
        }

        /// <summary>
        /// 受信したメッセージを取得してハンドラで処理する
        /// </summary>
        /// <param name="logger"></param>
        public void DoMessageHandle(ILogger logger)
        {
            // Drains every message the decoder can currently produce, handing each to
            // HandleMessage in the order GetNextMessage returns them, and stops at the first call
            // that yields none.
            IBinaryMessage message;

            do
            {
                message = null;
                this.MessageDecoder.GetNextMessage(ref message);
                if (message != null)
                {
                    this.HandleMessage(message);
                }
            }
            while (message != null);
        }

        /// <summary>
        /// 1エポック毎に行う処理
        /// </summary>
        public override void Update(ulong elapsedTime)
        {
            // Copies the current IMU settings into inherited state before the base epoch update,
            // so a settings change takes effect at the next epoch; SendGPlusMountingInfo later
            // sends these same values.
            this.MountingFace = this.NaviService.Settings.ImuSettings.MountingFace;
            this.DeviceFace = this.NaviService.Settings.ImuSettings.DeviceFace;
            this.MountingAttitude = this.NaviService.Settings.ImuSettings.MountingAttitude;
            this.ImuGyroDrift = this.NaviService.Settings.ImuSettings.GyroDrift;

            base.Update(elapsedTime);
        }

        /// <summary>
        /// FwVersionRequestコマンドを送信する
        /// </summary>
        /// <param name="address"></param>
        public void SendFwVersionRequest(AddressEnum address)
        {
            // Nothing is written unless the link is connected, and no acknowledgement is awaited;
            // the request is built with the given address and AddressEnum.Navi, and its binary
            // data and CRC are updated before the write.
            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var variableMessage = new RequestMessage(MessageTypeEnum.DeviceFwVersion, address,
                    AddressEnum.Navi);
                variableMessage.UpdateBinaryData();
                variableMessage.UpdateCrc24();

                lock (this.BluetoothSppWriteSyncRoot)
                {
                    this.BluetoothSppService.Write(variableMessage.BinaryData);
                }
            }
        }

        /// <summary>
        /// Same fire-and-forget pattern as SendFwVersionRequest, without address arguments.
        /// </summary>
        public void SendRtkModeRequest()
        {
            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var message = new RequestMessage(MessageTypeEnum.DeviceRtkMode);
                message.UpdateBinaryData();
                message.UpdateCrc24();

                lock (this.BluetoothSppWriteSyncRoot)
                {
                    this.BluetoothSppService.Write(message.BinaryData);
                }
            }
        }

        /// <summary>
        /// 補正条件をデバイスに送信する
        /// </summary>
        public bool SendGnssCorrectionSettings()
        {
            // Returns false for a GNSS source other than the two GPlus sources, true without
            // sending while in bootloader mode or updating, and false when disconnected; otherwise
            // the result is whether the device acknowledged the settings.
            if ((this.NaviService.Settings.GnssSettings.GnssSource != GnssSourceEnum.GPlusExternalGnss) &&
                (this.NaviService.Settings.GnssSettings.GnssSource != GnssSourceEnum.GPlusInternalGnss))
            {
                return false;
            }

            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return true;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var message = new GnssCorrectionSettingsMessage(MessageFunctionEnum.Command);

                // 非共有用補正設定
                bool isOwnSession = false;
                // The value sent is not always the configured one: EgnosCodeDifferential and
                // unlisted values go out as OfflineMode, NtripMobileRefStation as
                // NtripPrivateRefStation, and every AgriBusCaster source as EgnosCodeDifferential.
                // Both mobile reference station sources also select the own-session credentials
                // below.
                switch (this.NaviService.Settings.GnssCorrectionSettings.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.OfflineMode:
                        message.DataSource = GnssCorrectionDataSourceEnum.OfflineMode;
                        break;
                    case GnssCorrectionDataSourceEnum.EgnosCodeDifferential:
                        message.DataSource = GnssCorrectionDataSourceEnum.OfflineMode;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripEgnosCodeDifferential:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripEgnosCodeDifferential;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripVirtualRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripVirtualRefStation;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripPrivateRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripPrivateRefStation;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripSharedRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripSharedRefStation;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripMobileRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripPrivateRefStation;
                        isOwnSession = true;
                        break;
                    case GnssCorrectionDataSourceEnum.NtripNetworkRtk:
                        message.DataSource = GnssCorrectionDataSourceEnum.NtripNetworkRtk;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCasterVirtualRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.EgnosCodeDifferential;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCasterPrivateRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.EgnosCodeDifferential;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCasterSharedRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.EgnosCodeDifferential;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCasterMobileRefStation:
                        message.DataSource = GnssCorrectionDataSourceEnum.EgnosCodeDifferential;
                        isOwnSession = true;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCasterNetworkRtk:
                        message.DataSource = GnssCorrectionDataSourceEnum.EgnosCodeDifferential;
                        break;
                    default:
                        message.DataSource = GnssCorrectionDataSourceEnum.OfflineMode;
                        break;
                }

                // The generic connection fields are copied for every source and are overwritten
                // further down only for an own session with a non-empty user name.
                message.SendGga = this.NaviService.Settings.GnssCorrectionSettings.SendGga;
                message.EGCast = this.NaviService.Settings.GnssCorrectionSettings.EGCast;
                message.Host = this.NaviService.Settings.GnssCorrectionSettings.Host;
                message.Port = this.NaviService.Settings.GnssCorrectionSettings.Port;
                message.Path = this.NaviService.Settings.GnssCorrectionSettings.Path;
                message.UserName = this.NaviService.Settings.GnssCorrectionSettings.UserName;
                // The settings key is looked up twice; when it yields null the fixed fallback key
                // is used, and its result is assigned even if that is null too.
                if (this.NaviService.EctManager.Get(this.NaviService.Settings.GnssCorrectionSettingsKey) != null)
                {
                    message.Password = this.NaviService.EctManager.Get(this.NaviService.Settings.GnssCorrectionSettingsKey);
                }
                else
                {
                    // 古い仕様の発扱いは予備
                    message.Password = this.NaviService.EctManager.Get(GnssCorrectionServicePasswordKey);
                }

                // 自社セッション補正設定
                if (isOwnSession)
                {
                    // With no session, or a null or empty user name, the own-session block is
                    // skipped and the fields copied above are sent unchanged.
                    var username = this.NaviService.ConnectSession?.CurrentUsername;
                    if (!string.IsNullOrEmpty(username))
                    {
                        int fixedLength = 8;
                        // Uses the last 8 characters of the user name; a name shorter than 8 is
                        // used whole.
                        int startIndex = Math.Max(0, username.Length - fixedLength);
                        // For example a 10-character name "abcdefghij" gives startIndex 2 and
                        // fixedName "cdefghij", which then becomes the user name, the mount path
                        // fallback and the input to AgriBusCasterCalcPw.
                        string fixedName = username.Substring(startIndex);
                        string password = this.NaviService.AgriBusCasterCalcPw(fixedName);

                        string mountName = null;
                        if (this.NaviService.Settings.GnssCorrectionSettings.UseSharedMountPoint)
                        {
                            mountName = this.NaviService.GetSharedMountPoint();
                        }

                        // An own session ignores the configured host, port and SendGga: a fixed
                        // host and port 2101 are used and GGA sending is turned off.
                        message.Host = "caster.gnss-service.example";
                        message.Port = 2101;
                        // The shared mount point is only used when enabled and non-null; otherwise
                        // the fixed name is also the mount path.
                        message.Path = (mountName != null) ? mountName : fixedName;
                        message.UserName = fixedName;
                        message.SendGga = false;
                        message.Password = password;
                    }
                }

                // The binary frame is rebuilt only after every field is set, because
                // TrySendMessage writes message.BinaryData as it stands.
                message.UpdateBinaryData();
                return this.TrySendMessage(message);
            }
            return false;
        }

        /// <summary>
        /// One-shot flag for SendHxgnOverrideGainMessage; its setter is public, so clearing it lets
        /// the gain be sent again on the next call.
        /// </summary>
        public bool IsSendedHxgnOverrideGainMessage { get; set; } = false;

        public void SendHxgnOverrideGainMessage()
        {
            // GNSSソースがGPlusの場合のみ送信する
            if ((this.NaviService.Settings.GnssSettings.GnssSource != GnssSourceEnum.GPlusExternalGnss) &&
                (this.NaviService.Settings.GnssSettings.GnssSource != GnssSourceEnum.GPlusInternalGnss))
            {
                return;
            }

            // ファームウェアアップデート中またはブートローダー起動中は送信しない
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            // Sent only when the SPP link and the auto-steer link are both connected and the steer
            // type is AutoDriveSteerTypeEnum.Hexagon; in any other state the call does nothing and
            // the flag stays unchanged.
            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected) &&
                (this.NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected) &&
                (this.NaviService.Settings.AutoSteerSettings.AutoDriveType == AutoDriveSteerTypeEnum.Hexagon))
            {
                if (this.IsSendedHxgnOverrideGainMessage)
                {
                    // すでに送信完了している場合は以後送信しない
                    return;
                }

                // A setting of 100 or more sends ushort.MaxValue, a setting below 13 is sent as
                // is, and 13 up to 99 is capped at 12; for example 5 gives 5, 40 gives 12 and 150
                // gives 65535.
                ushort threshold = ushort.MaxValue;
                if (this.NaviService.Settings.AutoSteerSettings.HxgnOverrideThreshold < DataTxWaitTimeoutInFirmwareMode)
                {
                    if (this.NaviService.Settings.AutoSteerSettings.HxgnOverrideThreshold < 13)
                    {
                        threshold = (ushort)this.NaviService.Settings.AutoSteerSettings.HxgnOverrideThreshold;
                    }
                    else
                    {
                        threshold = 12; //上限は12
                    }
                }

                var message = new HxgnOverrideGainMessage(threshold); 

                lock (this.BluetoothSppWriteSyncRoot)
                {
                    // Written without waiting for an acknowledgement, and the flag is set as soon
                    // as the bytes are written.
                    this.NaviService.BluetoothSppService.Write(message.BinaryData);
                }
                this.IsSendedHxgnOverrideGainMessage = true;
            }

        }

        /// <summary>
        /// GNSSモードをデバイスに送信する
        /// </summary>
        public bool SendGnssModeCommand(GPlusGnssModeCommandMessage.GnssModeEnum gnssMode)
        {
            // Reports success without sending while in bootloader mode or updating, so callers
            // such as Activate do not fail on that account; a disconnected link returns false.
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return true;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var message = new GPlusGnssModeCommandMessage();
                message.GnssMode = gnssMode;
                message.UpdateBinaryData();
                return this.TrySendMessage(message);
            }
            return false;
        }

        /// <summary>
        /// 設置条件をGPlusに送信する
        /// </summary>
        public void SendGPlusMountingInfo()
        {
            // Returns without sending while in bootloader mode, updating or disconnected, and
            // reports nothing to the caller.
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                // Fills the cached mounting-info message from current inherited state; Update
                // refreshes MountingFace, DeviceFace and MountingAttitude from settings each
                // epoch.
                this.GPlusMountingInfoMessage.MountingFace = this.MountingFace;
                this.GPlusMountingInfoMessage.DeviceFace = this.DeviceFace;
                this.GPlusMountingInfoMessage.MountingAttitude = this.MountingAttitude;
                this.GPlusMountingInfoMessage.GnssAntennaPosFromRefPoint = this.GnssAntennaPosFromRefPoint;
                this.GPlusMountingInfoMessage.GnssAntennaAttitudeOffset = this.GnssAntennaAttitudeOffset;

                this.GPlusMountingInfoMessage.UpdateBinaryData();

                this.GPlusImuConversionMatrixMessage.Matrix = this.ImuDimensionConv.DimensionConversionMatrix;
                // The filter ratios are narrowed from double to float for the message.
                this.GPlusImuConversionMatrixMessage.SingleAntennaHeadingLowPassFilterRatio = (float)this.SingleAntennaHeadingLowPassFilterRatio;
                this.GPlusImuConversionMatrixMessage.ImuAccelLowPassFilterRatio = (float)this.ImuAccelLowPassFilterRatio;
                this.GPlusImuConversionMatrixMessage.GyroDrift = this.ImuGyroDrift;
                this.GPlusImuConversionMatrixMessage.UpdateBinaryData();

                // Both frames are written under one lock so no other write can come between the
                // mounting info and the conversion matrix; neither is acknowledged.
                lock (this.BluetoothSppWriteSyncRoot)
                {
                    this.BluetoothSppService.Write(this.GPlusMountingInfoMessage.BinaryData);
                    this.BluetoothSppService.Write(this.GPlusImuConversionMatrixMessage.BinaryData);
                }
            }
        }

        /// <summary>
        /// 自動運転ステアコマンド送信
        /// </summary>
        public void SendAutoDriveSteerCommands(bool resetDriveError = false)
        {
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                // The command's own lock is held across rebuild and write so other threads cannot
                // change its fields in between; the write lock nests inside it.
                lock (this.AutoDriveSteerCommmnd.SyncRoot)
                {
                    if (resetDriveError)
                    {
                        // The reset bit is assigned on the shared command object, and nothing in
                        // this method clears it again.
                        this.AutoDriveSteerCommmnd.AutoDriveSystemCommandBit = AutoDriveSystemCommandBitEnum.ResetDriveError;
                    }
                    this.AutoDriveSteerCommmnd.UpdateBinaryData();

                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.AutoDriveSteerCommmnd.BinaryData);
                    }
                }
            }
        }

        /// <summary>
        /// 自動運転コマンド送信（自動運転用制御命令２、３）本メソッドの利用は非推奨
        /// </summary>
        public void SendAutoDriveCommands()
        {
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                // Each of the three commands is locked, rebuilt and written on its own, so writes
                // from other threads may fall between them.
                lock (this.AutoDriveSteerCommmnd.SyncRoot)
                {
                    this.AutoDriveSteerCommmnd.UpdateBinaryData();
                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.AutoDriveSteerCommmnd.BinaryData);
                    }
                }

                lock (this.AutoDriveSpeedAndDirectionCommand.SyncRoot)
                {
                    this.AutoDriveSpeedAndDirectionCommand.UpdateBinaryData();
                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.AutoDriveSpeedAndDirectionCommand.BinaryData);
                    }
                }

                lock (this.AutoDriveHitchAndPtoCommand.SyncRoot)
                {
                    this.AutoDriveHitchAndPtoCommand.UpdateBinaryData();
                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.AutoDriveHitchAndPtoCommand.BinaryData);
                    }
                }
            }
        }


        #region 複数農機対応・プロトタイプのみ

        /// <summary>
        /// MAM向け自動運転コマンドを送信する
        /// </summary>
        public void SendMamCommands()
        {
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                // Same pattern as SendAutoDriveCommands: each command is rebuilt and written under
                // its own lock, with the write lock nested inside.
                lock (this.MamSteerCommmnd.SyncRoot)
                {
                    this.MamSteerCommmnd.UpdateBinaryData();
                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.MamSteerCommmnd.BinaryData);
                    }
                }

                lock (this.MamRobotCommmnd.SyncRoot)
                {
                    this.MamRobotCommmnd.UpdateBinaryData();
                    lock (this.BluetoothSppWriteSyncRoot)
                    {
                        this.BluetoothSppService.Write(this.MamRobotCommmnd.BinaryData);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// HX-GN専用で直進時の操舵中央位置を送信する
        /// </summary>
        public bool SendHxgnSteerSettingsCommand(ushort encoderCenter, double maxSteerAngle)
        {
            // A negative angle throws before any state check, so it throws even while the device
            // is updating.
            if (maxSteerAngle < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return true;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var message = new HxgnSteerSettingsCommandMessage();
                message.EncoderCenterPosition = encoderCenter;
                // Gain is the angle times 100 divided by 20, truncated to an integer; for example
                // 30 gives 150.
                ushort gain = (ushort)(Math.Abs(maxSteerAngle) * 100 / 20d);
                // The subtraction is done in int and trimmed to the ushort range; e.g. center 100
                // with gain 150 yields 0.
                message.EncoderPositionMin = (ushort)Calc.TrimValue<int>(encoderCenter - gain, ushort.MinValue, ushort.MaxValue);
                // Same as the minimum: the sum is trimmed, so center 65500 with gain 150 yields
                // 65535.
                message.EncoderPositionMax = (ushort)Calc.TrimValue<int>(encoderCenter + gain, ushort.MinValue, ushort.MaxValue);
                // The frame is rebuilt after the limits are set and then sent with the default
                // acknowledgement wait and retries.
                message.UpdateBinaryData();
                return this.TrySendMessage(message);
            }
            return false;
        }

        /// <summary>
        /// KEYA Avial 専用で直進時の操舵中央位置を送信する
        /// </summary>
        public bool SendKeyaSteerSettingsCommand(int encoderCenter, double maxSteerAngle)
        {
            if (maxSteerAngle < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return true;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                var message = new KeyaSteerSettingsCommandMessage();
                message.EncoderRawCountCenter = encoderCenter;
                // Gain is the angle times 100 times 4166 divided by 1000, truncated; for example
                // 30 gives 3000 * 4166 / 1000 = 12498, so a center of 0 yields limits -12498 and
                // 12498.
                int gain = (ushort)(Math.Abs(maxSteerAngle) * 100 * 4166d / 1000d);   // 上限エンコードカウント数を角度指定から算出
                message.EncoderRawCountMin = Calc.TrimValue<int>((encoderCenter - gain), int.MinValue, int.MaxValue);
                message.EncoderRawCountMax = Calc.TrimValue<int>((encoderCenter + gain), int.MinValue, int.MaxValue);
                message.UpdateBinaryData();
                return this.TrySendMessage(message);
            }
            return false;
        }

        /// <summary>
        /// バイナリデータを送信する（純粋なRTCMを送信）
        /// </summary>
        /// <param name="binaryData">送りたいRTCM</param>
        public void SendBinaryData(byte[] binaryData, int startIndex, int length)
        {
            // Raw bytes are forwarded without framing or acknowledgement and are dropped silently
            // while updating, in bootloader mode or disconnected.
            if (this.IsInBootloaderMode || this.IsFlashUpdating)
            {
                return;
            }

            if ((this.BluetoothSppService != null) && (this.BluetoothSppService.ConnectionState == BluetoothSppService.ConnectionStateEnum.Connected))
            {
                lock (this.BluetoothSppWriteSyncRoot)
                {
                    this.BluetoothSppService.Write(binaryData, startIndex, length);
                }
            }
        }

        public void UpdateFirmware()
        {
            // Chooses the application image asset for the current device type, then runs the
            // shared update sequence as an application update.
            string assetPath = string.Empty;
            switch (this.DeviceType)
            {
                case DeviceTypeEnum.GPlus:
                    assetPath = "GPlus/gplus.fw";
                    break;
                case DeviceTypeEnum.Sgd:
                    assetPath = "Sgd/sgdfw.fw";
                    break;
            }

            this.UpdateFirm(assetPath, FWUpdateCommandMessage.UpdateTypeEnum.Application);
        }

        public void UpdateBootLoader()
        {
            // Chooses the bootloader image asset for the current device type and runs the same
            // sequence as a bootloader update.
            string assetPath = string.Empty;
            switch (this.DeviceType)
            {
                case DeviceTypeEnum.GPlus:
                    assetPath = "GPlus/gplus_boot.fw";
                    break;
                case DeviceTypeEnum.Sgd:
                    assetPath = "Sgd/sgdboot.fw";
                    break;
            }

            this.UpdateFirm(assetPath, FWUpdateCommandMessage.UpdateTypeEnum.BootLoader);
        }

        private void UpdateFirm(string assetPath, FWUpdateCommandMessage.UpdateTypeEnum updateType)
        {
            // Both messages are reused through the sequence: the command message is sent as
            // Request, Completed or Abort, and the data message carries every chunk with an
            // increasing sequence number.
            FWUpdateCommandMessage fwUpdateCommandMessage = new FWUpdateCommandMessage();
            FWUpdateDataMessage fwUpdateDataMessage = new FWUpdateDataMessage();

            #region Check connection status

            // Activate refreshes GPlusDeviceInfoValueMessage; without a reply the update is
            // refused with a connection error before the Started event is raised.
            this.Activate();
            if (this.GPlusDeviceInfoValueMessage == null)
            {
                this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateConnectionErrorMessage));
                return;
            }

            // Updating the bootloader is refused while the device reports bootloader mode.
            if (this.GPlusDeviceInfoValueMessage.IsInBootloaderMode && updateType == FWUpdateCommandMessage.UpdateTypeEnum.BootLoader)
            {
                this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateConnectionErrorMessage));
                return;
            }

            #endregion

            this.FlashUpdateStarted?.Invoke(this, new MessagingEventArgs(FlashUpdateStartedMessage));
            // Set before any transfer so the ordinary send methods stop writing; each early return
            // below clears it itself because those returns skip the reset at the end of the
            // method.
            this.IsFlashUpdating = true;

            try
            {
                #region Get file size

                long remainFileSize = 0;

                // The size is found by reading the whole asset one byte at a time, and the asset
                // is opened again later for the transfer; a 600-byte image gives remainFileSize
                // 600.
                using (Stream stream = this.NaviApplication.Assets.Open(assetPath))
                {
                    while (stream.ReadByte() >= 0)
                    {
                        remainFileSize++;
                    }
                }

                #endregion

                #region Order Flash Update Process Start

                fwUpdateCommandMessage.ComandType = FWUpdateCommandMessage.CommandTypeEnum.Request;
                // The request carries the total size, cast to uint, together with the update type
                // and start address.
                fwUpdateCommandMessage.FileSize = (uint)remainFileSize;
                if (updateType == FWUpdateCommandMessage.UpdateTypeEnum.BootLoader)
                {
                    // Update Bootloader
                    fwUpdateCommandMessage.UpdateType = FWUpdateCommandMessage.UpdateTypeEnum.BootLoader;
                    fwUpdateCommandMessage.StartAddress = 0u;
                }
                else
                {
                    // Update Firmware
                    fwUpdateCommandMessage.UpdateType = FWUpdateCommandMessage.UpdateTypeEnum.Application;
                    // The application image uses start address 0x40000 and the bootloader image 0.
                    fwUpdateCommandMessage.StartAddress = 0x40000u;
                }
                fwUpdateCommandMessage.UpdateBinaryData();

                // Send order
                if (!this.TrySendMessage(fwUpdateCommandMessage, AckMessageWaitingTime, 10))
                {
                    // The request got ten attempts of 1000 ms instead of the default three; if
                    // none is acknowledged, the update ends with a no-response error.
                    this.IsFlashUpdating = false;
                    this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateNoResponseErrorMessage));
                    return;
                }

                #region Wait rebooting and status changed

                //ReSharper disable once InvertIf
                if (this.IsInBootloaderMode)
                {
                    // Update bootloader
                    if (!this.WaitFWUpdateStatus(DataTxWaitingTimeInBootloaderMode, DataTxWaitTimeoutInBootloaderMode,
                        FWUpdateStatusMessage.StatusEnum.Ready))
                    {
                        // Reached when no Ready status arrives within 10 s after the 1000 ms sleep
                        // on the bootloader-mode path.
                        this.IsFlashUpdating = false;
                        this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateNoResponseErrorMessage));
                        return;
                    }
                }
                else
                {
                    // Update firmware
                    this.FlashUpdateStarusUpdated?.Invoke(this, new MessagingEventArgs(FlashUpdateDeviceRebootingMessage));
                    // On the firmware-mode path, after a 10000 ms sleep the status must read
                    // Occupied within 100 s, and then the same request is sent again with ten
                    // attempts.
                    if (!this.WaitFWUpdateStatus(DataTxWaitingTimeInFirmwareMode,
                        DataTxWaitTimeoutInFirmwareMode, FWUpdateStatusMessage.StatusEnum.Occupied))
                    {
                        this.IsFlashUpdating = false;
                        this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateNoResponseErrorMessage));
                        return;
                    }

                    // Send command for bootloader mode
                    if (!this.TrySendMessage(fwUpdateCommandMessage, AckMessageWaitingTime, 10))
                    {
                        this.IsFlashUpdating = false;
                        // Failure of this second request is reported as a reboot error, separate
                        // from the no-response error of the first.
                        this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateRebootErrorMessage));
                        return;
                    }
                }

                #endregion

                #endregion

                #region Flash update

                this.FlashUpdateDataTransferStarted?.Invoke(this, new MessagingEventArgs(FlashUpdateDataTransferStartedMessage));

                int sentRate = 0;
                long fileSize = remainFileSize;
                // Sequence numbers start at 0 and increase by one per acknowledged chunk.
                fwUpdateDataMessage.SequenceNumber = 0;

                try
                {
                    using (BinaryReader reader = new BinaryReader(this.NaviApplication.Assets.Open(assetPath)))
                    {
                        while (remainFileSize > 0)
                        {
                            fwUpdateDataMessage.ResetData();
                            // Chunks are at most 256 bytes; a 600-byte image goes as 256, 256 and
                            // 88 bytes with sequence numbers 0, 1 and 2.
                            long validDataSize = (remainFileSize > 256)
                                ? 256
                                : remainFileSize;

                            var buff = reader.ReadBytes((int)validDataSize);
                            for (int i = 0; i < buff.Length; i++)
                            {
                                fwUpdateDataMessage[i] = buff[i];
                            }

                            fwUpdateDataMessage.ValidDataSize = (ushort)validDataSize;
                            fwUpdateDataMessage.UpdateBinaryData();

                            // Each chunk gets a single attempt with a 2000 ms wait; a missing or
                            // non-NoError ack ends the update with a data transfer error and
                            // returns without sending Abort.
                            if (!this.TrySendMessage(fwUpdateDataMessage, 2000, 1))
                            {
                                this.IsFlashUpdating = false;
                                this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateDataTransferErrorMessage));
                                return;
                            }

                            remainFileSize -= validDataSize;
                            fwUpdateDataMessage.SequenceNumber++;

                            // Progress is the percentage sent, in integer math; for 1000 bytes
                            // after the first chunk remainFileSize is 744, 74400 / 1000 = 74, so
                            // 26 is reported. fileSize is never zero here because the loop only
                            // runs while bytes remain.
                            sentRate = 100 - (int)(remainFileSize * 100 / fileSize);
                            this.FlashUpdateProgress?.Invoke(this, new ProgressEventArgs(sentRate));
                        }

                        // Pauses 200 ms after the last chunk before sending the Completed command.
                        System.Threading.Thread.Sleep(200);  //Wait for trimming files

                        // Order Flash Update Process Compole
                        fwUpdateCommandMessage.ComandType = FWUpdateCommandMessage.CommandTypeEnum.Completed;
                        fwUpdateCommandMessage.UpdateBinaryData();

                        // Completed uses the default three attempts; on success the Completed
                        // event is raised and IsFlashUpdating is cleared at the end of the method.
                        if (this.TrySendMessage(fwUpdateCommandMessage))
                        {
                            this.FlashUpdateCompleted?.Invoke(this,
                                new MessagingEventArgs(FlashUpdateCompletedMessage));
                        }
                        else
                        {
                            this.IsFlashUpdating = false;
                            this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateNoResponseErrorMessage));
                            return;
                        }
                    }
                }
                catch
                {
                    // Order Flash Update Process Canceled
                    fwUpdateCommandMessage.ComandType = FWUpdateCommandMessage.CommandTypeEnum.Abort;
                    // Any exception while reading or sending the data leads to an Abort command
                    // whose result is ignored, then the Canceled event; execution then falls
                    // through to clear IsFlashUpdating.
                    fwUpdateCommandMessage.UpdateBinaryData();
                    this.TrySendMessage(fwUpdateCommandMessage);

                    this.FlashUpdateCanceled?.Invoke(this, new MessagingEventArgs(FlashUpdateCanceledMessage));
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions outside the data loop, such as from opening the asset for counting,
                // are passed to the crash-tracking call and reported as an unknown error.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                this.FlashUpdateError?.Invoke(this, new MessagingEventArgs(FlashUpdateUnknownErrorMessage));
            }

            // Cleared here after completion, cancel and unexpected error; the early returns above
            // clear it themselves.
            this.IsFlashUpdating = false;
        }

        /// <summary>
        /// ステータスを受信するかタイムアウトするまで待ち、最終受信ステータスが一致するか確認（受信ロジックは別途実装）
        /// </summary>
        /// <param name="waitingMSTime">ミリ秒待ち時間</param>
        /// <param name="timeoutSecond">タイムアウト秒（ミリ秒待ち時間含む）</param>
        /// <param name="waitingStatus">ウェイトしたいステータス</param>
        /// <returns></returns>
        private bool WaitFWUpdateStatus(int waitingMSTime, double timeoutSecond, FWUpdateStatusMessage.StatusEnum waitingStatus)
        {
            // Sleeps first, then clears LastFWUpdateStatusMessage and spins without sleeping until
            // receive handling on another thread stores a status or timeoutSecond passes, counted
            // from after the sleep. The result is true only when a status arrived and equals
            // waitingStatus; in firmware mode that is a 10 s sleep and then up to 100 s of
            // polling.
            System.Threading.Thread.Sleep(waitingMSTime);

            // Cleared after the sleep, so a status that arrived during the sleep does not count.
            this.LastFWUpdateStatusMessage = null;
            DateTime startTime = DateTime.Now;
            while (true)
            {
                if (this.LastFWUpdateStatusMessage != null)
                {
                    break;
                }

                if ((DateTime.Now - startTime).TotalSeconds > timeoutSecond)
                {
                    break;
                }
            }

            return (this.LastFWUpdateStatusMessage != null && this.LastFWUpdateStatusMessage.Status == waitingStatus);
        }
        #endregion

        #region Public event

        /// <summary>
        /// Raised from UpdateFirm on the thread that runs it; FlashUpdateError covers refusals
        /// before the start as well as failures during the transfer.
        /// </summary>
        public event EventHandler<MessagingEventArgs> FlashUpdateStarted;
        public event EventHandler<MessagingEventArgs> FlashUpdateStarusUpdated;
        public event EventHandler<MessagingEventArgs> FlashUpdateDataTransferStarted;
        public event EventHandler<ProgressEventArgs> FlashUpdateProgress;
        public event EventHandler<MessagingEventArgs> FlashUpdateCompleted;
        public event EventHandler<MessagingEventArgs> FlashUpdateCanceled;
        public event EventHandler<MessagingEventArgs> FlashUpdateError;

        #endregion

        #region Messages

        /// <summary>
        /// English defaults, replaced in the constructor with the application's strings.
        /// </summary>
        string FlashUpdateStartedMessage { get; set; } = "Update started.";
        string FlashUpdateDeviceRebootingMessage { get; set; } = "Device rebooting.";
        string FlashUpdateDataTransferStartedMessage { get; set; } = "Data transfer started.";
        string FlashUpdateCompletedMessage { get; set; } = "Update completed. Please wait reboot and reconnection.";
        string FlashUpdateCanceledMessage { get; set; } = "Update canceled. Please wait reboot and reconnection.";
        string FlashUpdateConnectionErrorMessage { get; set; } = "Connection error.";
        string FlashUpdateNoResponseErrorMessage { get; set; } = "No response error.";
        string FlashUpdateRebootErrorMessage { get; set; } = "Reboot error.";
        string FlashUpdateDataTransferErrorMessage { get; set; } = "Data transfer error.";
        string FlashUpdateUnknownErrorMessage { get; set; } = "Unknown error.";

        #endregion

        #region AgriBusNaviLib上の共通インスタンス

        /// <summary>
        /// Explicit interface members that expose the inherited properties under the interface
        /// names without adding logic.
        /// </summary>
        GnssProperties IPositionAndAttitudeHandler.CalculatedGnssProperties => this.CalculatedGnssProperties;
        GnssProperties IPositionAndAttitudeHandler.GnssPropertiesSource => this.GnssPropertiesSource;
        Vector3 IPositionAndAttitudeHandler.GnssAntennaPosFromRefPoint { get => this.GnssAntennaPosFromRefPoint; set => this.GnssAntennaPosFromRefPoint = value; }
        Attitude IPositionAndAttitudeHandler.GnssAntennaAttitudeOffset { get => this.GnssAntennaAttitudeOffset; set => this.GnssAntennaAttitudeOffset = value; }
        MobileStatus.DirectionEnum IPositionAndAttitudeHandler.Direction => this.Direction;
        bool IPositionAndAttitudeHandler.UseGeoMagHeading { get => this.UseGeoMagHeading; set => this.UseGeoMagHeading = value; }
        float IPositionAndAttitudeHandler.MagOffset { get => this.MagOffset; set => this.MagOffset = value; }
        ImuSourceEnum IPositionAndAttitudeHandler.ImuSource { get => this.ImuSource; set => this.ImuSource = value; }
        double IPositionAndAttitudeHandler.SingleAntennaHeadingLowPassFilterRatio { get => this.SingleAntennaHeadingLowPassFilterRatio; set => this.SingleAntennaHeadingLowPassFilterRatio = value; }
        double IPositionAndAttitudeHandler.ImuAccelLowPassFilterRatio { get => this.ImuAccelLowPassFilterRatio; set => this.ImuAccelLowPassFilterRatio = value; }
        double IPositionAndAttitudeHandler.ImuGyroLowPassFilterRatio { get => this.ImuGyroLowPassFilterRatio; set => this.ImuGyroLowPassFilterRatio = value; }

        void IPositionAndAttitudeHandler.UpdateMobileStatus(MobileStatus mobileStatus, Vector3 refPositionOffset)
        {
            // Forwards to the base implementation with the same arguments.
            base.UpdateMobileStatus(mobileStatus, refPositionOffset);
        }

        void IPositionAndAttitudeHandler.EstimatePositionAndAttitude(double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset)
        {
            // Forwards to the base estimator; the out values are exactly those the base sets.
            base.EstimatePositionAndAttitude(forecastTime, out heading, out roll, out pitch, out positionOffset);
        }

        #endregion
    }

    #endregion
}
