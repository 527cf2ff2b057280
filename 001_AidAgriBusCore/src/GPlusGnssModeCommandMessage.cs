/*
 * Builds the command that selects the GNSS mode. UpdateBinaryData writes the chosen mode as one
 * byte at payload offset 1 of the 12-byte payload, then the CRC; it does not write the other
 * payload bytes, including byte 0. Decoding reads only the base fields, so GnssMode is not
 * restored from a received buffer. OverWriteWith checks type and length before copying.
 */
namespace Aid.AgriBusCore
{
    public class GPlusGnssModeCommandMessage : AgriBusMessage
    {
        /// <summary>
        /// Each mode is sent as its byte value: SingleGnss 0, GPlusDual 1, GPlusMBL 2.
        /// </summary>
        public enum GnssModeEnum
        {
            SingleGnss,
            GPlusDual,
            GPlusMBL
        }
        #region -- constant --
        public const int GPlusModeCommandMessagePayloadLength = 12;
        public const int BinarySize = HeaderLength + GPlusModeCommandMessagePayloadLength + CrcLength;
        #endregion

        #region ---------- Properties -----------
        public GnssModeEnum GnssMode { get; set; }
        #endregion
        #region ----------- Methods -------------
        /// <summary>
        /// By default this is a Command sent from Navi to GPlus.
        /// </summary>
        public GPlusGnssModeCommandMessage() : this(MessageFunctionEnum.Command, AddressEnum.GPlus, AddressEnum.Navi)
        {
        }

        private char[] TrimChars { get; } = new char[2] { '\x00', ' ' };

        public GPlusGnssModeCommandMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(GPlusGnssModeCommandMessage.BinarySize, MessageTypeEnum.GPlusMode, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = GPlusModeCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            BinaryData[PayloadStartIndex + 1] = (byte)GnssMode;
            UpdateCrc24();
        }

        private void WriteStringData(string s, int startIndex, int length)
        {
            var asciiBytes = System.Text.Encoding.ASCII.GetBytes(s.TrimEnd(TrimChars));

            for (int i = 0; i < length; i++)
            {
                if (asciiBytes.Length <= i)
                {
                    break;
                }
                BinaryData[startIndex + i] = asciiBytes[i];
            }
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.GPlusMode)
            {
                throw new System.ArgumentException();
            }

            if (msg.PayloadLength != GPlusModeCommandMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for(int i =0; i<GPlusGnssModeCommandMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
