/*
 * Builds a command frame for front and rear hitch positions and PTO speed and modes. Callers set
 * the properties and then call UpdateBinaryData. That method writes the base header, scales and
 * clamps each value into its payload bytes, and appends the CRC.
 */
using System;
using System.Text;
using Aid.Utility;

namespace Aid.AgriBusCore
{
    public class AutoDriveHitchAndPtoCommandMessage : AgriBusMessage
    {
        public const int AutoDriveHitchAndPtoCommandMessagePayloadLength = 16;

        /// <summary>
        /// 12 header + 16 payload + 3 CRC bytes.
        /// </summary>
        public const int BinarySize = 31;
        public bool FrontHitchAvailable { get; set; } = false;
        public float FrontHitchPosition { get; set; } = 0;
        public bool RearHitchAvailable { get; set; } = false;
        public float RearHitchPosition { get; set; } = 0;

        public float FrontPtoSpeed { get; set; } = 0;
        public AutoDrivePtoEngagementCommandEnum FrontPtoEngagement { get; set; } = AutoDrivePtoEngagementCommandEnum.DontCare;
        public AutoDrivePtoModeCommandEnum FrontPtoMode { get; set; } = AutoDrivePtoModeCommandEnum.DontCare;
        public AutoDrivePtoEcoModeCommandEnum FrontPtoEcoMode { get; set; } = AutoDrivePtoEcoModeCommandEnum.DontCare;

        public float RearPtoSpeed { get; set; } = 0;
        public AutoDrivePtoEngagementCommandEnum RearPtoEngagement { get; set; } = AutoDrivePtoEngagementCommandEnum.DontCare;
        public AutoDrivePtoModeCommandEnum RearPtoMode { get; set; } = AutoDrivePtoModeCommandEnum.DontCare;
        public AutoDrivePtoEcoModeCommandEnum RearPtoEcoMode { get; set; } = AutoDrivePtoEcoModeCommandEnum.DontCare;

        public AutoDriveHitchAndPtoCommandMessage()
            : base(
                BinarySize,
                MessageTypeEnum.AutoDriveHitchAndPtoCommand,
                MessageFunctionEnum.Command,
                AddressEnum.AutoDrive,
                AddressEnum.Navi
            )
        {
            PayloadLength = AutoDriveHitchAndPtoCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            // Position is clamped to 0..100 and scaled by 2.5 into 0..250, so 40 becomes 100. An
            // unavailable hitch is sent as 0xFF.
            byte frontHitch = (FrontHitchAvailable) ? (byte)(Calc.TrimValue(FrontHitchPosition, 0f, 100f) * 2.5) : (byte)0xff;
            byte rearHitch = (RearHitchAvailable) ? (byte)(Calc.TrimValue(RearHitchPosition, 0f, 100f) * 2.5) : (byte)0xff;

            // The sign is dropped and speed is sent in eighths: 540 becomes 4320, with 64255 as
            // the ceiling.
            ushort frontPtoSpeed = Calc.TrimValue((ushort)((Math.Abs(FrontPtoSpeed)) * 8.0f), (ushort)0, (ushort)64255);
            ushort rearPtoSpeed = Calc.TrimValue((ushort)((Math.Abs(RearPtoSpeed)) * 8.0f), (ushort)0, (ushort)64255);

            BinaryData[12] = frontHitch;
            BinaryData[13] = rearHitch;

            BinaryData[14] = 0xFF;
            BinaryData[15] = 0xFF;

            // Front speed goes to bytes 16 and 17, because the offset constant equals 16, in the
            // host byte order from BitConverter. Engagement, mode and eco mode follow, and byte 21
            // is reserved as 0xFF.
            Array.Copy(BitConverter.GetBytes(frontPtoSpeed), 0, BinaryData, AutoDriveHitchAndPtoCommandMessagePayloadLength, 2);
            BinaryData[18] = (byte)FrontPtoEngagement;
            BinaryData[19] = (byte)FrontPtoMode;
            BinaryData[20] = (byte)FrontPtoEcoMode;
            BinaryData[21] = 0xFF;

            // The rear block mirrors the front one at bytes 22 to 27.
            Array.Copy(BitConverter.GetBytes(rearPtoSpeed), 0, BinaryData, 22, 2);
            BinaryData[24] = (byte)RearPtoEngagement;
            BinaryData[25] = (byte)RearPtoMode;
            BinaryData[26] = (byte)RearPtoEcoMode;
            BinaryData[27] = 0xFF;

            UpdateCrc24();
        }
    }
}
