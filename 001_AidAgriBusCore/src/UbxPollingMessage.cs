using Aid.Rtcm;

namespace Aid.AgriBusCore
{
    /// <summary>
    /// Asks one receiver for a navigation report: a UBX poll frame (the report's class and id with
    /// an empty payload) carried as serial data to the receiver's address.
    /// </summary>
    public class UbxPollingMessage : AgriBusMessage
    {
        public const int UbxPollFrameLength = UbloxMessage.MinRawDataLength;
        public const int BinarySize = HeaderLength + UbxPollFrameLength + CrcLength;

        public UbloxMessage.UbxNAV MessageId { get; }

        public UbxPollingMessage(UbloxMessage.UbxNAV messageId, AddressEnum dstAddress)
            : base(BinarySize, MessageTypeEnum.SerialData, MessageFunctionEnum.Command, dstAddress, AddressEnum.Navi)
        {
            MessageId = messageId;
            PayloadLength = UbxPollFrameLength;
            UpdateBinaryData();
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            int index = PayloadStartIndex;
            BinaryData[index + 0] = MessageDecoder.UbxSync1;
            BinaryData[index + 1] = MessageDecoder.UbxSync2;
            BinaryData[index + 2] = UbloxMessage.UbxClassNav;
            BinaryData[index + 3] = (byte)MessageId;
            BinaryData[index + 4] = 0;
            BinaryData[index + 5] = 0;
            // The 8-bit Fletcher checksum runs from the class byte to the end of the payload.
            byte ckA = 0;
            byte ckB = 0;
            for (int n = index + 2; n < index + UbxPollFrameLength - UbloxMessage.ChecksumSize; n++)
            {
                ckA += BinaryData[n];
                ckB += ckA;
            }
            BinaryData[index + 6] = ckA;
            BinaryData[index + 7] = ckB;

            UpdateCrc24();
        }
    }
}
