/*
 * Encodes an outgoing steering settings command that holds encoder center, minimum and maximum
 * positions. Callers set the three properties and then call UpdateBinaryData. That method writes
 * the base header, pads the payload, places each value at a fixed offset and finishes with the
 * CRC.
 */
using System;
using System.Text;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class HxgnSteerSettingsCommandMessage : AgriBusMessage
    {
        #region Constants

        public const byte HxgnSteerSettingsCommandMessagePayloadLength = 24;
        public const int BinarySize = HeaderLength + HxgnSteerSettingsCommandMessagePayloadLength + CrcLength;

        // 現状600wheel angele→120deg
        public const float EncoderToSteeringAngleRatio = 0.2f; // 0.2deg/pulse

        #endregion Constants

        #region Constructors

        public HxgnSteerSettingsCommandMessage()
            :this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }
        public HxgnSteerSettingsCommandMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.HxgnSteerSettingsCommand, MessageFunctionEnum.Command, dstAddress, srcAddress)
        {
            this.PayloadLength = HxgnSteerSettingsCommandMessagePayloadLength;
        }

        #endregion Constructors

        #region Properties

        public ushort EncoderCenterPosition { get; set; }
        public ushort EncoderPositionMin { get; set; }
        public ushort EncoderPositionMax { get; set; }

        #endregion Properties

        #region Methods

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            // Padding runs first so that every payload byte not overwritten below, such as [18]
            // and [19], goes out as 0xFF.
            for (int i = 0; i < HxgnSteerSettingsCommandMessagePayloadLength; i++)
            {
                this.BinaryData[PayloadStartIndex + i] = 0xFF;
            }

            // BitConverter gives each ushort as two bytes in the machine's byte order. Center,
            // minimum and maximum land in [16..17], [20..21] and [24..25].
            Array.Copy(BitConverter.GetBytes(this.EncoderCenterPosition), 0, this.BinaryData, 16, 2);
            Array.Copy(BitConverter.GetBytes(this.EncoderPositionMin), 0, this.BinaryData, 20, 2);
            Array.Copy(BitConverter.GetBytes(this.EncoderPositionMax), 0, this.BinaryData, 24, 2);

            // The CRC is computed after all payload writes so that it covers them.
            this.UpdateCrc24();
        }

        #endregion Methods
    }
}
