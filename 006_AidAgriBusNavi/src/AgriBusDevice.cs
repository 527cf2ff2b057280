/*
 * Connects the navigation service to a GNSS and steering device that talks over a binary message
 * stream. Incoming bytes from the Bluetooth SPP or USB serial handlers go into the inherited
 * decoder. Each decoded message passes through the base handler first and then through a local
 * reply step. Outgoing command and settings messages read current values from NaviService, are
 * skipped while the device reports bootloader or flash-update state, and are written only through
 * the Bluetooth SPP service. Settings messages are retried and wait for a matching ack. Activate
 * and the 2- and 5-second background tasks request device info, firmware versions and RTK mode
 * until replies arrive, and Bluetooth connect and disconnect set or reset the cached device type
 * and the once-only NMEA flag.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Aid;
using Aid.Rtcm;
using MessageTypeEnum = Aid.AgriBusCore.MessageTypeEnum;
using Aid.AgriBusConnect;
using Aid.AgriBusCore;
using Aid.Geometry;
using Aid.Navigation;
using Aid.Utility;

using Bluetooth;
using Bluetooth.Classic.SPP;
using Android.Bluetooth;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Builds on AgriBusCore for decoding, message state and attitude, and acts as the receive
    /// handler for both serial transports and as the position and attitude handler.
    /// </summary>
    public class AgriBusDevice : AgriBusCore.AgriBusCore, IBluetoothSppRxDataHandler, UsbSerial.IUsbSerialPortRxDataHandler, IPositionAndAttitudeHandler
    {
        /// <summary>
        /// The number of send attempts used by TrySendMessageAsync and the upper bound on
        /// device-info requests in RequestDeviceInfoMessage.
        /// </summary>
        private const int MessagingRetryCount = 3;
        /// <summary>
        /// Milliseconds to wait for a matching ack on each attempt, and the pause between
        /// device-info requests. Three attempts at 1000 ms give about 3 seconds before a settings
        /// send reports failure.
        /// </summary>
        private const int AckMessageWaitingTime = 1000;

        /// <summary>
        /// The device type derived from the Bluetooth name when SPP connects. DeviceType uses it
        /// only when the base class reports Invalid, and disconnect sets it back to Invalid.
        /// </summary>
        private DeviceTypeEnum _deviceType = DeviceTypeEnum.Invalid;

        /// <summary>
        /// Set once the NMEA output settings have been accepted. Together with the firmware-version
        /// check, it keeps the 5-second task from sending them again, and disconnect clears it so a
        /// new connection sends them once more.
        /// </summary>
        private bool _isSentNmeaOutputConfig = false;

        /// <summary>
        /// NaviService is required because nearly every member reads settings or the SPP service
        /// through it. Passing null throws ArgumentNullException at construction, not later.
        /// </summary>
        public AgriBusDevice(AgriBusNaviService naviService)
        {
            NaviService = naviService ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// A once-only latch for SendHxgnOverrideGainMessage. It is set only after a send and is
        /// not cleared by OnBluetoothDisconnected, so callers must reset it through the public
        /// setter to send again.
        /// </summary>
        public bool IsSendedHxgnOverrideGainMessage { get; set; } = false;
        /// <summary>
        /// Sends the override-gain value at most once per latch. It sends only for the Gplus or G2
        /// source, outside bootloader or flash update, while connected and with the steering link
        /// reported Connected for the one steer type tested. If any condition fails, it returns
        /// without setting the latch, so a later call tries again.
        /// </summary>
        public async Task SendHxgnOverrideGainMessage(CancellationToken cancellationToken)
        {
            // 送信済み判定
            if (IsSendedHxgnOverrideGainMessage)
            {
                return;
            }

            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Gplus &&
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.G2)
            {
                return;
            }

            // G+マイコン状態
            // GNSS関連器の状態送信は停止
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return;
            }

            // ガイダンス表示条件判定
            if (IsConnected && NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected)
            {
                // エンコーダステア
                if (NaviService.AgriBusDevice.AutoDriveSteerType == AutoDriveSteerTypeEnum.Hexagon)
                {
                    // HX-GN Override Gain設定
                    ushort deg = 65535;
                    // The threshold maps to a gain value as follows. Values of 100 or more keep
                    // 65535. Values from 13 to 99 are capped at 12. Values below 13 pass through.
                    // For example, 150 gives 65535, 50 gives 12 and 7 gives 7.
                    if (NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold < 100)
                    {
                        if (NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold < 13)
                        {
                            deg = (ushort)NaviService.NaviSettings.CurrentAutoSteerSetting.HxgnOverrideThreshold;
                        }
                        else
                        {
                            deg = 12;
                        }
                    }
                    // The latch is set only after the awaited send returns. Its bool result is not
                    // checked, so a send that reports false still counts as done.
                    await SendMessageAsync(new HxgnOverrideGainMessage(deg), cancellationToken);
                    IsSendedHxgnOverrideGainMessage = true;
                }
            }
        }

        /// <summary>
        /// Gated only by the GNSS source; there is no connection or bootloader check in this
        /// method. It sends once with no ack wait, and SendMessageAsync returns false when no SPP
        /// service exists.
        /// </summary>
        public async Task SendHxgnClearAlarmsMessage(CancellationToken cancellationToken)
        {
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Gplus &&
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.G2)
            {
                return;
            }

            // ステアリングエラー解除指令送信
            await SendMessageAsync(new HxgnClearAlarmsMessage(), cancellationToken);
        }

        /// <summary>
        /// Sends the steering command for the current GNSS source. GMiniRSeries uses
        /// AutoSteerMotorCommand, and Gplus or G2 use AutoDriveSteerCommmnd. Any other source, no
        /// connection, or bootloader or flash update sends nothing. Sends are single writes without
        /// an ack.
        /// </summary>
        public async Task SendAutoDriveSteerCommands(CancellationToken cancellationToken, bool resetDriveError = false)
        {
            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return;
            }

            if (IsConnected)
            {
                // Sources not listed in the cases fall through the switch, so nothing is sent for
                // them.
                switch (NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.GMiniRSeries:
                        // UpdateBinaryData runs under the command's SyncRoot so the bytes are not
                        // built while other code holding the same lock is changing the fields. The
                        // send happens after the lock is released because C# does not allow await
                        // inside a lock.
                        lock (AutoSteerMotorCommand.SyncRoot)
                        {
                            // バイナリデータ作成
                            AutoSteerMotorCommand.UpdateBinaryData();
                        }

                        // メッセージ送信
                        await SendMessageAsync(AutoSteerMotorCommand, cancellationToken);
                        break;
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.G2:
                        // When resetDriveError is true, the reset bit is written into the shared
                        // command object before its bytes are rebuilt. This method does not clear
                        // the bit afterwards.
                        lock (AutoDriveSteerCommmnd.SyncRoot)
                        {
                            // ステアリングエラー解除指令 設定
                            if (resetDriveError == true)
                            {
                                AutoDriveSteerCommmnd.AutoDriveSystemCommandBit = AutoDriveSystemCommandBitEnum.ResetDriveError;
                            }

                            // バイナリデータ作成
                            AutoDriveSteerCommmnd.UpdateBinaryData();
                        }

                        // メッセージ送信
                        await SendMessageAsync(AutoDriveSteerCommmnd, cancellationToken);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds and sends three commands in a fixed order: steer, then speed and direction,
        /// then hitch and PTO. Each one is serialized under its own lock and then awaited, so each
        /// write finishes before the next command is built.
        /// </summary>
        public async Task SendAutoDriveCommands(CancellationToken cancellationToken)
        {
            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return;
            }

            if (IsConnected)
            {
                // 制御指令 生成
                lock (AutoDriveSteerCommmnd.SyncRoot)
                {
                    // バイナリデータ作成
                    AutoDriveSteerCommmnd.UpdateBinaryData();
                }

                // メッセージ送信
                await SendMessageAsync(AutoDriveSteerCommmnd, cancellationToken);

                // 制御指令 生成
                lock (AutoDriveSpeedAndDirectionCommand.SyncRoot)
                {
                    // バイナリデータ作成
                    AutoDriveSpeedAndDirectionCommand.UpdateBinaryData();
                }

                // メッセージ送信
                await SendMessageAsync(AutoDriveSpeedAndDirectionCommand, cancellationToken);

                // 制御指令 生成
                lock (AutoDriveHitchAndPtoCommand.SyncRoot)
                {
                    // バイナリデータ作成
                    AutoDriveHitchAndPtoCommand.UpdateBinaryData();
                }

                // メッセージ送信
                await SendMessageAsync(AutoDriveHitchAndPtoCommand, cancellationToken);
            }
        }

        /// <summary>
        /// Same pattern as SendAutoDriveCommands for the two MAM commands: steer first, then robot,
        /// each serialized under its SyncRoot and sent without waiting for an ack.
        /// </summary>
        public async Task SendMamCommands(CancellationToken cancellationToken)
        {
            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return;
            }

            if (IsConnected)
            {
                // 制御指令 生成
                lock (MamSteerCommmnd.SyncRoot)
                {
                    // バイナリデータ作成
                    MamSteerCommmnd.UpdateBinaryData();
                }

                // メッセージ送信
                await SendMessageAsync(MamSteerCommmnd, cancellationToken);

                // 制御指令 生成
                lock (MamRobotCommmnd.SyncRoot)
                {
                    // バイナリデータ作成
                    MamRobotCommmnd.UpdateBinaryData();
                }

                // メッセージ送信
                await SendMessageAsync(MamRobotCommmnd, cancellationToken);
            }
        }

        /// <summary>
        /// Sets the encoder centre and limits from the current raw encoder position. The centre is
        /// read and offset before the guards. A negative maximum steering angle throws even during
        /// bootloader mode. Bootloader or flash update returns true without sending. The result is
        /// false when disconnected or when every retry ends without a NoError ack.
        /// </summary>
        public async Task<bool> SendHxgnSteerSettingsCommand(double? angleOffset = null, CancellationToken cancellationToken = default)
        {
            // 操舵角度を取得
            ushort centerPosition = HxgnSteerStatus.EncoderRawPosition;

            // 操舵最大角度を取得
            double angleSettings = NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking;

            // 角度オフセット調整
            if (angleOffset != null)
            {
                // The offset is scaled by 100/20 to get encoder counts. For example, an offset of
                // 1.0 adds 5 counts. The shifted center is kept within 0..65535.
                centerPosition = (ushort)Calc.TrimValue<int>(centerPosition + (int)(angleOffset.Value * 100 / 20), 0, 65535);
            }

            // Gガード
            if (angleSettings < 0)
            {
                // Thrown before the bootloader and connection checks, so an invalid setting is
                // reported whatever the device state.
                throw new ArgumentOutOfRangeException();
            }

            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                // Reports success without sending, so callers such as SetAutoDriveSteerCenter
                // cannot tell a skipped update from an accepted one.
                return true;
            }

            if (IsConnected)
            {
                // メッセージ設定
                var message = new HxgnSteerSettingsCommandMessage();

                // 初期化
                message.EncoderCenterPosition = centerPosition;

                // 操舵角度情報
                ushort angle = (ushort)((Math.Abs(angleSettings) * 100) / 20);
                // The limits are computed as int and trimmed to 0..65535. For example, a center
                // of 10 with an angle of 150 gives 0.
                message.EncoderPositionMin = (ushort)Calc.TrimValue<int>(centerPosition - angle, 0, 65535);
                // With a working angle of 30, the angle is 30 * 100 / 20 = 150 counts. A centre of
                // 1000 then gives limits 850 and 1150, and a centre of 65500 gives a maximum
                // trimmed to 65535.
                message.EncoderPositionMax = (ushort)Calc.TrimValue<int>(centerPosition + angle, 0, 65535);

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as the other steer settings method but in signed encoder counts. The offset is
        /// subtracted here instead of added, and the limits are not clamped to a ushort range.
        /// </summary>
        public async Task<bool> SendKeyaSteerSettingsCommand(double? angleOffset = null, CancellationToken cancellationToken = default)
        {
            // 操舵パルスデータを取得
            int centerPosition = KeyaSteerStatus.EncoderRawCountCurrent;

            // 操舵最大角度を取得
            double angleSettings = NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking;

            // 角度オフセット調整
            if (angleOffset != null)
            {
                // The offset is scaled by 100 * 4166 / 1000 and truncated by the int cast. For
                // example, an offset of 1.0 gives 416.6, which becomes 416 counts subtracted from
                // the centre.
                centerPosition -= (int)(angleOffset.Value * 100 * 4166 / 1000);
            }

            // Gガード
            if (angleSettings < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return true;
            }

            if (IsConnected)
            {
                // メッセージ設定
                var message = new KeyaSteerSettingsCommandMessage();

                // 初期化
                message.EncoderRawCountCenter = centerPosition;

                // 操舵角度情報
                int angle = (int)((Math.Abs(angleSettings) * 100 * 4166) / 1000);
                // With a working angle of 30, the angle is 30 * 100 * 4166 / 1000 = 12498 counts.
                // A centre of 0 then gives limits of -12498 and 12498.
                message.EncoderRawCountMin = Calc.TrimValue<int>(centerPosition - angle, int.MinValue, int.MaxValue);
                message.EncoderRawCountMax = Calc.TrimValue<int>(centerPosition + angle, int.MinValue, int.MaxValue);

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the steering wheel centre is sent for this device; no min or max limit is written,
        /// though the working angle is still checked for being negative. Return values follow the
        /// other settings methods: true when skipped in bootloader mode or acked, and false
        /// otherwise.
        /// </summary>
        public async Task<bool> SendAutoSteerMotorSettingsCommand(double? angleOffset = null, CancellationToken cancellationToken = default)
        {
            // 操舵最大角度を取得
            double angleSettings = NaviService.NaviSettings.CurrentAutoSteerSetting.MaxSteeringAngleOnWorking;

            // 操舵角度を取得
            // 微妙に違うようだが、少なくともカウント値で見るとこれで正しい。
            // 16384count=0点のため、16384を加算する。
            // ※モータ値とハンドル値の単位調整は、マイコン最終部の文字列化処理で行う。
            int centerPosition = (AutoSteerMotorStatus.SteeringWheelAngle + AutoSteerMotorStatus.SteeringWheelCenterAngle);

            // 角度オフセット調整
            if (angleOffset != null)
            {
                // Each unit of offset moves the centre by 15 counts. An offset of 2.0 subtracts
                // 30, and -1.5 adds 22 after truncation.
                centerPosition -= (int)(angleOffset.Value * 15);
            }

            // Gガード
            if (angleSettings < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return true;
            }

            if (IsConnected)
            {
                // メッセージ設定
                var message = new AutoSteerMotorSettingsCommandMessage();

                // 初期化
                message.SetSteeringWheelCenterAngle = true;
                // The Set flag is raised together with the value, which marks that the centre
                // field in this message is to be applied.
                message.SteeringWheelCenterAngle = centerPosition;

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prefers the AutoDriveSteerStatus report, falls back to AutoSteerMotorStatus, and returns
        /// None when neither has been received.
        /// </summary>
        public AutoDriveSteerTypeEnum AutoDriveSteerType
        {
            get
            {
                if (AutoDriveSteerStatus.Available)
                {
                    return AutoDriveSteerStatus.SteerType;
                }
                else if (AutoSteerMotorStatus.Available)
                {
                    return AutoSteerMotorStatus.SteerType;
                }
                else
                {
                    return AutoDriveSteerTypeEnum.None;
                }
            }
        }

        /// <summary>
        /// Checks the status sources in priority order. An available AutoDriveSteerStatus decides
        /// the result on its own. An available motor status counts as Connected only if it names a
        /// steer type. MAM status is checked only when neither of the others is available. Every
        /// other case yields NoConnection.
        /// </summary>
        public AutoDriveConnectionStatusEnum AutoDriveConnectionStatus
        {
            get
            {
                if (AutoDriveSteerStatus.Available)
                {
                    return AutoDriveSteerStatus.SteerConnectionStatus;
                }
                else if (AutoSteerMotorStatus.Available)
                {
                    // A motor status with steer type None drops to NoConnection without consulting
                    // MamSteerStatus, because the else-if chain has already been entered.
                    if (AutoSteerMotorStatus.SteerType != AutoDriveSteerTypeEnum.None)
                    {
                        return AutoDriveConnectionStatusEnum.Connected;
                    }
                }
                else if (MamSteerStatus.Available)
                {
                    return AutoDriveConnectionStatusEnum.Connected;
                }

                return AutoDriveConnectionStatusEnum.NoConnection;
            }
        }

        /// <summary> エンコーダの探索状態 </summary>
        public bool AutoDriveSteerSettingsAcceptable
        {
            // The first available device wins, in this order: the Hxgn encoder, then the Keya
            // encoder, then the motor, which always counts as acceptable. With no device, the
            // result is false.
            get
            {
                if (HxgnSteerStatus.Available)
                {
                    return HxgnSteerStatus.EncoderSettingsAcceptable;
                }

                if (KeyaSteerStatus.Available)
                {
                    return KeyaSteerStatus.EncoderSettingsAcceptable;
                }

                if (AutoSteerMotorStatus.Available)
                {
                    return true;
                }

                // 機器不明
                return false;
            }
        }

        /// <summary> エンコーダ探索と中央位置付着の状態 </summary>
        public bool AutoDriveSteerSettingsEnabled
        {
            // Uses the same priority as AutoDriveSteerSettingsAcceptable, but the motor reports
            // its own SettingsEnabled flag instead of a fixed true.
            get
            {
                if (HxgnSteerStatus.Available)
                {
                    return HxgnSteerStatus.EncoderSettingsEnabled;
                }

                if (KeyaSteerStatus.Available)
                {
                    return KeyaSteerStatus.EncoderSettingsEnabled;
                }

                if (AutoSteerMotorStatus.Available)
                {
                    return AutoSteerMotorStatus.SettingsEnabled;
                }

                // 機器不明
                return false;
            }
        }

        /// <summary>
        /// Dispatches centring to whichever steering device has reported status, in the same Hxgn,
        /// Keya, motor order. It returns false without sending when none is available.
        /// </summary>
        public async Task<bool> SetAutoDriveSteerCenter(double? angleOffset = null, CancellationToken cancellationToken = default)
        {
            if (HxgnSteerStatus.Available)
            {
                return await SendHxgnSteerSettingsCommand(angleOffset, cancellationToken);
            }
            else if (KeyaSteerStatus.Available)
            {
                return await SendKeyaSteerSettingsCommand(angleOffset, cancellationToken);
            }
            else if (AutoSteerMotorStatus.Available)
            {
                return await SendAutoSteerMotorSettingsCommand(angleOffset, cancellationToken);
            }

            return false;
        }

        /// <summary>
        /// Only the two encoder devices report an angle here, and any other setup reads 0. A 0
        /// therefore does not prove the wheel is centred.
        /// </summary>
        public double AutoDriveSteerCurrentSteeringAngle
        {
            get
            {
                if (HxgnSteerStatus.Available)
                {
                    return HxgnSteerStatus.CurrentSteeringAndle;
                }
                if (KeyaSteerStatus.Available)
                {
                    return KeyaSteerStatus.CurrentSteeringAndle;
                }

                return 0;
            }
        }

        /// <summary>
        /// Takes the override flag from the drive-steer status first and then from the motor
        /// status. It is false when neither is available.
        /// </summary>
        public bool AutoDriveSteerOverrideDetected
        {
            get
            {
                if (AutoDriveSteerStatus.Available)
                {
                    return AutoDriveSteerStatus.OverrideDetected;
                }

                if (AutoSteerMotorStatus.Available)
                {
                    return AutoSteerMotorStatus.OverrideDetected;
                }

                return false;
            }
        }

        /// <summary>
        /// Reading this property consumes the press. A completed press on digital input 1, or the
        /// switch message flag, is cleared as it is reported, so each press returns true exactly
        /// once. The switch message is used only when no digital input data has been received.
        /// </summary>
        public bool IsAutoSteerSwitchON
        {
            get
            {
                // SW_ON/SW_OFF応答状態取得
                bool isSwitchON = false;

                if (DigitalInDataMessage.Available)
                {
                    // Only the PressCompleted state counts. Other states are left untouched for
                    // later reads.
                    if ((DigitalInSWState[1] == DigitalInSWStateTypeEnum.PressCompleted))
                    {
                        DigitalInSWState[1] = DigitalInSWStateTypeEnum.None;
                        isSwitchON = true;
                    }
                }
                else if (AutoDriveSteerSwitchMessage.IsSwitchON)
                {
                    AutoDriveSteerSwitchMessage.IsSwitchON = false;
                    isSwitchON = true;
                }

                return isSwitchON;
            }
        }

        /// <summary>
        /// Set once in the constructor. All settings, account data and the SPP service are reached
        /// through it.
        /// </summary>
        private AgriBusNaviService? NaviService { get; set; }
        /// <summary>
        /// Follows NaviService, so a replaced SPP service is picked up on the next access.
        /// IsConnected and SendMessageAsync both depend on it.
        /// </summary>
        private BluetoothSppService? BluetoothSppService => NaviService?.BluetoothSppService;

        /// <summary> 本体デバイス種別(SPP接続時のみ) </summary>
        public new DeviceTypeEnum DeviceType
        {
            // The value reported by the base class takes priority. The Bluetooth-name guess is
            // used only while the base still says Invalid.
            get
            {
                // 親クラスの値を返却
                if (base.DeviceType != DeviceTypeEnum.Invalid)
                {
                    return base.DeviceType;
                }

                // プロパティ値で判定
                return _deviceType;
            }
        }

        /// <summary> GRxモードのゲッター(SPP通信時のみ) </summary>
        public DeviceModeEnum? DeviceMode
        {
            get
            {
                // Null when disconnected or when no RTK mode reply has arrived. Otherwise the raw
                // mode value is cast straight to DeviceModeEnum.
                if (IsConnected && RtkModeMessage.Available)
                {
                    return (DeviceModeEnum)RtkModeMessage.Mode;
                }

                return null;
            }
        }

        /// <summary> ファームウェアのバージョン取得/ESP(SPP通信時のみ) </summary>
        public uint? EspFirmwareVersionValue
        {
            get
            {
                // Null both when disconnected and before a version reply arrives.
                // RequestFirmwareVersion keeps asking while Available is false.
                if (!IsConnected || !FwVersionEsp.Available)
                {
                    return null;
                }
                return FwVersionEsp.FirmwareVersionValue;
            }
        }

        /// <summary> ファームウェアのバージョン取得/NXP(SPP通信時のみ) </summary>
        public uint? NxpFirmwareVersionValue
        {
            get
            {
                if (!IsConnected || !FwVersionNxp.Available)
                {
                    return null;
                }
                return FwVersionNxp.FirmwareVersionValue;
            }
        }

        public string? EspFirmwareVersionString
        {
            get
            {
                if (!IsConnected || !FwVersionEsp.Available)
                {
                    return null;
                }
                return FwVersionEsp.FirmwareVersionString;
            }
        }

        public string? NxpFirmwareVersionString
        {
            get
            {
                if (!IsConnected || !FwVersionNxp.Available)
                {
                    return null;
                }
                return FwVersionNxp.FirmwareVersionString;
            }
        }

        /// <summary> 携帯電話網信号受信レベル </summary>
        public ModemStatusMessage.SignalStrength? CellularSignalStrength
        {
            get
            {
                // Cellular data is reported only for a connected G2. Any other device type gives
                // null, even if a modem status was received.
                if (!IsConnected || DeviceType != DeviceTypeEnum.G2)
                {
                    return null;
                }
                return ModemStatus.Signal;
            }
        }

        /// <summary> 携帯電話網入問状態 </summary>
        public ModemStatusMessage.NetworkStatus? CellularNetworkStatus
        {
            get
            {
                if (!IsConnected || DeviceType != DeviceTypeEnum.G2)
                {
                    return null;
                }
                return ModemStatus.Network;
            }
        }

        public double? GnssAccuracyCentimetre
        {
            get
            {
                if (IsConnected)
                {
                    if (Gnss1UbxNavPvtMessage.Available)
                    {
                        // Converts millimetres to centimetres. For example, a horizontal accuracy
                        // of 25 mm reads as 2.5 cm.
                        return Gnss1UbxNavPvtMessage.HorizontalAccuracyEstimate / 10.0; // mm -> cm
                    }
                }

                // 設定不正
                return null;
            }
        }

        /// <summary> ソリューションに寄与した衛星数を返す/Main </summary>
        public int? Gnss1AvailableSats
        {
            // Prefers the satellite count from the PVT message and falls back to the NAV-SAT
            // count. It is null when disconnected or when neither message is available.
            get
            {
                if (IsConnected)
                {
                    if (Gnss1UbxNavPvtMessage.Available)
                    {
                        return Gnss1UbxNavPvtMessage.NumOfSats;
                    }
                    else if (Gnss1UbxNavSatMessage.Available)
                    {
                        return Gnss1UbxNavSatMessage.AvailableSats;
                    }
                }

                // 設定不正
                return null;
            }
        }

        /// <summary> ソリューションに寄与した衛星数を返す/Sub </summary>
        public int? Gnss2AvailableSats
        {
            get
            {
                if (IsConnected)
                {
                    if (Gnss2UbxNavPvtMessage.Available)
                    {
                        return Gnss2UbxNavPvtMessage.NumOfSats;
                    }
                    else if (Gnss2UbxNavSatMessage.Available)
                    {
                        return Gnss2UbxNavSatMessage.AvailableSats;
                    }
                }

                // 設定不正
                return null;
            }
        }

        /// <summary> Carrier-to-noise density ratio csを返す/Main </summary>
        public byte? Gnss1AverageCarrerToNoiseRatio
        {
            get
            {
                if (IsConnected && Gnss1UbxNavSatMessage.Available)
                {
                    return Gnss1UbxNavSatMessage.AverageCarrerToNoiseRatio;
                }

                // 設定不正
                return null;
            }
        }

        /// <summary> Carrier-to-noise density ratio csを返す/Sub </summary>
        public byte? Gnss2AverageCarrerToNoiseRatio
        {
            get
            {
                if (IsConnected && Gnss2UbxNavSatMessage.Available)
                {
                    return Gnss2UbxNavSatMessage.AverageCarrerToNoiseRatio;
                }

                // 設定不正
                return null;
            }
        }

        // 衛星情報
        private async Task PollingNavSatMessage(AddressEnum destAddr, CancellationToken cancellationToken = default)
        {
            // Requests one NAV-SAT report from the given GNSS unit. The reply arrives later
            // through the decoder, not as the result of this call.
            await SendMessageAsync(new UbxPollingMessage(UbloxMessage.UbxNAV.Sat, destAddr), cancellationToken);
        }

        // NMEA出力設定設定
        public async Task<bool> SendNmeaOutputSettings(CancellationToken cancellationToken = default)
        {
            // Applies only to the G2 source and returns false for any other. Bootloader or flash
            // update returns true without sending. The message needs the NXP firmware version,
            // because the rate rule below depends on it.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.G2)
            {
                return false;
            }

            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return true;
            }

            if (IsConnected && FwVersionNxp.Available)
            {
                // メッセージ設定
                var message = new NmeaOutputSettingsMessage(MessageFunctionEnum.Command);

                // ワイヤード期間契約済みの場合
                var plan = NaviService.AccountManager.MyPlan;
                // Output fields are copied only for the two wired plans with NMEA output enabled.
                // Otherwise the message keeps the values its constructor sets.
                if (plan == PlanEnum.Wired_Selective || plan == PlanEnum.Wired_All)
                {
                    if (NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputEnabled)
                    {
                        // メッセージ設定
                        message.Baudrate = (uint)NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputBaudrate;
                        message.MessageRate = (ushort)NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputMessageRate;
                        message.OutputGGA = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeGgaEnabled;
                        message.OutputVTG = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeVtgEnabled;
                        message.OutputGSA = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeGsaEnabled;
                        message.OutputGST = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeGstEnabled;
                        message.OutputRMC = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeRmcEnabled;
                        message.OutputZDA = NaviService.NaviSettings.CurrentImplementSetting.NmeaOutputTypeZdaEnabled;
                    }
                }

                // G+マイコンFWバージョン確認
                if (FwVersionNxp.CheckVersionLessThan(2, 5, 0, 0))
                {
                    if (message.MessageRate < 200)
                    {
                        message.MessageRate = 200;
                    }
                }

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> Bluetooth機器名(SPP通信時のみ) </summary>
        private string? CurrentBluetoothDeviceName
        {
            // Looks up the name of the device stored in the GNSS settings. The address format is
            // checked first because GetRemoteDevice rejects malformed addresses. The result is
            // null for a malformed address, a missing adapter or an unknown device.
            get
            {
                // G+③登録済みアドレス
                var address = NaviService.NaviSettings.CurrentGnssSetting.BluetoothDeviceAddress;
                if (BluetoothAdapter.CheckBluetoothAddress(address))
                {
                    // G+⑦ペアリング済みデバイス名
                    var device = NaviService.BluetoothAdapter?.GetRemoteDevice(address);
                    if (device == null)
                    {
                        return null;
                    }
                    return device.Name;
                }

                return null;
            }
        }

        public bool HasCellular
        {
            get
            {
                bool hasCellular = false;

                // Derived from the paired device name rather than from the connection, so it can
                // be evaluated while disconnected. It is true only when the name maps to
                // GMiniGrade0 or G2.
                var deviceName = CurrentBluetoothDeviceName;
                var deviceType = GetDeviceTypeFromDeviceName(deviceName);
                if (deviceType == DeviceTypeEnum.GMiniGrade0 || deviceType == DeviceTypeEnum.G2)
                {
                    hasCellular = true;
                }

                return hasCellular;
            }
        }

        /// <summary> ESPファームウェアのバージョン取得指令取得/必要に応じて繰り返し送出 </summary>
        /// <remarks> CheckFirmwareVersionEspExist不要 </remarks>
        private async Task RequestFirmwareVersionEsp(CancellationToken cancellationToken = default)
        {
            // ファームウェアのバージョン取得
            if (!FwVersionEsp.Available)
            {
                // Sends only while no ESP version has been received, so calling it on every
                // 5-second cycle repeats the request until a reply arrives.
                await SendFwVersionRequest(AddressEnum.MCU1, cancellationToken);
            }
        }

        /// <summary> NXPファームウェアのバージョン取得指令取得/必要に応じて繰り返し送出 </summary>
        /// <remarks> CheckFirmwareVersionNxpExist不要 </remarks>
        private async Task RequestFirmwareVersionNxp(CancellationToken cancellationToken = default)
        {
            // ファームウェアのバージョン取得
            if (!FwVersionNxp.Available)
            {
                await SendFwVersionRequest(AddressEnum.MCU2, cancellationToken);
            }
        }

        /// <summary> ファームウェアのバージョン取得指令取得/必要に応じて繰り返し送出 </summary>
        private async Task RequestFirmwareVersion(CancellationToken cancellationToken = default)
        {
            // Keyed on the GNSS source setting, not on DeviceType. GMiniRSeries asks for the ESP
            // version, G2 asks for ESP then NXP, and other sources send nothing.
            var gnssSource = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;

            if (gnssSource == GnssSourceEnum.GMiniRSeries)
            {
                // ファームウェアバージョン(ESP側)取得
                await RequestFirmwareVersionEsp(cancellationToken);
            }
            else if (gnssSource == GnssSourceEnum.G2)
            {
                // ファームウェアバージョン(ESP側)取得
                await RequestFirmwareVersionEsp(cancellationToken);

                // ファームウェアバージョン(NXP側)取得
                await RequestFirmwareVersionNxp(cancellationToken);
            }
        }

        /// <summary> ファームウェアのバージョン取得後処理 </summary>
        /// <remarks> CheckPostFirmwareVersionRetrievalExist </remarks>
        private async Task ExecutePostFirmwareVersionRetrieval(CancellationToken cancellationToken = default)
        {
            // Once the NXP version is known on the G2 source, NMEA settings are sent until one
            // attempt returns true.
            var gnssSource = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;

            if (gnssSource == GnssSourceEnum.G2)
            {
                // NMEA出力設定
                if (FwVersionNxp.Available && _isSentNmeaOutputConfig == false)
                {
                    //⑦
                    if (await SendNmeaOutputSettings(cancellationToken))
                    {
                        // A true result also comes from the bootloader skip in
                        // SendNmeaOutputSettings, so the flag can be set without the settings
                        // having been sent.
                        _isSentNmeaOutputConfig = true;
                    }
                }
            }
        }

        /// <summary> Bluetooth機器名に基づきデバイス種別を返却 </summary>
        private static DeviceTypeEnum GetDeviceTypeFromDeviceName(string deviceName)
        {
            // Tests the prefixes in a fixed order and returns the first match, or Invalid when
            // none matches. If a name satisfies more than one test, the earlier one decides.
            DeviceTypeEnum deviceType = DeviceTypeEnum.Invalid;
            if (BluetoothPrefix.IsGMini(deviceName))
            {
                deviceType = DeviceTypeEnum.GMini;
            }
            else if (BluetoothPrefix.IsGMiniR_v1v2(deviceName))
            {
                deviceType = DeviceTypeEnum.GMiniRGrade1;
            }
            else if (BluetoothPrefix.IsGMiniR_v3(deviceName))
            {
                deviceType = DeviceTypeEnum.GMiniRGrade2;
            }
            else if (BluetoothPrefix.IsG2(deviceName))
            {
                deviceType = DeviceTypeEnum.G2;
            }
            else if (BluetoothPrefix.IsG2A(deviceName))
            {
                deviceType = DeviceTypeEnum.G2A;
            }

            return deviceType;
        }

        /// <summary> SPP接続開始時のフック関数 </summary>
        public async void OnBluetoothConnected(string? deviceName = null)
        {
            // The device type is cached before correction settings are sent. Because the method is
            // async void, callers cannot await it, and the send's result is discarded.
            _deviceType = GetDeviceTypeFromDeviceName(deviceName);

            //⑦
            await SendGnssCorrectionSettings();
        }

        /// <summary> SPP切断時のフック関数 </summary>
        public void OnBluetoothDisconnected()
        {
            // Clears everything learned from the last device: type, both firmware versions, modem
            // status, the NMEA flag and device info. After this, the periodic tasks request them
            // again on the next connection.
            _deviceType = DeviceTypeEnum.Invalid;

            FwVersionEsp.Reset();
            FwVersionNxp.Reset();
            ModemStatus.Reset();

            _isSentNmeaOutputConfig = false;

            GPlusDeviceInfoValueMessage = null;
        }

        /// <summary> 繰り返しの周期処理 </summary>
        /// <remarks> CheckViaBackgroundProcessingEvery2SecondsExist </remarks>
        public async Task ExecuteBackgroundTaskEvery2Seconds(CancellationToken cancellationToken = default)
        {
            // In GMini guidance mode with the Gplus or G2 source, and only while connected and
            // activated, device info is requested every cycle until GPlusDeviceInfoValueMessage is
            // non-null.
            var gnssSource = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;

            // ガイダンス初回取得
            var gmini = NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.GMini;
            if (gmini)
            {
                if (gnssSource == GnssSourceEnum.Gplus || gnssSource == GnssSourceEnum.G2)
                {
                    if (IsConnected && Activated)
                    {
                        // A non-null device info stops further requests. OnBluetoothDisconnected
                        // and RequestDeviceInfoMessage set it back to null.
                        if (GPlusDeviceInfoValueMessage == null)
                        {
                            await SendRequestDeviceInfoMessage(cancellationToken);
                        }
                    }
                }
            }
        }

        public async Task ExecuteBackgroundTaskEvery5Seconds(bool satelliteInfoUpdate, CancellationToken cancellationToken = default)
        {
            // Sends mounting info on the same source, mode and activation conditions as the
            // 2-second task, then runs per-device polling based on DeviceType. Device types not
            // listed in the switch get only the mounting step.
            var gnssSource = NaviService.NaviSettings.CurrentGnssSetting.GnssSource;

            // G+マウント箇所情報
            var gmini = NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.GMini;
            if (gmini)
            {
                if (gnssSource == GnssSourceEnum.Gplus ||
                    gnssSource == GnssSourceEnum.G2)
                {
                    if (IsConnected && Activated)
                    {
                        await SendGPlusMountingInfo(cancellationToken);
                    }
                }
            }
            // The order matters. The firmware request comes before
            // ExecutePostFirmwareVersionRetrieval and the version-gated polls, so a reply that
            // arrives between cycles lets a later cycle go on to the NMEA and satellite steps.
            switch (DeviceType)
            {
                case DeviceTypeEnum.G2:
                case DeviceTypeEnum.G2A:
                    //⑤
                    await RequestFirmwareVersion(cancellationToken);

                    //⑤
                    await SendRtkModeRequest(cancellationToken);

                    //⑦
                    await ExecutePostFirmwareVersionRetrieval(cancellationToken);

                    // 衛星情報(NMEA生成用)
                    if (satelliteInfoUpdate == true
                        && FwVersionNxp.CheckVersionGreaterOrEqual(2, 3, 0, 0))
                    {
                        await PollingNavSatMessage(AddressEnum.Gnss1, cancellationToken);
                        await PollingNavSatMessage(AddressEnum.Gnss2, cancellationToken);
                    }
                    break;
                case DeviceTypeEnum.GMiniRGrade1:
                case DeviceTypeEnum.GMiniRGrade2:
                    //⑤
                    await RequestFirmwareVersion(cancellationToken);

                    //⑤
                    await SendRtkModeRequest(cancellationToken);

                    // 衛星情報(NMEA生成用)
                    if (satelliteInfoUpdate == true
                        && FwVersionEsp.CheckVersionGreaterOrEqual(2, 1, 0, 0))
                    {
                        await PollingNavSatMessage(AddressEnum.Gnss1, cancellationToken);
                    }
                    break;
            }
        }

        /// <summary>
        /// Registers this instance as the SPP receive handler. It does nothing when the service is
        /// missing, and any earlier handler is replaced.
        /// </summary>
        public void HookBluetoothRxDataHandler()
        {
            if (BluetoothSppService != null)
            {
                BluetoothSppService.RxDataHandler = this;
            }
        }

        // 受信の取得
        async Task IBluetoothSppRxDataHandler.OnReceived(ReadOnlyMemory<byte> buffer)
        {
            // バッファへの充填
            await AppendByteArray(buffer);
        }

        /// <summary>
        /// USB serial bytes take the same path as Bluetooth bytes, but replies still go out only
        /// through SendMessageAsync's SPP write.
        /// </summary>
        async Task UsbSerial.IUsbSerialPortRxDataHandler.OnReceived(ReadOnlyMemory<byte> buffer)
        {
            // バッファへの充填
            await AppendByteArray(buffer);
        }

        /// <summary>
        /// Always appends the bytes to the decoder. Messages are drained only in GMini guidance
        /// mode for the listed sources, so otherwise the bytes stay queued. Outside demo mode,
        /// SinglePositioningTask runs after every chunk, whether or not a message was decoded.
        /// </summary>
        public async Task AppendByteArray(ReadOnlyMemory<byte> buffer)
        {
            // バッファへの充填
            MessageDecoder.AppendByteArray(buffer.Span);

            // 一致したメッセージの取得
            if (NaviService.NaviSettings.CurrentGuidanceMode == AgriBusNaviFirestoreSettings.GuidanceModeEnum.GMini)
            {
                // Sources not listed here leave decoded messages in the decoder until a listed
                // source is selected.
                switch(NaviService.NaviSettings.CurrentGnssSetting.GnssSource)
                {
                    case GnssSourceEnum.Gplus:
                    case GnssSourceEnum.NtripAg_UbxRcvrM10SCommunity:
                    case GnssSourceEnum.NtripAg_UbxRcvrF9PCommunity:
                    case GnssSourceEnum.JavadIfCasterCommunity:
                    case GnssSourceEnum.AgriBusCasterCommunity:
                    case GnssSourceEnum.G2:
                    case GnssSourceEnum.GMiniRSeries:
                    case GnssSourceEnum.UbxRcvrM10SOfficial:
                    case GnssSourceEnum.UbxCaster_CORE_CommunityMode:
                        // メッセージ読込み
                        await DoMessageHandle();
                        break;
                }
            }

            // 新規位置情報到着の通知
            if (!NaviService.IsInDemoMode)
            {
                // 単独測位解算(到着の都度行っても問題なし)
                NaviService.SinglePositioningTask();
            }
        }

        /// <summary>
        /// Reflects only the Bluetooth SPP link. With no SPP service this is false, so data
        /// arriving over USB does not make the device count as connected here.
        /// </summary>
        public bool IsConnected => BluetoothSppService?.IsConnected ?? false;

        /// <summary> アクティベートを行う </summary>
        public async Task Activate(CancellationToken cancellationToken = default)
        {
            // リトライガードStart
            await RequestDeviceInfoMessage(cancellationToken);

            // Without device info, an active GNSS1 position counts as activated, and so does a
            // device in bootloader mode; both return before any command. Otherwise the reset, GNSS
            // mode, correction settings and startup steps run in order, and the first failure
            // leaves Activated false.
            if (GPlusDeviceInfoValueMessage == null)
            {
                if (Gnss1Properties.PositionStatus.IsActive)
                {
                    Activated = true;

                    return;
                }
            }
            else if (GPlusDeviceInfoValueMessage.IsInBootloaderMode)
            {
                // In bootloader mode the command sequence is skipped, since those senders would
                // return without sending anyway.
                Activated = true;

                return;
            }

            // ソフトウェアリセット指令送出
            if (await TrySendCommandAsync(MessageTypeEnum.GPlusReset, cancellationToken) == false)
            {
                Activated = false;
                return;
            }

            // GNSSモード設定
            if (await SendGnssModeCommand(GPlusGnssModeCommandMessage.GnssModeEnum.SingleGnss, cancellationToken) == false)
            {
                Activated = false;
                return;
            }

            // GNSS補正 条件データを送出
            if (await SendGnssCorrectionSettings(cancellationToken) == false)
            {
                Activated = false;
                return;
            }

            // ソフトウェアリセット指令送出
            if (await TrySendCommandAsync(MessageTypeEnum.GPlusStartup, cancellationToken) == false)
            {
                Activated = false;
                return;
            }

            // 電文送出完了
            Activated = true;
        }

        /// <summary>
        /// Clears device info, then sends a request and waits 1000 ms, up to three times. It stops
        /// early once a reply fills GPlusDeviceInfoValueMessage or cancellation is requested. The
        /// return value counts requests sent; for example, a reply during the first wait returns 1.
        /// </summary>
        private async Task<int> RequestDeviceInfoMessage(CancellationToken cancellationToken = default)
        {
            int retryCount = 0;

            GPlusDeviceInfoValueMessage = null;
            while (GPlusDeviceInfoValueMessage == null && retryCount < MessagingRetryCount && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await SendRequestDeviceInfoMessage(cancellationToken);

                    retryCount++;
                    // The wait gives the decoder time to fill in device info before the loop
                    // condition is checked again. Cancellation makes Task.Delay throw, which the
                    // catch turns into a break.
                    await Task.Delay(AckMessageWaitingTime, cancellationToken); // ★次のリトライまで待ち時間
                }
                catch
                {
                    // Any exception from the send or the delay, including cancellation, ends the
                    // retries quietly, and the count so far is returned.
                    break;
                }
            }

            // 搬出
            return retryCount;
        }

        private async Task SendRequestDeviceInfoMessage(CancellationToken cancellationToken = default)
        {
            await SendMessageAsync(new RequestMessage(MessageTypeEnum.GPlusDeviceInfo), cancellationToken);
        }

        /// <summary>
        /// Sends a body-less command of the given type and uses the default three-attempt ack
        /// handling.
        /// </summary>
        private async Task<bool> TrySendCommandAsync(MessageTypeEnum messageType, CancellationToken cancellationToken = default)
        {
            var message = new CommandMessage(messageType);
            return await TrySendMessageAsync(message, cancellationToken); // ☆実行
        }

        private async Task<bool> TrySendMessageAsync(AgriBusMessage message, CancellationToken cancellationToken = default)
        {
            return await TrySendMessageAsync(message, AckMessageWaitingTime, MessagingRetryCount, cancellationToken);
        }

        /// <summary>
        /// Each attempt sends the message and waits up to millisecondsTimeout for a matching ack.
        /// It returns true on the first NoError ack. A missing ack or any other result triggers a
        /// resend, and after retryCount attempts it returns false. A retryCount of 0 sends nothing
        /// and returns false.
        /// </summary>
        private async Task<bool> TrySendMessageAsync(AgriBusMessage message, int millisecondsTimeout, int retryCount, CancellationToken cancellationToken = default)
        {
            for (int i = 0; i < retryCount; i++)
            {
                await SendMessageAsync(message, cancellationToken);

                // The ack queue pairs the reply with this specific message, so acks meant for
                // other messages do not end the wait.
                var ack = await AckMessageQueue.WaitMatchedAsync(message, millisecondsTimeout, cancellationToken);
                if (ack?.Result == AckMessage.ResultEnum.NoError)
                {
                    return true;
                }
            }
            return false;
        }

        #region メッセージハンドリング
        /// <summary>
        /// For the GMiniRSeries source, answers each DeviceAuthentication message by rebuilding and
        /// sending the inherited DeviceAuthentication reply. Other sources and message types get no
        /// reply here.
        /// </summary>
        private async Task AgriBusMessageRxEvent(AgriBusMessage msg)
        {
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource == GnssSourceEnum.GMiniRSeries)
            {
                if (msg.MessageType == MessageTypeEnum.DeviceAuthentication)
                {
                    DeviceAuthentication.UpdateBinaryData();
                    await SendMessageAsync(DeviceAuthentication);
                }
            }
        }

        /// <summary>
        /// Only AgriBusMessage instances get the extra handling. Other IBinaryMessage types are
        /// processed by HandleMessage alone.
        /// </summary>
        private async Task MessageRxEvent(IBinaryMessage msg)
        {
            if (msg is AgriBusMessage agriBusMessage)
            {
                await AgriBusMessageRxEvent(agriBusMessage);
            }
        }

        /// <summary> メッセージの読込み </summary>
        private async Task DoMessageHandle()
        {
            IBinaryMessage msg;
            // Fetches the first decoded message, or null when the buffer holds no complete
            // message.
            MessageDecoder.GetNextMessage(out msg); //①
            while (msg != null)
            {
                // The base handler updates state first, so the reply step sees any state it
                // changed.
                HandleMessage(msg);

                await MessageRxEvent(msg);

                // GetNextMessageは読込みのみで、msgをダイレクトにクリアしないため、ループ防止には別途工夫が必要
                MessageDecoder.GetNextMessage(out msg); //①
            }
        }
        #endregion

        #region [IPositionAndAttitudeHandler]
        /// <summary>
        /// While steering is connected and the single-antenna velocity is below 0.0277, the
        /// low-passed gyro reading is stored as the new drift. Then the IMU settings are copied
        /// into the base fields before base.Update uses them.
        /// </summary>
        public override void Update(ulong elapsedTime)
        {
            // 自動操舵接続中かつ停止時 → ジャイロドリフト補正⑨
            if (NaviService.AutoDriveSteerConnectionStatus == AutoDriveConnectionStatusEnum.Connected && NaviService.CurrentGnssStatus.SingleAntennaVelocity < 0.0277f)
            {
                // G+ジャイロドリフト更新 ⑨
                Attitude newDrift = new Attitude(ImuGyroLowPass.X, ImuGyroLowPass.Y, ImuGyroLowPass.Z);
                // The drift is saved before ImuGyroDrift is read back below, so the new value
                // applies in this same update.
                NaviService.NaviSettings.CurrentImuSetting.SetGyroDrift(newDrift);
            }

            // These are refreshed on every update, so IMU setting changes take effect on the next
            // cycle without reconnecting.
            MountingFace = NaviService.NaviSettings.CurrentImuSetting.MountingFace;
            DeviceFace = NaviService.NaviSettings.CurrentImuSetting.DeviceFace;
            MountingAttitude = NaviService.NaviSettings.CurrentImuSetting.MountingAttitude;
            ImuGyroDrift = NaviService.NaviSettings.CurrentImuSetting.GyroDrift;

            // Runs last so the base computation uses the values set above.
            base.Update(elapsedTime);
        }
        #endregion

        #region AidMessage送信関連
        /// <summary>
        /// The request goes from the Navi address to the chosen microcontroller (MCU1 for ESP, MCU2
        /// for NXP). The reply updates FwVersionEsp or FwVersionNxp.
        /// </summary>
        private async Task SendFwVersionRequest(AddressEnum address, CancellationToken cancellationToken = default)
        {
            await SendMessageAsync(new RequestMessage(MessageTypeEnum.DeviceFwVersion, address, AddressEnum.Navi), cancellationToken);
        }

        /// <summary> リモートコントロールコマンド/RTKモード取得指令 送信指令 </summary>
        private async Task SendRtkModeRequest(CancellationToken cancellationToken = default)
        {
            // A single request with no ack wait. The answer fills RtkModeMessage, which DeviceMode
            // reads.
            await SendMessageAsync(new RequestMessage(MessageTypeEnum.DeviceRtkMode), cancellationToken);
        }

        /// <summary> G+S1.3.B プロトコル/GNSS補正 条件データ送出指令 送信指令 </summary>
        public async Task<bool> SendGnssCorrectionSettings(CancellationToken cancellationToken = default)
        {
            // Returns false for sources other than Gplus and G2, which also makes Activate fail
            // for them. Bootloader or flash update returns true without sending. Otherwise it
            // builds the correction settings from the current configuration and sends them with
            // ack retries.
            if (NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.Gplus &&
                NaviService.NaviSettings.CurrentGnssSetting.GnssSource != GnssSourceEnum.G2)
            {
                return false;
            }

            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                return true;
            }

            // 送信指令
            if (IsConnected)
            {
                // メッセージ設定
                var message = new GnssCorrectionSettingsMessage(MessageFunctionEnum.Command);

                // データソース送出
                bool agricaster = false;
                bool enabledHokkaido = false;
                // Maps the configured source to the value sent. Several settings collapse onto
                // None, DistributionService or EnotechGpsCoreNagano, and two families also raise
                // the agricaster or Hokkaido flag for later overrides. Unknown values send None.
                switch (NaviService.NaviSettings.CurrentGnssCorrectionSetting.DataSource)
                {
                    case GnssCorrectionDataSourceEnum.None:
                        message.DataSource = GnssCorrectionDataSourceEnum.None;
                        break;
                    case GnssCorrectionDataSourceEnum.DistributionService:
                        message.DataSource = GnssCorrectionDataSourceEnum.None;
                        break;
                    case GnssCorrectionDataSourceEnum.CommunityMode:
                        message.DataSource = GnssCorrectionDataSourceEnum.CommunityMode;
                        break;
                    case GnssCorrectionDataSourceEnum.EnotechGpsGencho:
                        message.DataSource = GnssCorrectionDataSourceEnum.EnotechGpsGencho;
                        break;
                    case GnssCorrectionDataSourceEnum.EnotechGpsCoreNagano:
                        message.DataSource = GnssCorrectionDataSourceEnum.EnotechGpsCoreNagano;
                        break;
                    case GnssCorrectionDataSourceEnum.Bizsta:
                        message.DataSource = GnssCorrectionDataSourceEnum.Bizsta;
                        break;
                    case GnssCorrectionDataSourceEnum.AgriBusCaster:
                        // This source is sent as EnotechGpsCoreNagano, with its connection details
                        // replaced in the agricaster block.
                        message.DataSource = GnssCorrectionDataSourceEnum.EnotechGpsCoreNagano;
                        agricaster = true;
                        break;
                    case GnssCorrectionDataSourceEnum.Hokkaido:
                        message.DataSource = GnssCorrectionDataSourceEnum.Hokkaido;
                        enabledHokkaido = true;
                        break;
                    case GnssCorrectionDataSourceEnum.UbxOfficial:
                        message.DataSource = GnssCorrectionDataSourceEnum.DistributionService;
                        break;
                    case GnssCorrectionDataSourceEnum.UbxEnotech:
                        message.DataSource = GnssCorrectionDataSourceEnum.DistributionService;
                        break;
                    case GnssCorrectionDataSourceEnum.UbxBizsta:
                        message.DataSource = GnssCorrectionDataSourceEnum.DistributionService;
                        break;
                    case GnssCorrectionDataSourceEnum.UbxCommunity:
                        message.DataSource = GnssCorrectionDataSourceEnum.DistributionService;
                        // Sent as DistributionService, but its connection details are still
                        // replaced in the agricaster block.
                        agricaster = true;
                        break;
                    case GnssCorrectionDataSourceEnum.UbxHokkaido:
                        message.DataSource = GnssCorrectionDataSourceEnum.DistributionService;
                        enabledHokkaido = true;
                        break;
                    default:
                        message.DataSource = GnssCorrectionDataSourceEnum.None;
                        break;
                }

                // データ送出
                message.SendGga = NaviService.NaviSettings.CurrentGnssCorrectionSetting.SendGga;
                // Copies the stored connection fields first. The agricaster and Hokkaido branches
                // below then overwrite some of them.
                message.EGCast = NaviService.NaviSettings.CurrentGnssCorrectionSetting.EGCast;
                message.Host = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Host;
                message.Port = (ushort)NaviService.NaviSettings.CurrentGnssCorrectionSetting.Port;
                message.Path = NaviService.NaviSettings.CurrentGnssCorrectionSetting.Path;
                message.UserName = NaviService.NaviSettings.CurrentGnssCorrectionSetting.UserName;
                if (string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword) == false)
                {
                    // The stored password is decrypted only when it is non-empty. Otherwise the
                    // message keeps its default password.
                    message.Password = AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.NtripPassword);
                }

                if (agricaster)
                {
                    // 気象共同Caster用ユーザー名の指定があれば、共同の挙動
                    string? username = NaviService.ConnectSession?.CurrentUsername;
                    // With a username, credentials come from the last part of the name and a
                    // computed password. Without one, the same host and port are sent with an
                    // empty path, user and password. Both branches turn GGA sending off.
                    if (!String.IsNullOrEmpty(username))
                    {
                        // ユーザー名末尾8文字を取得
                        int partLength = 8;
                        // Takes the last 8 characters of the user name. A name shorter than 8
                        // characters is used whole.
                        int start = Math.Max(0, username.Length - partLength);
                        // For example, a 10-character name gives start 2 and keeps characters 2 to
                        // 9.
                        string userNameSubstring = username.Substring(start);

                        // AgriBusCasterアカウント生成アカウントを用いる
                        string agriBusCasterPassword = NaviService.AgriBusCasterCalcPw(userNameSubstring);

                        // AgriBusCasterマウントポイントを用いる
                        string? mountPoint = null;
                        if (NaviService.NaviSettings.CurrentGnssCorrectionSetting.UseSharedMountPoint)
                        {
                            mountPoint = NaviService.NaviSettings.CurrentGnssCorrectionSetting.SharedMountPoint;
                        }

                        // AgriBusCasterアカウント契約済みの場合
                        message.Host = "caster.example";
                        message.Port = 2101;
                        // The shared mount point is used only when enabled and non-null. Otherwise
                        // the path is the same 8-character name suffix.
                        message.Path = mountPoint ?? userNameSubstring;
                        message.UserName = userNameSubstring;
                        message.SendGga = false;
                        message.Password = agriBusCasterPassword;
                    }
                    else
                    {
                        // AgriBusCasterアカウント未契約の場合はデモモード
                        message.Host = "caster.example";
                        // The fixed port is set even without a username, so the stored port is
                        // never used on the agricaster path.
                        message.Port = 2101;
                        message.Path = string.Empty;
                        message.UserName = string.Empty;
                        message.SendGga = false;
                        message.Password = string.Empty;
                    }
                }

                if (enabledHokkaido)
                {
                    // Only the port, user name and password are replaced for Hokkaido, so the
                    // host, path and GGA setting from the stored configuration stay. The password
                    // is replaced only when the stored one is non-empty.
                    message.Port = (ushort)NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPort;
                    message.UserName = NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenUserName;
                    if (string.IsNullOrEmpty(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword) == false)
                    {
                        message.Password = AidCryptoUtility.Decrypt(NaviService.NaviSettings.CurrentGnssCorrectionSetting.HokurenPassword);
                    }
                }

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            // 該当なし
            return false;
        }

        /// <summary> G+S1.3.E プロトコル／GNSSモード設定要求 G+デバイス⇒AndroidAPP </summary>
        private async Task<bool> SendGnssModeCommand(GPlusGnssModeCommandMessage.GnssModeEnum gnssMode, CancellationToken cancellationToken = default)
        {
            // G+マイコンブートローダーモード判定
            // GNSS関連のブートローダーモードであるかを通知されている状態では更新を行わない
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                // Like the other settings senders, it reports success without sending during
                // bootloader or flash update, so Activate continues to the next step.
                return true;
            }

            if (IsConnected)
            {
                // メッセージ設定
                var message = new GPlusGnssModeCommandMessage();

                // モード設定
                message.GnssMode = gnssMode;

                // バイナリデータ更新
                message.UpdateBinaryData();

                // メッセージ送信
                if (await TrySendMessageAsync(message, cancellationToken))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> GmiNavi情報設定要求/G+取付箇所 送出指令 </summary>
        private async Task SendGPlusMountingInfo(CancellationToken cancellationToken = default)
        {
            // G+マイコンブートローダーモード判定
            if (IsInBootloaderMode || IsFlashUpdating)
            {
                // The base mounting and IMU values go into two messages, each serialized before
                // sending.
                return;
            }

            // 送信指令
            if (IsConnected)
            {
                // GPlus取付向き情報メッセージ設定
                var mountingInfo = new GPlusMountingInfoMessage();

                // 設定値取得
                mountingInfo.MountingFace = MountingFace;
                mountingInfo.DeviceFace = DeviceFace;
                mountingInfo.MountingAttitude = MountingAttitude;
                mountingInfo.GnssAntennaPosFromRefPoint = GnssAntennaPosFromRefPoint;
                mountingInfo.GnssAntennaAttitudeOffset = GnssAntennaAttitudeOffset;

                // バイナリデータ更新
                mountingInfo.UpdateBinaryData();

                // Carries the IMU conversion matrix, the two low-pass ratios (converted to float)
                // and the current gyro drift. Update refreshes that drift, so this message
                // reflects the latest stationary estimate.
                var imuMatrix = new GPlusImuConversionMatrixMessage();

                // 設定値取得
                imuMatrix.Matrix = this.ImuDimensionConv.DimensionConversionMatrix;
                imuMatrix.SingleAntennaHeadingLowPassFilterRatio = (float)this.SingleAntennaHeadingLowPassFilterRatio;
                imuMatrix.ImuAccelLowPassFilterRatio = (float)this.ImuAccelLowPassFilterRatio;
                imuMatrix.GyroDrift = this.ImuGyroDrift;

                // バイナリデータ更新
                imuMatrix.UpdateBinaryData();

                // メッセージ送信
                await SendMessageAsync(mountingInfo, cancellationToken);
                // Both messages are written in order with no ack wait and with their results
                // ignored. The 5-second task sends them again on its next cycle.
                await SendMessageAsync(imuMatrix, cancellationToken);
            }
        }

        //public override? でないため、親クラスのSendMessageAsyncを隠蔽できない
        public async Task<bool> SendMessageAsync(IBinaryMessage msg, CancellationToken cancellationToken = default)
        {
            // 接続経路はプロパティで分けているので、ここで分岐
            if (BluetoothSppService == null)
            {
                // Without an SPP service nothing is written and false is returned. Callers that
                // ignore the result simply skip the send.
                return false;
            }
            // Writes RawDataLength bytes from the start of BinaryData, so UpdateBinaryData must
            // have run after the last field change or stale bytes are sent.
            return await BluetoothSppService.WriteAsync(msg.BinaryData, 0, msg.RawDataLength, cancellationToken);
        }
        #endregion
    }
}
