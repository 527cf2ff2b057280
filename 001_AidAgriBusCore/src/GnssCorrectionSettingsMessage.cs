/*
 * Carries settings for a GNSS correction service: data source, two flags, host, port, path, user
 * name and password. Each string sits in a fixed-width ASCII field after a 6-byte lead block, and
 * the port is little-endian. UpdateBinaryData writes everything and the CRC, and
 * UpdateFromBinaryData reads it back and trims the padding. OverWriteWith checks type and payload
 * length, copies the buffer and decodes it.
 */
using System;
using Aid.AgriBusNavi;

namespace Aid.AgriBusCore
{
    public class GnssCorrectionSettingsMessage : AgriBusMessage
    {
        public const int HostLength = 80;
        public const int PortLength = sizeof(UInt16);
        public const int PathLength = 40;
        public const int UserNameLength = 20;
        public const int PasswordLength = 20;

        /// <summary>
        /// Field positions are absolute in BinaryData. Host sits at payload offset 6, port at 86,
        /// path at 88, user name at 128 and password at 148, ending at offset 167 of the 168-byte
        /// payload.
        /// </summary>
        public const int HostStartIndex = PayloadStartIndex + 6;
        public const int PortStartIndex = HostStartIndex + HostLength;
        public const int PathStartIndex = PortStartIndex + PortLength;
        public const int UserNameStartIndex = PathStartIndex + PathLength;
        public const int PasswordStartIndex = UserNameStartIndex + UserNameLength;

        /// <summary>
        /// The trailing 6 is the lead block before Host. Payload offsets 2 to 5 are not written by
        /// this class.
        /// </summary>
        public const int GnssCorrectionServiceSettingsValueMessagePayloadLength = HostLength + PortLength + PathLength + UserNameLength + PasswordLength + 6;
        public const int BinarySize = HeaderLength + GnssCorrectionServiceSettingsValueMessagePayloadLength + CrcLength;

        #region -- Properties --
        public GnssCorrectionDataSourceEnum DataSource { get; set; }
        public string Host { get; set; }
        public string Path { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public UInt16 Port { get; set; }
        public bool SendGga { get; set; }
        public bool EGCast { get; set; }
        #endregion

        #region -- Public Methods --
        public GnssCorrectionSettingsMessage(MessageFunctionEnum function)
            : this(function, AddressEnum.NtripSettings, AddressEnum.Navi)
        {
        }

        /// <summary>
        /// These trailing characters are stripped before each string field is written and after it
        /// is read.
        /// </summary>
        private char[] TrimChars { get; } = new char[2] { '\x00', ' ' };

        public GnssCorrectionSettingsMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(GnssCorrectionSettingsMessage.BinarySize, MessageTypeEnum.GnssCorrectionServiceSettings, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = GnssCorrectionServiceSettingsValueMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            BinaryData[PayloadStartIndex + 0] = (byte)DataSource;
            // Byte 1 packs the flags: bit 0 is SendGga and bit 7 is EGCast, so both on gives 0x81.
            BinaryData[PayloadStartIndex + 1] = (byte)((SendGga ? 0x01 : 0x00) | ((EGCast) ? 0x80 : 0x00));

            // Port 2101 (0x0835) is written as 35 08.
            BinaryData[PortStartIndex] = (byte)((Port >> 0) & 0xFF);
            BinaryData[PortStartIndex+1] = (byte)((Port >> 8) & 0xFF);

            WriteStringData(Host, HostStartIndex, HostLength);
            WriteStringData(Path, PathStartIndex, PathLength);
            WriteStringData(UserName, UserNameStartIndex, UserNameLength);
            WriteStringData(Password, PasswordStartIndex, PasswordLength);

            UpdateCrc24();
        }

        /// <summary>
        /// Null or empty input fills the field with zeros. Otherwise trailing NULs and spaces are
        /// trimmed and the text is ASCII-encoded, with other characters becoming '?'. It is then
        /// cut to the field length and zero-padded. For example, "abc" in a 20-byte field gives 3
        /// bytes then 17 zeros, and an 85-character host keeps only its first 80.
        /// </summary>
        private void WriteStringData(string s, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(s))
            {
                for(int i = 0; i<length; i++)
                {
                    BinaryData[startIndex + i] = 0x00;
                }
                return;
            }

            var asciiBytes = System.Text.Encoding.ASCII.GetBytes(s.TrimEnd(TrimChars));

            for (int i = 0; i < length; i++)
            {
                // Writing stops at the end of BinaryData rather than going past it.
                if (BinaryData.Length <= startIndex + i)
                {
                    break;
                }

                if (i < asciiBytes.Length)
                {
                    BinaryData[startIndex + i] = asciiBytes[i];
                }
                else
                {
                    BinaryData[startIndex + i] = 0x00;
                }
            }
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // Any exception is swallowed, leaving fields read before it updated and the rest
            // unchanged.
            try
            {
                DataSource = (GnssCorrectionDataSourceEnum)BinaryData[PayloadStartIndex + 0];
                SendGga = (BinaryData[PayloadStartIndex + 1] & 0x01) != 0;
                EGCast = (BinaryData[PayloadStartIndex + 1] & 0x80) != 0;
                Port = (UInt16)(BinaryData[PortStartIndex] | (BinaryData[PortStartIndex + 1] << 8));
                // Reading trims trailing NULs and spaces, so a value that ended in spaces comes
                // back without them.
                Host = System.Text.Encoding.ASCII.GetString(BinaryData, HostStartIndex, HostLength).TrimEnd(TrimChars);
                Path = System.Text.Encoding.ASCII.GetString(BinaryData, PathStartIndex, PathLength).TrimEnd(TrimChars);
                UserName = System.Text.Encoding.ASCII.GetString(BinaryData, UserNameStartIndex, UserNameLength).TrimEnd(TrimChars);
                Password = System.Text.Encoding.ASCII.GetString(BinaryData, PasswordStartIndex, PasswordLength).TrimEnd(TrimChars);
            }
            catch (System.Exception e)
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.GnssCorrectionServiceSettings)
            {
                throw new System.ArgumentException();
            }

            if (msg.PayloadLength != GnssCorrectionServiceSettingsValueMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (int i = 0; i < GnssCorrectionSettingsMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
