/*
 * Carries one 256-byte firmware chunk behind a 3-byte header holding a sequence number and a
 * valid-size count. Chunk bytes go straight into BinaryData through the indexer, each XORed with
 * JammingTable[i % 7]. UpdateBinaryData then writes the header and runs UpdateCrc24 last, so
 * calling it after the chunk is filled covers the final buffer.
 */
using System;


namespace Aid.AgriBusCore
{
    public class FWUpdateDataMessage : AgriBusMessage
    {
        public const int FWDataPacketSize = 256;
        public const int FWDataHeaderSize = 3;
        public const int FWDataPayloadLength = FWDataPacketSize + FWDataHeaderSize;
        public const int BinarySize = HeaderLength + FWDataPayloadLength + CrcLength;
        /// <summary>
        /// There are seven entries. The chunk byte at index i uses entry i % 7, so index 9 uses
        /// entry 2.
        /// </summary>
        public static readonly byte[] JammingTable = new byte[7] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            #region ---------- Properties -----------
        public byte SequenceNumber { get; set; }
        public UInt16 ValidDataSize { get; set; }



        /// <summary>
        /// The caller keeps i in 0..255, which maps to payload offsets 3 to 258. The getter applies
        /// the same table entry as the setter, so a byte that is written reads back unchanged.
        /// </summary>
        public byte this[int i]
        {
            get
            {
                Byte raw = BinaryData[PayloadStartIndex + FWDataHeaderSize + i];
                Byte table = JammingTable[i % JammingTable.Length];
                return (byte)(raw ^ table);
            }
            set
            {
                Byte table = JammingTable[i % JammingTable.Length];
                int raw = value ^ table;
                BinaryData[PayloadStartIndex + FWDataHeaderSize + i] = (byte)(raw);
            }
        }
        #endregion
        #region ----------- Methods -------------
        public FWUpdateDataMessage() : this(MessageFunctionEnum.Command, AddressEnum.FirmwareUpdate, AddressEnum.Navi)
        {
        }

        public FWUpdateDataMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(FWUpdateDataMessage.BinarySize, MessageTypeEnum.FWUpdateData, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = FWDataPayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[PayloadStartIndex] = SequenceNumber;
            // ValidDataSize is written little-endian at payload offsets 1 and 2; for example, 200
            // (0x00C8) becomes C8 00.
            BinaryData[PayloadStartIndex + 1] = (byte)((ValidDataSize >> 0) & 0xFF);
            BinaryData[PayloadStartIndex + 2] = (byte)((ValidDataSize >> 8) & 0xFF);
            UpdateCrc24();
        }

        /// <summary>
        /// Zeroes the raw chunk bytes directly, without going through the table, and leaves the
        /// header and CRC as they are.
        /// </summary>
        public void ResetData()
        {
            for (int i = 0; i < FWDataPacketSize; i++)
            {
                BinaryData[PayloadStartIndex + FWDataHeaderSize + i] = 0x00;
            }
        }
        #endregion
    }
}
