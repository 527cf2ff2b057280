/*
 * Decodes a single-piece transfer: a 12-byte info block with address, identifier, Pgn and data
 * size, followed by up to 224 raw bytes. UpdateFromBinaryData reads the info fields, checks the
 * size, then fills the owned WsMessage as a complete one-piece transfer and copies the raw bytes
 * into it. OverWriteWith checks the type and payload length, copies the raw bytes and then
 * decodes.
 */
using System;
using Aid.IsoNetwork;

namespace Aid.AgriBusCore
{
    public class IsoWSMessage : AgriBusMessage
    {
        #region Constants

        public const int IsoWSDataInfoLength = 12;
        public const int IsoWSDataRawDataLength = 224;
        public const int IsoWSDataPayloadLength = IsoWSDataInfoLength + IsoWSDataRawDataLength; //236
        public const int BinarySize = HeaderLength + IsoWSDataPayloadLength + CrcLength; //251

        #endregion Constants

        #region Constructors

        public IsoWSMessage()
            :this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.IsoWS)
        {
        }
        public IsoWSMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.IsoWSData, messageFunction, dstAddress, srcAddress)
        {
            this.PayloadLength = IsoWSDataPayloadLength;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// This is the index in BinaryData where the raw bytes begin, matching the offset that the
        /// decode loop reads from.
        /// </summary>
        public int BinaryDataStartIndex
        {
            get;
        } = PayloadStartIndex + IsoWSDataInfoLength;
        public byte Address { get; set; }
        public byte Identifier { get; set; }
        public uint Pgn { get; set; }
        public uint DataSize { get; set; }

        public WSMessage WsMessage
        {
            get;
        } = new WSMessage();

        #endregion Properties
        
        #region Methods

        /// <summary>
        /// Encoding writes only Address and Identifier, to [12] and [13], after the base header.
        /// Pgn, size and raw bytes are not written.
        /// </summary>
        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            this.BinaryData[12] = this.Address;
            this.BinaryData[13] = this.Identifier;
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            this.Address = this.BinaryData[12];
            this.Identifier = this.BinaryData[13];
            this.Pgn = (BitConverter.ToUInt32(this.BinaryData, 16)) & 0x00FFFFFF;
            // Only the low 16 bits of the four bytes at [20] count, so 0x00010010 gives a size of
            // 16.
            this.DataSize = BitConverter.ToUInt32(this.BinaryData, 20) & 0x0000FFFF;

            // A size over 224 throws after Address, Identifier, Pgn and DataSize have already been
            // updated but before WsMessage changes.
            if(IsoWSDataRawDataLength < this.DataSize)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.WsMessage.DataSize = (int)this.DataSize;
            this.WsMessage.SourceAddress = this.Address;
            this.WsMessage.WSIdentifier = this.Identifier;
            // The fields describe a transfer with no offset and nothing remaining, so consumers
            // see this data as the only fragment of a whole transfer.
            this.WsMessage.StartPos = 0;
            this.WsMessage.TransferDataSize = this.DataSize;
            this.WsMessage.TransferActualDataSize = this.DataSize;
            this.WsMessage.RemainingDataSize = 0;

            for (var i = 0; i < this.DataSize; i++)
            {
                this.WsMessage.BinaryData[i] = this.BinaryData[PayloadStartIndex + IsoWSMessage.IsoWSDataInfoLength + i];
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.IsoWSData)
            {
                throw new System.ArgumentException();
            }
            if (IsoWSDataPayloadLength < msg.PayloadLength)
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
