using System;

namespace Aid.AgriBusCore
{
    /// <summary>
    /// Sets the NMEA output of the device's serial port: its baud rate, the interval between
    /// sentences in ms, and which sentences are sent. The payload is the baud rate (4 bytes) and
    /// the interval (2 bytes), little-endian, then one byte of flags: GGA, VTG, GSA, GST, RMC and
    /// ZDA from bit 0. By default nothing is sent.
    /// </summary>
    public class NmeaOutputSettingsMessage : AgriBusMessage
    {
        public const int NmeaOutputSettingsMessagePayloadLength = 7;
        public const int BinarySize = HeaderLength + NmeaOutputSettingsMessagePayloadLength + CrcLength;

        public uint Baudrate { get; set; }

        public ushort MessageRate { get; set; }

        public bool OutputGGA { get; set; }

        public bool OutputVTG { get; set; }

        public bool OutputGSA { get; set; }

        public bool OutputGST { get; set; }

        public bool OutputRMC { get; set; }

        public bool OutputZDA { get; set; }

        public NmeaOutputSettingsMessage(MessageFunctionEnum messageFunction)
            : base(BinarySize, MessageTypeEnum.SerialSetting, messageFunction, AddressEnum.GPlus, AddressEnum.Navi)
        {
            PayloadLength = NmeaOutputSettingsMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            BitConverter.GetBytes(Baudrate).CopyTo(BinaryData, PayloadStartIndex);
            BitConverter.GetBytes(MessageRate).CopyTo(BinaryData, PayloadStartIndex + 4);
            BinaryData[PayloadStartIndex + 6] = (byte)(
                (OutputGGA ? 0x01 : 0) |
                (OutputVTG ? 0x02 : 0) |
                (OutputGSA ? 0x04 : 0) |
                (OutputGST ? 0x08 : 0) |
                (OutputRMC ? 0x10 : 0) |
                (OutputZDA ? 0x20 : 0));

            UpdateCrc24();
        }
    }
}
