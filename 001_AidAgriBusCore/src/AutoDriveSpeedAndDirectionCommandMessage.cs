/*
 * Builds the travel speed and direction command. Direction goes in byte 12, speed in thousandths
 * in bytes 14-15, the remaining payload bytes are filled with 0xFF, and the CRC comes last.
 */
using Aid.Utility;
using System;
using System.Text;

namespace Aid.AgriBusCore
{
    public class AutoDriveSpeedAndDirectionCommandMessage : AgriBusMessage
    {
        public const int AutoDriveSpeedAndDirectionCommandMessagePayloadLength = 8;

        /// <summary>
        /// 12 header + 8 payload + 3 CRC bytes.
        /// </summary>
        public const int BinarySize = 23;

        public float Speed { get; set; }
        public AutoDriveDirectionEnum Direction { get; set; } = AutoDriveDirectionEnum.NotAvailable;

        public AutoDriveSpeedAndDirectionCommandMessage()
            : base(
                BinarySize,
                MessageTypeEnum.AutoDriveSpeedAndDirectionCommand,
                MessageFunctionEnum.Command,
                AddressEnum.AutoDrive,
                AddressEnum.Navi
            )
        {
            PayloadLength = AutoDriveSpeedAndDirectionCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[12] = (byte)Direction;
            BinaryData[13] = 0xff;
            // The sign is dropped: 1.5 becomes 1500, capped at 64255.
            ushort speed = (ushort)((System.Math.Abs(Speed)) * 1000f);
            speed = Calc.TrimValue(speed, (ushort)0, (ushort)64255);
            // A NotAvailable direction replaces any speed with 65535.
            if (Direction == AutoDriveDirectionEnum.NotAvailable)
            {
                speed = 65535;
            }
            Array.Copy(BitConverter.GetBytes(speed), 0, BinaryData, 14, 2);
            BinaryData[16] = 0xff;
            BinaryData[17] = 0xff;

            BinaryData[18] = 0xff;
            BinaryData[19] = 0xff;

            // The CRC is written last because it covers every byte set above.
            UpdateCrc24();
        }
    }
}
