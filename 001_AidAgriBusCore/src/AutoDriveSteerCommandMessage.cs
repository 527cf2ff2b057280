/*
 * Builds the steering command frame from the steer type, control command, a one-shot system
 * command bit, curvature, steer angle, center drift and tuning values. UpdateBinaryData writes the
 * header, encodes each value at a fixed payload offset and appends the CRC. It then clears the
 * system command bit, so that bit goes out in one frame only unless it is set again.
 */
using Aid.Utility;
using System;
using System.Text;

namespace Aid.AgriBusCore
{
    public class AutoDriveSteerCommandMessage : AgriBusMessage
    {
        public AutoDriveSteerTypeEnum SteerType { get; set; }
        public AutoDriveControlCommandEnum SteerControlCommand { get; set; }
        public AutoDriveSystemCommandBitEnum AutoDriveSystemCommandBit { get; set; }

        public float SteerAngle { get; set; }
        public float SteerAngleCenterDrift { get; set; }
        public float Curvature { get; set; }

        public const int AutoDriveSteerCommandMessagePayloadLength = 16;

        public const int BinarySize = 31;
        public const byte ReservedByte = 0xFF;
        public const byte EncoderSettingsBase = 0xFF;
        public const byte EncoderSettingsAvailableMask = 0xFC;
        public const byte EncoderSettingsAvailable = 0x01;
        /// <summary>
        /// 0xFC | 0x01 = 0xFD, written as-is in byte 14.
        /// </summary>
        public const byte EncoderSettings = EncoderSettingsAvailableMask | EncoderSettingsAvailable;
        public const float MinCurvature = -8032.0f;
        public const float MaxCurvature = 8032.25f;
        public const float CurvatureOffset = 8032.0f;
        public const float CurvatureRatio = 0.25f;
        public const int CurvatureBinaryOffset = 0x7D80;// -8032.0f → 0、0.25で割るのは省略
        public const ushort DefaultGain = 1000;
        public const byte DefaultHxgnGyroFeedback = 25;
        public const ushort UshortValueMin = 0;
        public const ushort UshortValueMax = 64255;

        public ushort HxgnMotorGain { get; set; } = DefaultGain;
        public byte HxgnGyroFeedback { get; set; } = DefaultHxgnGyroFeedback;//0～30
        public byte KeyaOverrideThreshold = 20;

        public AutoDriveSteerCommandMessage()
            : base(
                BinarySize,
                MessageTypeEnum.AutoDriveSteerCommand,
                MessageFunctionEnum.Command,
                AddressEnum.AutoDrive,
                AddressEnum.Navi
            )
        {
            PayloadLength = AutoDriveSteerCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[12] = (byte)SteerType;
            BinaryData[13] = (byte)SteerControlCommand;
            BinaryData[14] = EncoderSettings;
            BinaryData[15] = (byte)AutoDriveSystemCommandBit;
            // Curvature is clamped to -8032..8032.25, shifted by 8032 and divided by 0.25. So 0
            // encodes as 32128 (0x7D80) and 1.0 as 32132. The result is then held to 0..64255 and
            // sent in bytes 16-17.
            Array.Copy(BitConverter.GetBytes(Calc.TrimValue((ushort)((Calc.TrimValue(Curvature, MinCurvature, MaxCurvature) + CurvatureOffset) / CurvatureRatio), UshortValueMin, UshortValueMax)), 0, BinaryData, AutoDriveSteerCommandMessagePayloadLength, 2);
            // Signed hundredths of a degree: 12.34 becomes 1234.
            Array.Copy(BitConverter.GetBytes((short)(SteerAngle * 100.0f)), 0, BinaryData, 18, 2);
            // Motor gain goes low byte first in bytes 20-21; the default 1000 is sent as E8 03.
            BinaryData[20] = (byte)(HxgnMotorGain & 0xff);
            BinaryData[21] = (byte)((HxgnMotorGain >> 8) & 0xff);
            // Center drift is sent in tenths as a four-byte little-endian int in bytes 22 to 25:
            // -1.5 becomes -15, sent as F1 FF FF FF.
            int centerDrift = (int)(SteerAngleCenterDrift * 10f);
            centerDrift = Calc.TrimValue<int>(centerDrift, int.MinValue, int.MaxValue);
            BinaryData[22] = (byte)(centerDrift & 0xFF);
            BinaryData[23] = (byte)((centerDrift >> 8) & 0xFF);
            BinaryData[24] = (byte)((centerDrift >> 16) & 0xFF);
            BinaryData[25] = (byte)((centerDrift >> 24) & 0xFF);
            BinaryData[26] = HxgnGyroFeedback;
            BinaryData[27] = KeyaOverrideThreshold;//7.4f New Keyaの強制開放閾値
            UpdateCrc24();
            AutoDriveSystemCommandBit = AutoDriveSystemCommandBitEnum.None;
        }
    }
}
