/*
 * Parses a UBX NAV-VELNED frame carried in a serial-data AgriBus message into a velocity vector,
 * 2-D and 3-D speeds and a heading. OverWriteWith checks the message type, payload length and
 * frame header bytes, copies the raw bytes, then calls UpdateFromBinaryData to convert the
 * fixed-point fields.
 */
using Aid.Geometry;
using Aid.Navigation;
using System;

namespace Aid.AgriBusCore
{
    public class UbxNavVelNedMessage : AgriBusMessage
    {
        /*
         iTOW           (uint32)    [ms]    : GPS time of week [0 - 604799,999]  
         velN           (int32)     [cm/s]  : NED north velocity    
         velE           (int32)     [cm/s]  : NED east velocity
         velD           (int32)     [cm/s]  : NED down velocity
         speed          (uint32)    [cm/s]  : Speed (3-D)
         gSpeed         (uint32)    [cm/s]  : Ground speed (2-D)
         heading        (int32)     [deg]   : from N [ -180,000 - 179,999.99 ]
         */

        public const byte UbxMessageHeaderLength = 6;
        public const byte UbxMessageChecksumLength = 2;
        public const byte UbxMinMessageLength = UbxMessageHeaderLength + UbxMessageChecksumLength;
        public const byte UbxNavVelNedMessagePayloadLength = 36;
        /// <summary>
        /// 6 header + 2 checksum + 36 payload = 44 bytes; placed from byte 12, the frame ends at
        /// byte 56, within the 59-byte buffer.
        /// </summary>
        public const byte UbxNavVelNedMessageLength = UbxMinMessageLength + UbxNavVelNedMessagePayloadLength;
        public const int BinarySize = 59;

        public Vector3 Velocity { get; private set; }
        public float ScalarVeocity2D { get; private set; }
        public float ScalarVeocity3D { get; private set; }
        public float Heading { get; private set; }

        public UbxNavVelNedMessage() : this(MessageFunctionEnum.Value,
                                            AddressEnum.Navi,
                                            AddressEnum.Gnss1){}

        public UbxNavVelNedMessage(MessageFunctionEnum messageFunction,
                                   AddressEnum dstAddress,
                                   AddressEnum srcAddress)
                                  : base(BinarySize, 
                                         MessageTypeEnum.ImuData,
                                         messageFunction, 
                                         dstAddress, 
                                         srcAddress)
        {
            this.PayloadLength = UbxNavVelNedMessageLength;
        }

        public override void UpdateBinaryData(){}

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
                        
            // The frame's 6-byte header fills bytes 12 to 17, so the payload starts at 18 and its
            // fields lie 4 bytes apart, heading at 18 + 24 = 42.
            int dataOffset = 18;

            uint iTOW = BitConverter.ToUInt32(this.BinaryData, dataOffset);

            int velN = BitConverter.ToInt32(this.BinaryData, dataOffset + 4);
            int velE = BitConverter.ToInt32(this.BinaryData, dataOffset + 8);
            int velD = BitConverter.ToInt32(this.BinaryData, dataOffset + 12);
            uint speed = BitConverter.ToUInt32(this.BinaryData, dataOffset + 16);
            uint gSpeed = BitConverter.ToUInt32(this.BinaryData, dataOffset + 20);
            int heading = BitConverter.ToInt32(this.BinaryData, dataOffset + 24);

            // Converts cm/s to m/s and orders the axes east, north, up; down is negated, so velD =
            // 50 gives an up component of -0.5.
            this.Velocity = new Vector3(velE * 0.01, velN * 0.01, -velD * 0.01);
            this.ScalarVeocity3D = ((float)speed) / 100.0f;
            this.ScalarVeocity2D = ((float)gSpeed) / 100.0f;
            // Heading is in units of 1e-5 degrees: 9,000,000 becomes 90.0.
            this.Heading = ((float)heading) / 100000.0f;
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Return if message is not serial data.
            // Ubx messages are coming as serial data.
            if (msg.MessageType != MessageTypeEnum.SerialData) throw new ArgumentException();

            // Requires PayloadLength of exactly 44, the full frame size from the constants above.
            if (msg.PayloadLength != UbxNavVelNedMessageLength) throw new ArgumentException();

            // Bytes 16 and 17 hold the little-endian payload length, 0x24 0x00 = 36, so the frame
            // size is checked too.
            if (msg.BinaryData[12] == 0xB5 &&
                msg.BinaryData[13] == 0x62 &&
                msg.BinaryData[14] == 0x01 &&
                msg.BinaryData[15] == 0x12 &&
                msg.BinaryData[16] == 0x24 &&
                msg.BinaryData[17] == 0x00)
            {
                for (int i = 0; i < UbxNavVelNedMessage.BinarySize; i++)
                    this.BinaryData[i] = msg.BinaryData[i];
            }

            // Runs whether or not the signature matched; with no match the fields are derived
            // again from the bytes already held.
            this.UpdateFromBinaryData();
        }
    }
}
