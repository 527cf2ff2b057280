/*
 * Carries a firmware-update acknowledgement: a two-byte payload whose first byte is the result
 * code, framed by the shared 12-byte header and a 3-byte CRC. For sending, UpdateBinaryData fills
 * the header through the base class, writes the payload and then the CRC. For receiving,
 * OverWriteWith copies a received frame into this object's own buffer and re-parses it.
 */
using Aid.Rtcm;
using Aid.Utility;
using System;

namespace Aid.AgriBusCore
{
    public class AckMessage : AgriBusMessage
    {
        public enum ResultEnum
        {
            NoError = 0,
            CrcError,
            MessageIDError,
            MessageTypeError,
            AddressError,
            CanError,
            StatusError,
            DataError,
            ProcessingError,
            NotAvailableError,
            InactivatedError
        }

        public const int AckMessagePayloadLength = 2;

        public ResultEnum Result { get; set; } = ResultEnum.NoError;

        /// <summary>
        /// 12 header bytes + 2 payload bytes + 3 CRC bytes = 17.
        /// </summary>
        public const int BinarySize = 17;

        public AckMessage()
            : this(
                MessageFunctionEnum.Command, AddressEnum.FirmwareUpdate, AddressEnum.Navi)
        {
        }

        public AckMessage(
            MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress
        ) : base(
            BinarySize,
            MessageTypeEnum.FWUpdate,
            messageFunction,
            dstAddress, srcAddress
        )
        {
            PayloadLength = AckMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[12] = (byte)Result;
            // The second payload byte is always sent as zero. The CRC is computed last because it
            // covers these bytes.
            BinaryData[13] = 0;

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
            try
            {
                Result = (ResultEnum)BinaryData[12];
            }
            catch
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Only the payload length is checked, not the message type, so any frame with a
            // two-byte payload is accepted and its first 17 bytes are copied.
            if (msg.PayloadLength != AckMessagePayloadLength)
            {
                throw new ArgumentException();
            }
            for (int n = 0; n < BinarySize; ++n)
            {
                BinaryData[n] = msg.BinaryData[n];
            }

            UpdateFromBinaryData();
        }
    }
}
