/*
 * Decodes device identity text sent by the GPlus unit: serial number, bootloader and firmware
 * versions, IMSI and IMEI, stored as fixed-width ASCII fields one after another. Two payload sizes
 * are accepted. The full form is 71 bytes; the short form is 17 bytes holding only the serial
 * number, and then the other strings are set to empty. OverWriteWith checks type and size, copies
 * the buffer and decodes it. Encoding writes only the base fields and the CRC.
 */
using System;

namespace Aid.AgriBusCore
{
    public class GPlusDeviceInfoValueMessage : AgriBusMessage
    {
        public const string BootloaderMode = "BBBBB";
        public const int SerialNumberLength = 17;
        public const int BootLoaderVersionLength = 12;
        public const int FirmwareVersionLength = 12;
        public const int ImsiLength = 15;
        public const int ImeiLength = 15;
        /// <summary>
        /// The full payload is 17 + 12 + 12 + 15 + 15 = 71 bytes. BinarySize is sized for this full
        /// layout, even when the 17-byte form is received.
        /// </summary>
        public const int ConnectionValueMessagePayloadLength = SerialNumberLength + BootLoaderVersionLength + FirmwareVersionLength + ImsiLength + ImeiLength;
        public const int PreviousVersionConnectionValueMessagePayloadLength = SerialNumberLength;
        public const int BinarySize = HeaderLength + ConnectionValueMessagePayloadLength + CrcLength;

        #region -- Properties --
        public String SerialNumber { get; private set; }
        public String BootLoaderVersion { get; private set; }
        public String FirmwareVersion { get; private set; }
        public String Imsi { get; private set; }
        public String Imei { get; private set; }
        /// <summary>
        /// This is true only when the trimmed firmware text equals BootloaderMode exactly. It is
        /// false before any decode (the text is null) and after a 17-byte payload (the text is
        /// empty).
        /// </summary>
        public Boolean IsInBootloaderMode { get { return FirmwareVersion == BootloaderMode; } }
        #endregion

        #region -- Public Methods --
        public GPlusDeviceInfoValueMessage()
            : this(MessageFunctionEnum.Value, AddressEnum.GPlus, AddressEnum.Navi)
        {
        }

        public GPlusDeviceInfoValueMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(GPlusDeviceInfoValueMessage.BinarySize, MessageTypeEnum.GPlusDeviceInfo, messageFunction, dstAddress, srcAddress)
        {
            PayloadLength = ConnectionValueMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            UpdateCrc24();
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            // Exceptions are swallowed, so strings set before a failure keep their new values.
            try
            {
                // The serial number is not trimmed, so trailing NUL bytes stay in the string.
                // ASCII decoding turns bytes above 0x7F into '?'.
                SerialNumber = System.Text.Encoding.ASCII.GetString(BinaryData, PayloadStartIndex, SerialNumberLength);
                // The branch depends on PayloadLength as it stands when decoding. Field offsets
                // relative to PayloadStartIndex are: bootloader at 17, firmware at 29, IMSI at 41,
                // IMEI at 56. Each has its trailing NULs removed.
                if (PayloadLength == ConnectionValueMessagePayloadLength)
                {
                    BootLoaderVersion = System.Text.Encoding.ASCII.GetString(BinaryData, PayloadStartIndex + SerialNumberLength, BootLoaderVersionLength).TrimEnd('\0');
                    FirmwareVersion = System.Text.Encoding.ASCII.GetString(BinaryData, PayloadStartIndex + SerialNumberLength + BootLoaderVersionLength, FirmwareVersionLength).TrimEnd('\0');
                    Imsi = System.Text.Encoding.ASCII.GetString(BinaryData, PayloadStartIndex + SerialNumberLength + BootLoaderVersionLength + FirmwareVersionLength, ImsiLength).TrimEnd('\0');
                    Imei = System.Text.Encoding.ASCII.GetString(BinaryData, PayloadStartIndex + SerialNumberLength + BootLoaderVersionLength + FirmwareVersionLength + ImsiLength, ImeiLength).TrimEnd('\0');
                }
                else
                {
                    BootLoaderVersion = string.Empty;
                    FirmwareVersion = string.Empty;
                    Imsi = string.Empty;
                    Imei = string.Empty;
                }
            }
            catch (System.Exception e)
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.GPlusDeviceInfo)
            {
                throw new System.ArgumentException();
            }

            if (msg.PayloadLength != ConnectionValueMessagePayloadLength && msg.PayloadLength != PreviousVersionConnectionValueMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            // BinarySize bytes are copied even for the 17-byte form, so msg.BinaryData must be at
            // least BinarySize long.
            for(int i=0; i<GPlusDeviceInfoValueMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
