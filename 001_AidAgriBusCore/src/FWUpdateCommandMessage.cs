/*
 * Builds the firmware-update control command. UpdateBinaryData fills the 10-byte payload: command
 * type, update type, then FileSize and StartAddress as little-endian 32-bit values, and finishes
 * with the CRC. There is no decoding override, so received bytes are not turned back into these
 * properties here.
 */
using System;

namespace Aid.AgriBusCore
{
    public class FWUpdateCommandMessage : AgriBusMessage
    {
        public const int FWUpdateMessagePayloadLength = 10;
        public const int BinarySize = HeaderLength + FWUpdateMessagePayloadLength + CrcLength;

        /// <summary>
        /// Each value is written as one byte: Request 0, Abort 1, Completed 2.
        /// </summary>
        public enum CommandTypeEnum
        {
            Request,
            Abort,
            Completed
        }
        /// <summary>
        /// Each value is written as one byte: Application 0, BootLoader 1.
        /// </summary>
        public enum UpdateTypeEnum
        {
            Application,
            BootLoader
        }
        #region ---------- Properties -----------
        public CommandTypeEnum ComandType { get; set; }
        public UpdateTypeEnum UpdateType { get; set; }
        public UInt32 FileSize { get; set; }
        public UInt32 StartAddress { get; set; }
        #endregion
        #region ----------- Methods -------------
        public FWUpdateCommandMessage() : this(MessageFunctionEnum.Command, AddressEnum.FirmwareUpdate, AddressEnum.Navi)
        {
        }

        public FWUpdateCommandMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(FWUpdateCommandMessage.BinarySize, MessageTypeEnum.FWUpdate, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = FWUpdateMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[PayloadStartIndex + 0] = (byte)ComandType;
            BinaryData[PayloadStartIndex + 1] = (byte)UpdateType;
            // FileSize 0x00012345 goes out as 45 23 01 00 at payload offsets 2 to 5; StartAddress
            // follows at 6 to 9 in the same byte order.
            BinaryData[PayloadStartIndex + 2] = (byte)((FileSize >> 0) & 0xFF);
            BinaryData[PayloadStartIndex + 3] = (byte)((FileSize >> 8) & 0xFF);
            BinaryData[PayloadStartIndex + 4] = (byte)((FileSize >> 16) & 0xFF);
            BinaryData[PayloadStartIndex + 5] = (byte)((FileSize >> 24) & 0xFF);
            BinaryData[PayloadStartIndex + 6] = (byte)((StartAddress >> 0) & 0xFF);
            BinaryData[PayloadStartIndex + 7] = (byte)((StartAddress >> 8) & 0xFF);
            BinaryData[PayloadStartIndex + 8] = (byte)((StartAddress >> 16) & 0xFF);
            BinaryData[PayloadStartIndex + 9] = (byte)((StartAddress >> 24) & 0xFF);
            UpdateCrc24();
        }
        #endregion
    }
}
