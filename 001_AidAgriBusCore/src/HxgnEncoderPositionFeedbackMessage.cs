/*
 * Decodes one eight-byte CAN frame that carries three 16-bit encoder values. OverWriteWith
 * validates a received message, copies its raw bytes into this instance's BinaryData and then
 * calls UpdateFromBinaryData. That method runs the base decode first and then reads the three
 * values from fixed offsets.
 */
using System;
using Aid.Geometry;

namespace Aid.AgriBusCore
{
    public class HxgnEncoderPositionFeedbackMessage : CanDataMessage
    {
        private const int HxgnCanId = 0x4620151;
        private const int HxgnCanDataLength = 0x08;

        public HxgnEncoderPositionFeedbackMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(HxgnCanId, true, HxgnCanDataLength, messageFunction, dstAddress, srcAddress)
        {
        }

        public ushort EncoderRawPosition { get; private set; }
        public ushort DriftEstimation { get; private set; }
        public ushort EstimatedWheelPosition { get; private set; }

        #region Methods

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // Each value is two bytes, low byte first, so [19]=0x34 and [20]=0x12 give 0x1234. The
            // frame's data bytes [18] and [25] are not read.
            this.EncoderRawPosition = (ushort)(this.BinaryData[19] | (this.BinaryData[20] << 8));
            this.DriftEstimation = (ushort)(this.BinaryData[21] | (this.BinaryData[22] << 8));
            this.EstimatedWheelPosition = (ushort)(this.BinaryData[23] | (this.BinaryData[24] << 8));
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.CanData)
            {
                throw new System.ArgumentException();
            }
            // Only the message type and payload length are checked, and the CAN identifier is not
            // compared before copying.
            if (msg.PayloadLength != CanPayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (var i = 0; i < BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
