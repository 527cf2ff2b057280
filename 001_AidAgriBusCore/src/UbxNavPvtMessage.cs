/*
 * Decodes a position-velocity-time report carried in a serial data message into satellite count, a
 * dilution value, heading, ground speed, a velocity vector, horizontal accuracy and a fix status.
 * OverWriteWith checks the type, the 100-byte length and six header bytes, copies the message when
 * they match and then parses. UpdateFromBinaryData reads the payload from byte 18 and turns the
 * flag bits into a GnssMblStatusEnum value stored as an int.
 */
using System;

using Aid.GeoInfo;
using Aid.Geometry;

namespace Aid.AgriBusCore
{
    public class UbxNavPvtMessage : AgriBusMessage
    {
        public const byte UbxMessageHeaderLength = 6;
        public const byte UbxMessageChecksumLength = 2;
        public const byte UbxMinMessageLength = UbxMessageHeaderLength + UbxMessageChecksumLength;

        public const byte UbxNavPvhMessagePayloadLength = 92;
        /// <summary>
        /// Works out to 6 + 92 + 2 = 100 and is used both as PayloadLength and as the length
        /// OverWriteWith requires.
        /// </summary>
        public const byte UbxNavPvhMessageLength = UbxMessageHeaderLength + UbxNavPvhMessagePayloadLength + UbxMessageChecksumLength;
        public const int BinarySize = 115;

        public int GnssStatus { get; private set; }

        public byte NumOfSats { get; private set; }
        public float Hdop { get; private set; }
        public float Heading { get; private set; }
        public float Velocity { get; private set; }
        public Vector3 VelocityVector { get; private set; }
        public uint HorizontalAccuracyEstimate { get; private set; }

        public UbxNavPvtMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss1) { }
        public UbxNavPvtMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
          MessageTypeEnum.ImuData, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = UbxNavPvhMessageLength;

            TimeoutTimeMs = 5000;
        }

        public override void UpdateBinaryData()
        {
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            int offset = 18;
            UInt32 iTOW = BitConverter.ToUInt32(BinaryData, offset);
            UInt16 year = BitConverter.ToUInt16(BinaryData, offset + 4);
            byte month = BinaryData[offset + 6];
            byte day = BinaryData[offset + 7];
            byte hour = BinaryData[offset + 8];
            byte minute = BinaryData[offset + 9];
            byte second = BinaryData[offset + 10];
            byte flag = BinaryData[offset + 11];
            UInt32 tAcc = BitConverter.ToUInt32(BinaryData, offset + 12);
            Int32 nano = BitConverter.ToInt32(BinaryData, offset + 16);
            byte fixType = BinaryData[offset + 20];
            byte flag2 = BinaryData[offset + 21];
            byte numSV = BinaryData[offset + 23];
            Int32 lon = BitConverter.ToInt32(BinaryData, offset + 24);
            Int32 lat = BitConverter.ToInt32(BinaryData, offset + 28);
            Int32 height = BitConverter.ToInt32(BinaryData, offset + 32);
            Int32 hMSL = BitConverter.ToInt32(BinaryData, offset + 36);
            UInt32 hAcc = BitConverter.ToUInt32(BinaryData, offset + 40);
            UInt32 vAcc = BitConverter.ToUInt32(BinaryData, offset + 44);
            Int32 velN = BitConverter.ToInt32(BinaryData, offset + 48);
            Int32 velE = BitConverter.ToInt32(BinaryData, offset + 52);
            Int32 velD = BitConverter.ToInt32(BinaryData, offset + 56);
            Int32 gSpeed = BitConverter.ToInt32(BinaryData, offset + 60);
            Int32 headMot = BitConverter.ToInt32(BinaryData, offset + 64);
            UInt32 sAcc = BitConverter.ToUInt32(BinaryData, offset + 68);
            UInt32 headAcc = BitConverter.ToUInt32(BinaryData, offset + 72);
            UInt16 pDOP = BitConverter.ToUInt16(BinaryData, offset + 76);
            Int32 headVeh = BitConverter.ToInt32(BinaryData, offset + 84);
            Int16 magDec = BitConverter.ToInt16(BinaryData, offset + 88);
            UInt16 magAcc = BitConverter.ToUInt16(BinaryData, offset + 90);

            // Bit 0 of flag2 is the fix-valid bit, bit 1 the differential bit, and bits 6–7 a
            // two-bit carrier solution value; flag2 0x83 gives 1, 1 and 2.
            int gnssFixOk = flag2 & 0x1;
            int diffSoln = (flag2 >> 1) & 0x1;
            int carrSoln = (flag2 >> 6) & 0x3;

            // Hdop is filled from pDOP divided by 100, so a raw value of 150 gives 1.5.
            double hd = pDOP / 100.0f;
            // Axes are east, north and up: the down component is negated and each component is
            // divided by 1000, so velN 2500 gives Y = 2.5.
            VelocityVector = new Vector3(velE / 1000.0d, velN / 1000.0d, -velD / 1000.0d);
            float vel = gSpeed / 1000.0f;
            // headMot 9000000 gives 90, which is negated below, so Heading becomes -90.
            float head = headMot / 100000.0f;

            NumOfSats = numSV;
            Hdop = (float)hd;
            Heading = -head;
            Velocity = vel;
            HorizontalAccuracyEstimate = hAcc;

            // Status precedence: no valid fix gives None. Otherwise carrier value 2 gives Fixed, 1
            // gives Float, then the differential bit gives Diff, and anything else stays Ubx;
            // flag2 0x83 therefore ends as Fixed.
            int state = (int)GnssMblStatusEnum.None;
            if (gnssFixOk == 0)
            {
                state = (int)GnssMblStatusEnum.None;
            }
            else
            {
                state = (int)GnssMblStatusEnum.Ubx;
                if (carrSoln == 2) state = (int)GnssMblStatusEnum.Fixed;
                else if (carrSoln == 1) state = (int)GnssMblStatusEnum.Float;
                else if (diffSoln == 1) state = (int)GnssMblStatusEnum.Diff;
            }
            GnssStatus = state;
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.SerialData) throw new ArgumentException();
            if (msg.PayloadLength != UbxNavPvhMessageLength) throw new ArgumentException();

            // When the header bytes differ, nothing is copied and the fields are re-derived from
            // the current buffer.
            if (msg.BinaryData[12] == 0xB5 && msg.BinaryData[13] == 0x62 && msg.BinaryData[14] == 0x01 &&
                msg.BinaryData[15] == 0x07 && msg.BinaryData[16] == 0x5C && msg.BinaryData[17] == 0x00)
            {
                for (int i = 0; i < BinarySize; i++)
                {
                    BinaryData[i] = msg.BinaryData[i];
                }
            }
            UpdateFromBinaryData();
        }
    }
}
