/*
 * Decodes a steering status message into encoder positions, limits, a command position, settings
 * flags and a steering angle. OverWriteWith checks the type and payload length, copies the raw
 * bytes into this instance and calls UpdateFromBinaryData. That method runs the base decode first
 * and then reads each field from a fixed offset. The angle is derived from the raw and center
 * positions once both have been read.
 */
using System;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class HxgnSteerStatusMessage : AgriBusMessage
    {
        #region Constants

        public const byte HxgnSteerStatusMessagePayloadLength = 22;
        public const int BinarySize = HeaderLength + HxgnSteerStatusMessagePayloadLength + CrcLength;

        // 現状600wheel angele→120deg
        public const float EncoderToSteeringAngleRatio = 0.2f; // 0.2deg/pulse

        #endregion Constants

        #region Constructors

        public HxgnSteerStatusMessage()
            :this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }
        public HxgnSteerStatusMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.HxgnSteerStatus, MessageFunctionEnum.Value, dstAddress, srcAddress)
        {
            this.PayloadLength = HxgnSteerStatusMessagePayloadLength;
            // Sets the base class timeout to 2000 ms for this message.
            this.TimeoutTimeMs = 2000;
        }

        #endregion Constructors

        #region Properties

        public byte EncoderPositionFeedbackEnabled { get; private set; }
        public byte ControlStatus { get; private set; }
        public ushort EncoderRawPosition { get; private set; }
        public ushort EncoderDriftEstimated { get; private set; }
        public ushort EstimatedWheelPosition { get; private set; }
        public ushort EncoderCenterPosition { get; private set; }
        public ushort EncoderPositionLimit { get; private set; }
        public ushort EncoderPositionMin { get; private set; }
        public ushort EncoderPositionMax { get; private set; }
        public ushort EncoderCommandPosition { get; private set; }
        public bool EncoderSettingsAcceptable { get; private set; }
        public bool EncoderSettingsEnabled { get; private set; }
        public float CurrentSteeringAndle { get; private set; }

        #endregion Properties

        #region Methods

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            this.EncoderPositionFeedbackEnabled = this.BinaryData[12];
            this.ControlStatus = this.BinaryData[13];
            // Bytes [14] through [29] hold eight ushorts, each low byte first, so [14]=0xE8 and
            // [15]=0x03 give 1000.
            this.EncoderRawPosition = (ushort)(this.BinaryData[14] | (this.BinaryData[15] << 8));
            this.EncoderDriftEstimated = (ushort)(this.BinaryData[16] | (this.BinaryData[17] << 8));
            this.EstimatedWheelPosition = (ushort)(this.BinaryData[18] | (this.BinaryData[19] << 8));
            this.EncoderCenterPosition = (ushort)(this.BinaryData[20] | (this.BinaryData[21] << 8));
            this.EncoderPositionLimit = (ushort)(this.BinaryData[22] | (this.BinaryData[23] << 8));
            this.EncoderPositionMin = (ushort)(this.BinaryData[24] | (this.BinaryData[25] << 8));
            this.EncoderPositionMax = (ushort)(this.BinaryData[26] | (this.BinaryData[27] << 8));
            this.EncoderCommandPosition = (ushort)(this.BinaryData[28] | (this.BinaryData[29] << 8));
            var encoderSettingStatus = this.BinaryData[30];
            // Bits 0-1 and bits 2-3 of [30] are two-bit fields, and each flag is true only when
            // its field equals exactly 1. So 0x05 sets both flags, while 0x06 gives Acceptable
            // false (field value 2) and Enabled true.
            this.EncoderSettingsAcceptable = (encoderSettingStatus & 0x03) == 1 ? true : false;
            this.EncoderSettingsEnabled = ((encoderSettingStatus >> 2) & 0x03) == 1 ? true : false;

            // Subtracting two ushorts yields an int, so a position below center gives a negative
            // difference instead of wrapping.
            var diffFromCenter = (this.EncoderRawPosition - this.EncoderCenterPosition);
            // The sign is inverted and the difference is scaled by 0.2 per count. Raw 1100 with
            // center 1000 gives -20, and raw 900 gives 20.
            this.CurrentSteeringAndle = (-1) * diffFromCenter * EncoderToSteeringAngleRatio;
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // Both checks throw ArgumentException before anything is copied, which leaves this
            // instance unchanged.
            if (msg.MessageType != MessageTypeEnum.HxgnSteerStatus)
            {
                throw new System.ArgumentException();
            }
            if(msg.PayloadLength != HxgnSteerStatusMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for(var i = 0; i < HxgnSteerStatusMessage.BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
