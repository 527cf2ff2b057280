/*
 * Parses a UBX NAV-SAT frame carried in a serial-data AgriBus message into per-satellite records
 * and summary figures. OverWriteWith checks the message type and the UBX sync and class/ID bytes
 * at offsets 12 to 15, copies the raw bytes and calls UpdateFromBinaryData, which reads the
 * payload from offset 18. The 255 SatInfo records are created once in the constructor and refilled
 * on each update.
 */
using Aid.Navigation;
using System;

namespace Aid.AgriBusCore
{
    public class UbxNavSatMessage : AgriBusMessage
    {
        public const byte UbxMaxNumOfSats = 255;
        public const byte UbxMessageHeaderLength = 6;
        public const byte UbxMessageChecksumLength = 2;
        public const byte UbxMinMessageLength = UbxMessageHeaderLength + UbxMessageChecksumLength;
        public const ushort UbxNavSatMessageHeaderLength = 8;
        /// <summary>
        /// 8 + 255 × 12 = 3068 payload bytes; adding the 6-byte header and 2-byte checksum gives a
        /// 3076-byte frame, which starting at byte 12 ends at byte 3088, inside BinarySize.
        /// </summary>
        public const ushort UbxNavSatMessageMaxPayloadLength = UbxNavSatMessageHeaderLength + UbxMaxNumOfSats * 12;
        public const ushort UbxNavSatMessageMaxLength = UbxMessageHeaderLength + UbxNavSatMessageMaxPayloadLength + UbxMessageChecksumLength;
        public const int BinarySize = 3091;

        // Payload
        public uint iTOW { get; private set; }
        public byte Version { get; private set; }
        public byte NumOfSats { get; private set; }
        public int AvailableSats { get; private set; }
        public byte? AverageCarrerToNoiseRatio { get; private set; }

        public UbxNavSatMessage() : this(MessageFunctionEnum.Value,
                                         AddressEnum.Navi,
                                         AddressEnum.Gnss1) {}

        public class UbxNavSatInfo : GnssSatelliteInfo
        {
            public byte GnssId { get; private set; }
            public short PseudorangeResidual { get; private set; }
            public uint Flags { get; private set; }
            /// <summary>
            /// Quality is the low three bits of Flags and SvUsed is bit 3, so Flags 0x0F gives
            /// quality 7 and used true; only used satellites count as Available.
            /// </summary>
            public int QualityIndicator { get { return (int)Flags & 0x07; } }

            public bool SvUsed { get { return (Flags & 0x08) != 0; } }

            public bool Available { get { return this.SvUsed; } }

            public void UpdateFromBinaryData(byte[] binaryData, int startIndex)
            {
                this.IsValid = true;
                this.GnssId = binaryData[startIndex];
                this.SatelliteId = binaryData[startIndex + 1];
                this.CarrerToNoiseRatio = binaryData[startIndex + 2];
                // The elevation byte is signed, so 0xF6 becomes -10, not 246; unchecked keeps the
                // cast from throwing in a checked context.
                this.Elevation = unchecked((sbyte)binaryData[startIndex + 3]); ;
                this.Azimuth = BitConverter.ToInt16(binaryData, startIndex + 4);
                this.PseudorangeResidual = BitConverter.ToInt16(binaryData, startIndex + 6);
                this.Flags = BitConverter.ToUInt32(binaryData, startIndex + 8);
            }
        }

        public UbxNavSatInfo[] SatInfo { get; } = new UbxNavSatInfo[UbxNavSatMessage.UbxMaxNumOfSats];

        public UbxNavSatMessage(MessageFunctionEnum messageFunction,
                                AddressEnum dstAddress,
                                AddressEnum srcAddress) : 
                                base(BinarySize, 
                                     MessageTypeEnum.ImuData, 
                                     messageFunction, 
                                     dstAddress, 
                                     srcAddress)
        {
            this.PayloadLength = UbxNavSatMessageMaxLength;
            this.TimeoutTimeMs = 5000;

            for (int i = 0; i < SatInfo.Length; i++)
            {
                this.SatInfo[i] = new UbxNavSatInfo();
            }
        }

        public override void UpdateBinaryData(){}

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // The frame's 6-byte header fills bytes 12 to 17, so the payload starts at 18 and
            // satellite blocks follow its 8-byte header at 26.
            int dataOffset = 18;

            this.iTOW = BitConverter.ToUInt32(BinaryData, dataOffset);
            this.Version = BinaryData[dataOffset + 4];
            this.NumOfSats = BinaryData[dataOffset + 5];

            int nSatellites = ((UbxMaxNumOfSats <= this.NumOfSats) ? UbxMaxNumOfSats : this.NumOfSats);

            int nAvailableSatellites = 0;
            int sumOfCarrerToNoiseRatio = 0;

            int startIndex = dataOffset + UbxNavSatMessageHeaderLength;

            for (int i = 0; i < SatInfo.Length; i++)
            {
                UbxNavSatInfo pSat = SatInfo[i];

                // Entry i sits at 26 + 12i, so i = 2 starts at byte 50; entries past the reported
                // count keep stale fields but are flagged invalid, so readers must check IsValid.
                if (i < nSatellites)
                {
                    pSat.UpdateFromBinaryData(BinaryData, startIndex + i * 12);

                    if (pSat.Available)
                    {
                        nAvailableSatellites++;
                        sumOfCarrerToNoiseRatio += pSat.CarrerToNoiseRatio;
                    }
                }

                else pSat.IsValid = false;
            }

            // With no used satellites the average is null, which also avoids dividing by zero.
            if(nAvailableSatellites == 0)
            {
                this.AvailableSats = 0;
                this.AverageCarrerToNoiseRatio = null;
            }

            else if(nAvailableSatellites == 1 &&
                    SatInfo[0].GnssId == 0xFF && 
                    SatInfo[0].Flags == 0xFFFFFFFF)
            {
                // A single used record with GnssId 0xFF and Flags all ones is read as a summary,
                // its SatelliteId taken as the count; 0xFFFFFFFF has bit 3 set, so that record
                // passes the Available test.
                this.AvailableSats = SatInfo[0].SatelliteId;   // OEM719 GPGLL seems to be the sum of all satellites
                this.AverageCarrerToNoiseRatio = SatInfo[0].CarrerToNoiseRatio;
            }

            else
            {
                this.AvailableSats = nAvailableSatellites;   // Others are the number of all satellites.
                // Integer division truncates: used satellites at 40, 41 and 43 sum to 124 and
                // average 41.
                this.AverageCarrerToNoiseRatio = (byte)(sumOfCarrerToNoiseRatio / nAvailableSatellites);
            }
        }

        /// <summary>
        /// Any type but SerialData throws ArgumentException; a serial message without the NAV-SAT
        /// signature leaves this one unchanged. The copy needs msg.BinaryData to hold at least
        /// BinarySize bytes.
        /// </summary>
        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Return if message is not serial data.
            // Ubx messages are coming as serial data.
            if (msg.MessageType != MessageTypeEnum.SerialData) throw new ArgumentException();

            if (msg.BinaryData[12] == 0xB5 &&
                msg.BinaryData[13] == 0x62 &&
                msg.BinaryData[14] == 0x01 &&
                msg.BinaryData[15] == 0x35)
            {
                for (int i = 0; i < UbxNavSatMessage.BinarySize; i++)
                    this.BinaryData[i] = msg.BinaryData[i];

                this.UpdateFromBinaryData();
            }
        }
    }
}
