/*
 * Parses the steering status frame. A received frame reaches OverWriteWith, which checks its type
 * and payload length and copies the 29 bytes into this object's buffer. It then decodes steer
 * state, error flags, curvature, steer angle and five single-byte K fields. TimeStamp from the
 * base parse drives the 2-second timeout.
 */
using System;
using Aid.Utility;

using Aid.Rtcm;

namespace Aid.AgriBusCore
{
    public class AutoDriveSteerStatusMessage : AgriBusMessage
    {
        public AutoDriveSteerTypeEnum SteerType { get; set; }
        public AutoDriveControlStatusEnum SteerControlStatus { get; set; }
        public AutoDriveConnectionStatusEnum SteerConnectionStatus { get; set; }
        public AutoDriveErrorBitEnum SteerError { get; set; }

        public float Curvature { get; set; }
        public float SteerAngle { get; set; }

        public byte KSteerError { get; set; }
        public byte KSpeedError { get; set; }
        public byte KAutoDriveSW { get; set; }
        public byte KPtoError { get; set; }
        public byte KHitchError { get; set; }

        public const byte AutoSteerStatusMessagePayloadLength = 14;

        /// <summary>
        /// 12 header + 14 payload + 3 CRC bytes.
        /// </summary>
        public const int BinarySize = 29;

        public const float MinCurvature = -8032.0f;
        public const float MaxCurvature = 8032.25f;
        public const float CurvatureOffset = 8032.0f;
        public const float CurvatureRatio = 0.25f;
        public const int CurvatureBinaryOffset = 0x7D80;// -8032.0f → 0、0.25で割るのは省略

        /// <summary>
        /// True when the OverrideDetected bit is set in the error byte, byte 15.
        /// </summary>
        public bool OverrideDetected => SteerError.HasFlag(AutoDriveErrorBitEnum.OverrideDetected);

        public AutoDriveSteerStatusMessage()
            : this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }

        public AutoDriveSteerStatusMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(
                BinarySize,
                MessageTypeEnum.AutoDriveSteerStatus,
                MessageFunctionEnum.Value,
                dstAddress,
                srcAddress
            )
        {
            PayloadLength = AutoSteerStatusMessagePayloadLength;
            // Status stays Available for 2000 ms after each parse, twice the base default.
            TimeoutTimeMs = 2000;
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
            SteerType = (AutoDriveSteerTypeEnum)BinaryData[12];
            SteerControlStatus = (AutoDriveControlStatusEnum)BinaryData[13];
            SteerConnectionStatus = (AutoDriveConnectionStatusEnum)BinaryData[14];
            SteerError = (AutoDriveErrorBitEnum)BinaryData[15];
            UInt16 curvature = BitConverter.ToUInt16(BinaryData, 16);
            // The inverse of the command encoding: raw 32128 gives 0 and 32132 gives 1.0.
            Curvature = curvature * CurvatureRatio - CurvatureOffset;
            // The angle is signed hundredths of a degree.
            Int16 angle = BitConverter.ToInt16(BinaryData, 18);
            SteerAngle = angle / 100.0f;

            // The K fields come from bytes 21 to 25.
            KSteerError = BinaryData[21];
            KSpeedError = BinaryData[22];
            KAutoDriveSW = BinaryData[23];
            KPtoError = BinaryData[24];
            KHitchError = BinaryData[25];
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.AutoDriveSteerStatus) throw new ArgumentException();
            // Both checks throw ArgumentException before any byte is copied, leaving the previous
            // state intact.
            if (msg.PayloadLength != AutoSteerStatusMessagePayloadLength) throw new ArgumentException();

            for (int n = 0; n < BinarySize; ++n)
            {
                BinaryData[n] = msg.BinaryData[n];
            }

            this.UpdateFromBinaryData();
        }
    }
}
