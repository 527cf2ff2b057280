/*
 * Decodes one fragment of a larger transfer: a 36-byte info block of address, identifier, Pgn,
 * offsets and sizes, followed by up to 224 raw bytes. UpdateFromBinaryData reads the info fields,
 * checks the fragment's byte count, and then copies the fields and raw bytes into the WsMessage
 * that this instance owns. OverWriteWith validates the type and payload length, copies the raw
 * bytes and then decodes.
 */
using System;
using Aid.IsoNetwork;

namespace Aid.AgriBusCore
{
    public class IsoWSFragmentMessage : AgriBusMessage
    {
        #region Constansts

        public const int IsoWSDataFragmentInfoLength = 36;
        public const int IsoWSDataFragmentRawDataLength = 224;
        public const int IsoWSDataFragmentPayloadLength = IsoWSDataFragmentInfoLength + IsoWSDataFragmentRawDataLength; //260
        public const int BinarySize = HeaderLength + IsoWSDataFragmentPayloadLength + CrcLength; //275

        #endregion Constansts

        #region Constructors

        public IsoWSFragmentMessage()
            :this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.IsoWS)
        {
        }
        public IsoWSFragmentMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.IsoWSDataFragment, messageFunction, dstAddress, srcAddress)
        {
            this.PayloadLength = IsoWSDataFragmentPayloadLength;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// This is the index in BinaryData where the raw fragment bytes start, the same offset that
        /// the copy loop in UpdateFromBinaryData reads from.
        /// </summary>
        public int DataStartIndex
        {
            get;
        } = PayloadStartIndex + IsoWSDataFragmentInfoLength;
        public byte Address { get; set; }
        public byte Identifier { get; set; }
        public uint Pgn { get; set; }
        public uint DataSize { get; set; }
        public uint StartPos { get; set; }
        public uint TransferDataSize { get; set; }
        public uint TransferActualDataSize { get; set; }
        public uint RemainingDataSize { get; set; }

        /// <summary>
        /// The WsMessage is created once per instance and reused, so each decode overwrites the
        /// previous fragment's fields in the same object.
        /// </summary>
        public WSMessage WsMessage
        {
            get;
        } = new WSMessage();

        #endregion Properties
        
        #region Methods

        public override void UpdateBinaryData()
        { }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            this.Address = this.BinaryData[12];
            this.Identifier = this.BinaryData[13];
            // Only the low 24 bits of the four bytes at [16] form Pgn, so 0x12345678 becomes
            // 0x345678.
            this.Pgn = (BitConverter.ToUInt32(this.BinaryData, 16)) & 0x00FFFFFF;
            this.DataSize = BitConverter.ToUInt32(this.BinaryData, 28);
            this.StartPos = BitConverter.ToUInt32(this.BinaryData, 32);
            this.TransferDataSize = BitConverter.ToUInt32(this.BinaryData, 36);
            this.TransferActualDataSize = BitConverter.ToUInt32(this.BinaryData, 40);
            this.RemainingDataSize = BitConverter.ToUInt32(this.BinaryData, 44);

            // More than 224 actual bytes throws ArgumentOutOfRangeException. The throw happens
            // after the properties above are updated but before WsMessage is touched.
            if(IsoWSDataFragmentRawDataLength < this.TransferActualDataSize)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.WsMessage.DataSize = (int)this.DataSize;
            this.WsMessage.SourceAddress = this.Address;
            this.WsMessage.WSIdentifier = this.Identifier;
            this.WsMessage.StartPos = this.StartPos;
            this.WsMessage.TransferDataSize = this.TransferDataSize;
            this.WsMessage.TransferActualDataSize = this.TransferActualDataSize;
            this.WsMessage.RemainingDataSize = this.RemainingDataSize;

            // Only TransferActualDataSize bytes are copied. With 100 actual bytes,
            // WsMessage.BinaryData[0..99] are written and later positions are left as they were.
            for (var i = 0; i < this.TransferActualDataSize; i++)
            {
                this.WsMessage.BinaryData[i] = this.BinaryData[PayloadStartIndex + IsoWSFragmentMessage.IsoWSDataFragmentInfoLength + i];
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.IsoWSDataFragment)
            {
                throw new System.ArgumentException();
            }
            // Any payload length up to 260 passes, not only exactly 260, yet the loop below copies
            // the full BinarySize bytes from msg. So msg.BinaryData must be at least that long.
            if (IsoWSDataFragmentPayloadLength < msg.PayloadLength)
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
