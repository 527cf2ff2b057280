/*
 * Carries a single mode byte at offset 12 in both directions. UpdateBinaryData writes Mode and
 * then refreshes the CRC, UpdateFromBinaryData reads it back, and OverWriteWith copies 23 bytes
 * from a message with an 8-byte payload before decoding.
 */
using System;

namespace Aid.AgriBusCore
{
    public class RtkModeMessage : AgriBusMessage
    {
        public const int RtkModeMessagePayloadLength = 8;
        public const int BinarySize = 23;

        public byte Mode { get; set; }

        /// <summary>
        /// This constructor passes only the size, so the message type, function, addresses and
        /// payload length stay at whatever the base class sets.
        /// </summary>
        public RtkModeMessage() : base(BinarySize)
        {
            TimeoutTimeMs = 5000;
        }

        public RtkModeMessage(AddressEnum dstAddress, AddressEnum srcAddress) : 
            base(BinarySize, MessageTypeEnum.DeviceRtkMode, MessageFunctionEnum.Value, dstAddress, srcAddress)
        {
            PayloadLength = RtkModeMessagePayloadLength;
            TimeoutTimeMs = 5000;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[12] = Mode;
            // This has to follow the Mode write so that the CRC includes the new value.
            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            try
            {
                Mode = BinaryData[12];
            }
            catch
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.PayloadLength != RtkModeMessagePayloadLength) throw new ArgumentException();

            for (int i = 0; i < BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }

            UpdateFromBinaryData();
        }
    }
}
