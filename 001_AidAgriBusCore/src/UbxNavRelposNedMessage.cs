/*
 * Decodes a relative position report between two receivers in either of two payload layouts,
 * chosen by the version byte at offset 18. OverWriteWith validates the type and the length for
 * that version and, only when the six header bytes match, copies just the bytes the message has
 * and parses them. UpdateFromBinaryData builds an east-north-up relative position vector, unpacks
 * the flag bits, derives HeadingStatus from them and exposes a heading only for a fixed carrier
 * solution.
 */
using System;

using Aid.GeoInfo;
using Aid.Geometry;

namespace Aid.AgriBusCore
{
    public class UbxNavRelposNedMessage : AgriBusMessage
    {
        public const byte UbxMessageHeaderLength = 6;
        public const byte UbxMessageChecksumLength = 2;
        public const byte UbxMinMessageLength = UbxMessageHeaderLength + UbxMessageChecksumLength;

        public const byte UbxNavRelposNedMessagePayloadLengthV0 = 40;
        public const byte UbxNavRelposNedMessagePayloadLengthV1 = 64;
        /// <summary>
        /// Total lengths are 6 + 40 + 2 = 48 for version 0 and 6 + 64 + 2 = 72 for version 1; the
        /// constructor defaults to the version 1 length.
        /// </summary>
        public const byte UbxNavRelposNedMessageLengthV0 = UbxMessageHeaderLength + UbxNavRelposNedMessagePayloadLengthV0 + UbxMessageChecksumLength;
        public const byte UbxNavRelposNedMessageLengthV1 = UbxMessageHeaderLength + UbxNavRelposNedMessagePayloadLengthV1 + UbxMessageChecksumLength;
        public const int BinarySize = 87;

        public byte Version { get; private set; }
        public bool GnssFixOK { get; private set; }
        public bool DiffSolution { get; private set; }
        public bool RelativePosisionValid { get; private set; }
        public uint CarrerPhaseSolution { get; private set; }
        public bool IsMovingBaseLineMode { get; private set; }
        public bool RefPosisionMiss { get; private set; }
        public bool RefObservationMiss { get; private set; }

        public GnssMblStatusEnum HeadingStatus { get; private set; }
        public float? MultiAntennaHeading { get; private set; }
        public Vector3 RelativePosition { get; private set; }
        public uint AccHeading { get; private set; }

        public UbxNavRelposNedMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss1) { }
        public UbxNavRelposNedMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
          MessageTypeEnum.ImuData, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = UbxNavRelposNedMessageLengthV1;

