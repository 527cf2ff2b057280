/*
 * Wraps one CAN frame in an AgriBus message. The payload is a 6-byte CAN header (data length,
 * extended-ID flag, 32-bit ID) followed by 8 data bytes. UpdateBinaryData writes the header fields
 * into BinaryData after the base fields, and UpdateFromBinaryData reads them back. OverWriteWith
 * copies a received buffer in and then decodes it. The CAN data bytes are not held in properties;
 * subclasses write them directly at CanDataStartIndex.
 */
using System;

namespace Aid.AgriBusCore
{
    public class CanDataMessage : AgriBusMessage
    {
        public const byte CanHeaderLength = 6;
        public const byte CanDataBufferLength = 8;
        public const byte CanPayloadLength = CanHeaderLength + CanDataBufferLength;
        public const int BinarySize = HeaderLength + CanPayloadLength + CrcLength;
        public const byte MinCanDataLength = 0;
        public const byte MaxCanDataLength = 8;
        /// <summary>
        /// This is an absolute index of the first CAN data byte in BinaryData, not an offset from
        /// PayloadStartIndex; subclasses write the 8 data bytes from here.
        /// </summary>
        public const int CanDataStartIndex = 18;

        private int _CanDataLength;

        #region -- Public Properties --
        public UInt32 CanId{
            get;
            set;
        }

        public bool IsExtendedId
        {
            get;
            set;
        }

        public int CanDataLength
        {
            get
            {
                return _CanDataLength;
            }
            set
            {
                // Only 0 to 8 is accepted. When decoding, a length byte of 9 or more throws here,
                // before IsExtendedId and CanId are read.
                if (value < MinCanDataLength || value > MaxCanDataLength)
                {
                    throw new ArgumentOutOfRangeException();
                }

                _CanDataLength = value;
            }
        }
        #endregion
        #region -- Public Methods --
        /// <summary>
        /// The defaults are ID 0, extended, 8 data bytes and Value function, sent from Can1 to
        /// Navi.
        /// </summary>
        public CanDataMessage() 
            : this(0, true, MaxCanDataLength, MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Can1)
        {
        }

        public CanDataMessage(UInt32 canId, bool isExtendedId, byte canDataLength, MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.CanData, messageFunction, dstAddress, srcAddress)
        {
            RawDataLength = BinarySize;
            PayloadLength = CanPayloadLength;

            CanId = canId;
            IsExtendedId = isExtendedId;
            // This goes through the range-checked setter, so a canDataLength above 8 throws from
            // the constructor.
            CanDataLength = canDataLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            BinaryData[PayloadStartIndex + 0] = (byte)(CanDataLength);
            BinaryData[PayloadStartIndex + 1] = (byte)(IsExtendedId ? 1 : 0);

            // CanId is stored little-endian, so 0x04625101 becomes 01 51 62 04 at payload offsets
            // 2 to 5.
            BinaryData[PayloadStartIndex + 2] = (byte)((CanId >> 0) & 0xFF);
            BinaryData[PayloadStartIndex + 3] = (byte)((CanId >> 8) & 0xFF);
            BinaryData[PayloadStartIndex + 4] = (byte)((CanId >> 16) & 0xFF);
            BinaryData[PayloadStartIndex + 5] = (byte)((CanId >> 24) & 0xFF);
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            CanDataLength = BinaryData[PayloadStartIndex + 0];
            // Only the exact byte 1 means extended; 0, 2 or any other value decodes as false.
            IsExtendedId = ((BinaryData[PayloadStartIndex + 1] == 1) ? true : false);
            CanId = ((UInt32)(BinaryData[PayloadStartIndex + 2] << 0) |
                     (UInt32)(BinaryData[PayloadStartIndex + 3] << 8) |
                     (UInt32)(BinaryData[PayloadStartIndex + 4] << 16) |
                     (UInt32)(BinaryData[PayloadStartIndex + 5] << 24));
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.CanData)
            {
                throw new ArgumentException();
            }

            // Both the type and the payload length (14) must match; then exactly BinarySize bytes
            // are copied and decoded.
            if (msg.PayloadLength != CanPayloadLength)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < CanDataMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
