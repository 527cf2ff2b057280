/*
 * Builds a request message with an empty payload and keeps its serialized bytes and CRC current.
 * The constructor serializes immediately, so a new instance already has a filled buffer;
 * OverWriteWith copies 15 bytes from another message and re-reads the header.
 */
using System;

namespace Aid.AgriBusCore
{
    public class RequestMessage : AgriBusMessage
    {
        public const int ConnectionRequestMessagePayloadLength = 0;
        public const int BinarySize = 15;

        public RequestMessage(MessageTypeEnum messageType)
            : this(messageType, AddressEnum.GPlus, AddressEnum.Navi)
        {

        }

        public RequestMessage(MessageTypeEnum messageType, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, messageType, MessageFunctionEnum.Request, dstAddress, srcAddress)
        {
            PayloadLength = ConnectionRequestMessagePayloadLength;

            UpdateBinaryData();
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            // The CRC is computed after the base class writes the header, so it covers the final
            // bytes.
            UpdateCrc24();
        }

        public override void UpdateFromBinaryData() => base.UpdateFromBinaryData();

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Only the payload length is checked, so a message of any type with a zero-length
            // payload is accepted.
            if (msg.PayloadLength != ConnectionRequestMessagePayloadLength) throw new ArgumentException();

            for (int i = 0; i < BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }

            UpdateFromBinaryData();
        }
    }
}
