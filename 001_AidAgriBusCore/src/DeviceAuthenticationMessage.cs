/*
 * Carries 16 bytes of authentication data. Encoding XORs each stored byte with the matching
 * character of AuthKey, writes the results in reverse order into the payload, then updates the
 * CRC. Decoding copies the 16 payload bytes into AuthenticationData as they are. OverWriteWith
 * checks type and length before copying a received buffer and decoding it.
 */
using System;

namespace Aid.AgriBusCore
{
    public class DeviceAuthenticationMessage : AgriBusMessage
    {
        public const byte DeviceAuthenticationMessagePayloadLength = 16;
        public const int BinarySize = HeaderLength + DeviceAuthenticationMessagePayloadLength + CrcLength;
        private const string AuthKey = "PLACEHOLDER_KEY0";

        /// <summary>
        /// In this class the array is filled only by UpdateFromBinaryData and read only by
        /// UpdateBinaryData.
        /// </summary>
        private byte[] AuthenticationData = new byte[DeviceAuthenticationMessagePayloadLength];

        #region -- Public Methods --
        public DeviceAuthenticationMessage()
            : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.GPlus)
        {
        }

        public DeviceAuthenticationMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(DeviceAuthenticationMessage.BinarySize, MessageTypeEnum.DeviceAuthentication, messageFunction, dstAddress, srcAddress)
        {
            this.PayloadLength = DeviceAuthenticationMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            char[] data = AuthKey.ToCharArray();

            for (int i = 0; i < this.AuthenticationData.Length; i++)
            {
                // Byte i lands at payload offset 15 - i, so byte 0 goes to the last payload
                // position. XOR of a byte with a char yields an int, and the Byte cast keeps its
                // low 8 bits.
                this.BinaryData[PayloadStartIndex + (AuthenticationData.Length - i - 1)] = (Byte)(this.AuthenticationData[i] ^ data[i]);
            }

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            for (int i = 0; i < this.AuthenticationData.Length; i++)
            {
                // Bytes are read in payload order without reversing or XOR, so the result is not
                // the inverse of what UpdateBinaryData writes.
                this.AuthenticationData[i] = this.BinaryData[PayloadStartIndex + i];
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.DeviceAuthentication)
            {
                throw new System.ArgumentException();
            }

            if (msg.PayloadLength != DeviceAuthenticationMessage.DeviceAuthenticationMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }
            for (int i = 0; i < DeviceAuthenticationMessage.BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }
        #endregion
    }
}
