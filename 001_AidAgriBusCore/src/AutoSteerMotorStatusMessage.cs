/*
 * Parses the steering motor status frame: wheel angle and center angle as 16-bit values, a status
 * flags byte, a fail flags byte and the steer type. OverWriteWith checks the type and payload
 * length, copies 31 bytes into its own buffer, decodes them and prints a summary line to the
 * console. Control, SettingsEnabled, OverrideDetected and SteerAngle are derived from the decoded
 * fields on each read.
 */
using Aid.Rtcm;
using Aid.Utility;
using System;
using static Aid.AgriBusCore.AutoSteerMotorStatusMessage;

namespace Aid.AgriBusCore
{
    public class AutoSteerMotorStatusMessage : AgriBusMessage
    {
        public const byte AutoSteerMotorStatusMessagePayloadLength = 16;
        public const int BinarySize = 31;

        /// <summary>
        /// Byte 16 is read as flags. Ready has no shortcut property, so it is read through
        /// StatusCodeFlags.
        /// </summary>
        [Flags]
        public enum StatusCodeFlagsEnum : byte
        {
            ControlEnabled = 0x01,
            Ready = 0x10,
            SettingsEnabled = 0x20
        }

        [Flags]
        public enum FailCodeFlagsEnum : byte
        {
            OverrideDetected = 0x01,
            LowPowerSupplyVoltage = 0x02
        }


        // ステアリングホイールの回転角[0.1deg]
        public short SteeringWheelAngle { get; private set; }
        // 設定したステア角のオフセット値
        public short SteeringWheelCenterAngle { get; private set; }

        public StatusCodeFlagsEnum StatusCodeFlags { get; private set; }
        public FailCodeFlagsEnum FailCodeFlags { get; private set; }

        public AutoDriveSteerTypeEnum SteerType { get; private set; }

        public bool Control => StatusCodeFlags.HasFlag(StatusCodeFlagsEnum.ControlEnabled);
        public bool SettingsEnabled => StatusCodeFlags.HasFlag(StatusCodeFlagsEnum.SettingsEnabled);
        public bool OverrideDetected => FailCodeFlags.HasFlag(FailCodeFlagsEnum.OverrideDetected);

        public AutoSteerMotorStatusMessage()
            : this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }

        public AutoSteerMotorStatusMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(
                BinarySize,
                MessageTypeEnum.AutoSteerMotorStatus,
                MessageFunctionEnum.Value,
                dstAddress,
                srcAddress
            )
        {
            PayloadLength = AutoSteerMotorStatusMessagePayloadLength;
            // Counts as Available for 2000 ms after each parse.
            TimeoutTimeMs = 2000;
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
            SteeringWheelAngle = BitConverter.ToInt16(BinaryData, 12);
            SteeringWheelCenterAngle = BitConverter.ToInt16(BinaryData, 14);
            StatusCodeFlags = (StatusCodeFlagsEnum)BinaryData[16];
            FailCodeFlags = (FailCodeFlagsEnum)BinaryData[17];
            // Steer type is in byte 18; payload bytes 19 to 27 are not read.
            SteerType = (AutoDriveSteerTypeEnum)BinaryData[18];
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // A mismatched type or length throws before copying, leaving earlier values in place.
            if (msg.MessageType != MessageTypeEnum.AutoSteerMotorStatus)
            {
                throw new ArgumentException();
            }

            if (msg.PayloadLength != AutoSteerMotorStatusMessagePayloadLength)
            {
                throw new ArgumentException();
            }

            for (int n = 0; n < BinarySize; ++n)
            {
                BinaryData[n] = msg.BinaryData[n];
            }
            this.UpdateFromBinaryData();

            // Logs on every accepted frame.
            Console.WriteLine("type: {0}, angle: {1}, center: {2}({3})", SteerType.ToString(), SteeringWheelAngle, SteeringWheelCenterAngle, SettingsEnabled.ToString());
        }

        /// <summary>
        /// Uses the same factor as the command message, so command and status angles share a scale:
        /// raw 149 gives about 9.935.
        /// </summary>
        public float SteerAngle => (float)(SteeringWheelAngle / AutoSteerMotorCommandMessage.SteerAngle2SteerWheelAngle);
    }
}
