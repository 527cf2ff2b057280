using System;

namespace Aid.Rtcm
{
    /// <summary>
    /// Decodes the 19-byte payload laid out bit by bit below. The full frame with header and
    /// checksum is 25 bytes.
    /// </summary>
    public class StationaryAntennaRefPointNoHeightInfoMessage : RtcmMessage
    {
        public const int PayloadLength = 19;
        /// <summary>
        /// 19 + 3 + 3 = 25. The buffer is sized exactly to one frame, so a longer frame under this
        /// type makes the base copy throw.
        /// </summary>
        public const int RawDataLength = PayloadLength + MessageHeaderSize + CrcSize;

        public ushort ReferenceStationID { get; set; }
        public byte ReservedForItrfRealizationYear { get; set; }
        public byte GpsIndicator { get; set; }
        public byte GlonassIndicator { get; set; }
        public byte ReservedForGalileoIndicator { get; set; }
        public byte ReferenceStationIndicator { get; set; }
        public long AntennaReferencePointEcefX { get; set; }
        public byte ReceiverOscillatorIndicator { get; set; }
        public long AntennaReferencePointEcefY { get; set; }
        public byte QuarterCycleIndicator { get; set; }
        public long AntennaReferencePointEcefZ { get; set; }

        public StationaryAntennaRefPointNoHeightInfoMessage() : base(RawDataLength)
        {
        }

        /// <summary>
        /// The base constructor runs the copy, but through the override, so fields are decoded
        /// during construction.
        /// </summary>
        public StationaryAntennaRefPointNoHeightInfoMessage(byte[] rawData, int startIndex, int rawDataLength,
            int messageLength, byte versionInfo, ushort messageType)
            : base(RawDataLength, rawData, startIndex, rawDataLength, messageLength, versionInfo, messageType)
        {
        }

        public override void OverwriteWith(byte[] rawData, int startIndex, int rawDataLength, int messageLength,
            byte versionInfo, ushort messageType)
        {
            // The bytes must be copied in before decoding, because decoding reads BinaryData.
            base.OverwriteWith(rawData, startIndex, rawDataLength, messageLength, versionInfo, messageType);
            UpdateFromBinryData();
        }

        /// <summary>
        /// Reads fields in wire order from the start of the payload. Total 152 bits, which is
        /// exactly 19 bytes. Reordering or resizing any read shifts every later field.
        /// </summary>
        public void UpdateFromBinryData()
        {
            // The cursor carries over from the previous decode and must restart at bit 0.
            ResetDecodeBitCursor();

            // 12 bits Message Type = 1005
            var MessageType = (ushort)GetValue(12);
            // 12 bits Reference Station ID
            ReferenceStationID = (ushort)GetValue(12);
            // 6 bits ITRF Realization Year
            ReservedForItrfRealizationYear = (byte)GetValue(6);
            // 1 bit GPS Indicator
            GpsIndicator = (byte)GetValue(1);
            // 1 bit GLONASS Indicator
            GlonassIndicator = (byte)GetValue(1);
            // 1 bit Galileo Indicator
            ReservedForGalileoIndicator = (byte)GetValue(1);
            // 1 bit Reference Station Indicator
            ReferenceStationIndicator = (byte)GetValue(1);
            // 38 bits signed ECEF X (0.0001m) - Physical reference point for reference stations: bottom side (see Figure 8)
            AntennaReferencePointEcefX = GetSignedValue(38);
            // 1 bit Single Receiver Oscillator Indicator
            ReceiverOscillatorIndicator = (byte)GetValue(1);
            // 1 bit Reserved
            var Reserved = GetValue(1);
            // 38 bits signed ECEF Y (0.0001m)
            AntennaReferencePointEcefY = GetSignedValue(38);
            // 2 bits Quarter Cycle Indicator
            QuarterCycleIndicator = (byte)GetValue(2);
            // 38 bits signed ECEF Z (0.0001m) - Physical reference point for reference stations: bottom side (see Figure 8)
            AntennaReferencePointEcefZ = GetSignedValue(38);
        }
    }
}
