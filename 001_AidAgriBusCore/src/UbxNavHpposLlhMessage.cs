/*
 * Decodes a high-precision position report carried in a serial data message into a
 * latitude/longitude point with sea-level height, and converts that point to UTM. OverWriteWith
 * checks the type, the length and six header bytes, copies the message when they match and then
 * parses. UpdateFromBinaryData reads the payload starting at byte 18.
 */
using System;

using Aid.GeoInfo;

namespace Aid.AgriBusCore
{
    public class UbxNavHpposLlhMessage : AgriBusMessage
    {
        public const byte UbxMessageHeaderLength = 6;
        public const byte UbxMessageChecksumLength = 2;
        public const byte UbxMinMessageLength = UbxMessageHeaderLength + UbxMessageChecksumLength;

        public const byte UbxNavHpposLlhMessagePayloadLength = 36;
        /// <summary>
        /// Works out to 6 + 36 + 2 = 44 and is used both as this message's PayloadLength and as the
        /// length OverWriteWith requires.
        /// </summary>
        public const byte UbxNavHpposLlhMessageLength = UbxMessageHeaderLength + UbxNavHpposLlhMessagePayloadLength + UbxMessageChecksumLength;
        public const int BinarySize = 59;

        public LatLonPoint LatLonPoint { get; private set; } = LatLonPoint.Zero;
        public UtmPoint UtmPoint { get; private set; } = UtmPoint.Zero;

        public UbxNavHpposLlhMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Gnss1) { }
        public UbxNavHpposLlhMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
          MessageTypeEnum.ImuData, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = UbxNavHpposLlhMessageLength;
            TimeoutTimeMs = 3000;
        }

        public override void UpdateBinaryData()
        {
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            int offset = 18;
            byte version = BinaryData[offset];
            UInt32 iTOW = BitConverter.ToUInt32(BinaryData, offset + 4);
            Int32 lon = BitConverter.ToInt32(BinaryData, offset + 8);
            Int32 lat = BitConverter.ToInt32(BinaryData, offset + 12);
            Int32 height = BitConverter.ToInt32(BinaryData, offset + 16);
            Int32 hmsl = BitConverter.ToInt32(BinaryData, offset + 20);
            sbyte lonHp = (sbyte)BinaryData[offset + 24];
            sbyte latHp = (sbyte)BinaryData[offset + 25];
            sbyte heightHp = (sbyte)BinaryData[offset + 26];
            sbyte hmslHP = (sbyte)BinaryData[offset + 27];
            UInt32 hAcc = BitConverter.ToUInt32(BinaryData, offset + 28);
            UInt32 vAcc = BitConverter.ToUInt32(BinaryData, offset + 32);

            // Each coordinate joins a coarse and a fine integer: lon 1395000000 with lonHp 12
            // gives 139.5 + 0.000000012 = 139.500000012.
            double longitude = (lon / 10000000.0d) + (lonHp / 1000000000.0d);
            double latitude = (lat / 10000000.0d) + (latHp / 1000000000.0d);
            // Height uses the sea-level value hmsl and its fine part, not the height read above:
            // hmsl 45678 with hmslHP 5 gives 45.678 + 0.0005 = 45.6785.
            double seaLevelHeight = (hmsl / 1000.0d) + (hmslHP / 10000.0d);

            LatLonPoint = new LatLonPoint(latitude, longitude, seaLevelHeight);
            UtmPoint = LatLonPoint.ToUtmPoint();
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.SerialData) throw new ArgumentException();
            if (msg.PayloadLength != UbxNavHpposLlhMessageLength) throw new ArgumentException();

            // If these header bytes differ, nothing is copied and the parse below runs again over
            // the buffer already held.
            if (msg.BinaryData[12] == 0xB5 && msg.BinaryData[13] == 0x62 && msg.BinaryData[14] == 0x01 &&
                msg.BinaryData[15] == 0x14 && msg.BinaryData[16] == 0x24 && msg.BinaryData[17] == 0x00)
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
