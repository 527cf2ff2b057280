/*
 * Encodes an outgoing steering settings command that holds the encoder raw count center, minimum
 * and maximum as 32-bit integers. Callers set the properties and call UpdateBinaryData. That
 * method writes the base header, fills the payload with 0xFF, places each value at a fixed offset
 * and recomputes the CRC last.
 */
using System;
using System.Text;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class KeyaSteerSettingsCommandMessage : AgriBusMessage
    {
        #region Constants

        public const byte KeyaSteerSettingsCommandMessagePayloadLength = 24;
        public const int BinarySize = HeaderLength + KeyaSteerSettingsCommandMessagePayloadLength + CrcLength;

        #endregion Constants

        #region Constructors

        public KeyaSteerSettingsCommandMessage()
            :this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }
        public KeyaSteerSettingsCommandMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.KeyaSteerSettingsCommand, MessageFunctionEnum.Command, dstAddress, srcAddress)
        {
            this.PayloadLength = KeyaSteerSettingsCommandMessagePayloadLength;
        }

        #endregion Constructors

        #region Properties

        public int EncoderRawCountCenter { get; set; }
        public int EncoderRawCountMin { get; set; }
        public int EncoderRawCountMax { get; set; }
        #endregion Properties

        #region Methods

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            // Filling first keeps any payload byte not overwritten below at 0xFF.
            for (int i = 0; i < KeyaSteerSettingsCommandMessagePayloadLength; i++)
            {
                this.BinaryData[PayloadStartIndex + i] = 0xFF;
            }
            // Each int is four bytes in the machine's byte order, filling [16..19], [20..23] and
            // [24..27]. A center of -1 goes out as four 0xFF bytes.
            Array.Copy(BitConverter.GetBytes(this.EncoderRawCountCenter), 0, this.BinaryData, 16, 4);
            Array.Copy(BitConverter.GetBytes(this.EncoderRawCountMin), 0, this.BinaryData, 20, 4);
            Array.Copy(BitConverter.GetBytes(this.EncoderRawCountMax), 0, this.BinaryData, 24, 4);

            this.UpdateCrc24();
        }

        #endregion Methods
    }
}