            TimeoutTimeMs = 2500;
        }

        public override void UpdateBinaryData()
        {
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            int offset = 18;
            byte version = BinaryData[offset];

            Int32 relPosN = 0;
            Int32 relPosE = 0;
            Int32 relPosD = 0;
            sbyte relPosHpN = 0;
            sbyte relPosHpE = 0;
            sbyte relPosHpD = 0;
            UInt32 flags = 0;

            // Only the high-precision parts and the flags move between the two layouts. An unknown
            // version leaves every value at zero, so flags is 0 and HeadingStatus ends as None
            // with no heading.
            switch (version)
            {
                case 0:
                    relPosN = BitConverter.ToInt32(BinaryData, offset + 8);
                    relPosE = BitConverter.ToInt32(BinaryData, offset + 12);
                    relPosD = BitConverter.ToInt32(BinaryData, offset + 16);
                    relPosHpN = (sbyte)BinaryData[offset + 20];
                    relPosHpE = (sbyte)BinaryData[offset + 21];
                    relPosHpD = (sbyte)BinaryData[offset + 22];
                    flags = BitConverter.ToUInt32(BinaryData, offset + 36);
                    break;
                case 1:
                    relPosN = BitConverter.ToInt32(BinaryData, offset + 8);
                    relPosE = BitConverter.ToInt32(BinaryData, offset + 12);
                    relPosD = BitConverter.ToInt32(BinaryData, offset + 16);
                    relPosHpN = (sbyte)BinaryData[offset + 32];
                    relPosHpE = (sbyte)BinaryData[offset + 33];
                    relPosHpD = (sbyte)BinaryData[offset + 34];
                    flags = BitConverter.ToUInt32(BinaryData, offset + 60);
                    break;
                default:
                    break;
            }

            Version = version;
            // Bits 0–2 and 5–7 are single flags, and bits 3–4 form the carrier solution value:
            // flags 0x15 gives fix OK, relative position valid and a carrier value of 2.
            GnssFixOK = (flags & 0x1) != 0;
            DiffSolution = (flags & 0x2) != 0;
            RelativePosisionValid = (flags & 0x4) != 0;
            CarrerPhaseSolution = (flags >> 3) & 0x3;
            IsMovingBaseLineMode = (flags & 0x20) != 0;
            RefPosisionMiss = (flags & 0x40) != 0;
            RefObservationMiss = (flags & 0x80) != 0;

            // Without the valid bit the heading status is None whatever the carrier value; carrier
            // value 3, the only other value two bits can hold, also gives None.
            if (RelativePosisionValid)
            {
                switch (CarrerPhaseSolution)
                {
                    case 0x0:
                        HeadingStatus = GnssMblStatusEnum.Diff;
                        break;
                    case 0x1:
                        HeadingStatus = GnssMblStatusEnum.Float;
                        break;
                    case 0x2:
                        HeadingStatus = GnssMblStatusEnum.Fixed;
                        break;
                    default:
                        HeadingStatus = GnssMblStatusEnum.None;
                        break;
                }
            }
            else
            {
                HeadingStatus = GnssMblStatusEnum.None;
            }

            // Coarse and fine parts combine as coarse / 100 plus fine / 10000: relPosN 123 with
            // relPosHpN 45 gives 1.23 + 0.0045 = 1.2345.
            double relPosNdec = relPosN / 100.0d + relPosHpN / 10000.0d;
            double relPosEdec = relPosE / 100.0d + relPosHpE / 10000.0d;
            double relPosDdec = relPosD / 100.0d + relPosHpD / 10000.0d;

            var relativePosition = new Vector3(relPosEdec, relPosNdec, -relPosDdec);
            // Taking Atan2 of north over east and subtracting a quarter turn makes a purely north
            // vector give 0 and a purely east one give -π/2, before scaling by
            // GnssConst.RadiansToDegree.
            double heading = Math.Atan2(relativePosition.Y, relativePosition.X) - Math.PI / 2.0;
            if (HeadingStatus == GnssMblStatusEnum.Fixed)
            {
                MultiAntennaHeading = (float)(heading * GnssConst.RadiansToDegree);
            }
            else
            {
                MultiAntennaHeading = null;
            }

            RelativePosition = relativePosition;
            // Read at the same offset for both versions.
            AccHeading = BitConverter.ToUInt32(BinaryData, offset + 52);
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.SerialData) throw new ArgumentException();
            // This first check only guarantees the shorter version 0 length; the exact length for
            // the version found is checked after the switch.
            if (msg.PayloadLength < UbxNavRelposNedMessageLengthV0) throw new ArgumentException();

            byte length;
            byte payloadLength;
            switch (msg.BinaryData[18])
            {
                case 0:
                    {
                        length = UbxNavRelposNedMessageLengthV0;
                        payloadLength = UbxNavRelposNedMessagePayloadLengthV0;
                        break;
                    }
                case 1:
                    {
                        length = UbxNavRelposNedMessageLengthV1;
                        payloadLength = UbxNavRelposNedMessagePayloadLengthV1;
                        break;
                    }

                default:
                    {
                        throw new ArgumentException();
                    }
            }

            if (msg.PayloadLength != length) throw new ArgumentException();

            if (msg.BinaryData[12] == 0xB5 && msg.BinaryData[13] == 0x62 && msg.BinaryData[14] == 0x01 &&
                msg.BinaryData[15] == 0x3C && msg.BinaryData[16] == payloadLength && msg.BinaryData[17] == 0x00)
            {
                // 87 - (87 - 15 - length) equals 15 + length, which is 87 bytes for version 1 and
                // 63 for version 0; a version 0 message therefore leaves the tail of the buffer as
                // it was.
                for (int i = 0; i < (BinarySize - (87 - 15 - length)); i++)
                {
                    BinaryData[i] = msg.BinaryData[i];
                }
                // Parsing runs only after a successful copy, so a header mismatch leaves every
                // decoded property unchanged.
                UpdateFromBinaryData();
            }
        }
    }
}
