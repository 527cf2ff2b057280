/*
 * Builds the motor settings command: a 16-bit flags word in bytes 12-13 and a center angle in
 * bytes 14-15, followed by the CRC. SetSteeringWheelCenterAngle reads bit 0 of the flags word, and
 * setting it sets or clears only that bit.
 */
using Aid.Rtcm;
using Aid.Utility;
using System;

namespace Aid.AgriBusCore
{
    public class AutoSteerMotorSettingsCommandMessage : AgriBusMessage
    {
        public const byte AutoSteerMotorSettingsCommandMessagePayloadLength = 16;
        /// <summary>
        /// 12 header + 16 payload + 3 CRC bytes; payload bytes after 15 stay zero.
        /// </summary>
        public const int BinarySize = 31;

        [Flags]
        enum AutoSteerMotorSettingsFlagsEnum : UInt16
        {
            SetSteeringWheelCenterAngle = 0x0001
        }

        private AutoSteerMotorSettingsFlagsEnum SettingsFlags { get; set; }

        public bool SetSteeringWheelCenterAngle
        {
            get => SettingsFlags.HasFlag(AutoSteerMotorSettingsFlagsEnum.SetSteeringWheelCenterAngle);
            set
            {
                if (value)
                    SettingsFlags |= AutoSteerMotorSettingsFlagsEnum.SetSteeringWheelCenterAngle;
                else
                    SettingsFlags &= ~AutoSteerMotorSettingsFlagsEnum.SetSteeringWheelCenterAngle;
            }
        }

        /// <summary>
        /// The new center in the motor's counts, taken when SetSteeringWheelCenterAngle is on; it
        /// goes after the flags as 16 bits, where the status message reports the center.
        /// </summary>
        public int SteeringWheelCenterAngle { get; set; }

        public AutoSteerMotorSettingsCommandMessage()
            : base(
                BinarySize,
                MessageTypeEnum.AutoSteerMotorSettingsCommand,
                MessageFunctionEnum.Command,
                AddressEnum.AutoDrive,
                AddressEnum.Navi
            )
        {
            PayloadLength = AutoSteerMotorSettingsCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            Array.Copy(BitConverter.GetBytes((UInt16)SettingsFlags), 0, BinaryData, 12, 2);
            // Only the low 16 bits of the int go out: 100 is sent as 64 00.
            Array.Copy(BitConverter.GetBytes((Int16)SteeringWheelCenterAngle), 0, BinaryData, 14, 2);

            UpdateCrc24();
        }
    }
}
