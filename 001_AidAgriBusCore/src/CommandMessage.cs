/*
 * Builds header-only commands. The payload is empty, so the binary form is just the base header
 * and CRC. It is encoded once in the constructor, so a new instance is ready to send without
 * another call. Only the message type varies per command, and the one-argument constructor sends
 * from Navi to GPlus.
 */
namespace Aid.AgriBusCore
{
    public class CommandMessage : AgriBusMessage
    {
        public const int CommandMessagePayloadLength = 0;
        public const int BinarySize = HeaderLength + CommandMessagePayloadLength + CrcLength;

        #region -- Public Methods --
        public CommandMessage(MessageTypeEnum messageType)
            : this(messageType, AddressEnum.GPlus, AddressEnum.Navi)
        {
        }

        public CommandMessage(MessageTypeEnum messageType, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, messageType, MessageFunctionEnum.Command, dstAddress, srcAddress)
        {
            PayloadLength = CommandMessagePayloadLength;
            UpdateBinaryData();
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Only the payload length is checked, so a message of any type with an empty payload
            // is accepted and copied.
            if (msg.PayloadLength != CommandMessagePayloadLength )
            {
                throw new System.ArgumentException();
            }

            for(int i = 0; i < CommandMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
