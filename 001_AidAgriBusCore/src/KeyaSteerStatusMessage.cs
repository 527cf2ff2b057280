/*
 * Decodes a steering status message into encoder raw counts, a control flag, a set of fault bits,
 * settings flags and a steering angle. OverWriteWith checks the type and payload length, copies
 * the raw bytes and calls UpdateFromBinaryData. That method runs the base decode first, reads each
 * field at a fixed offset, and finally derives the angle from the current and center counts.
 */
using System;
using Aid.Geometry;


namespace Aid.AgriBusCore
{
    public class KeyaSteerStatusMessage : AgriBusMessage
    {
        /// <summary>
        /// Each member is one bit of the 16-bit fault word, so several faults can be set together
        /// and each can be tested with HasFlag or a mask.
        /// </summary>
        [Flags]
        public enum FaultCodeEnum : ushort
        {
            ControlDisabled = 0x01, // 0
            OverVoltage = 0x02, // 1
            HwOverCurrentProtection = 0x04, // 2
            EepromError = 0x08, // 3
            LessVoltage = 0x10, // 4
            Brake = 0x20, // 5
            SwOverCurrentProtection = 0x40, // 6
            ControlModeFailure = 0x80, // 7
            WorkingModeFailure = 0x100, // 8
            SpeedLossProtection = 0x200, // 9
            TemperatureAlarm = 0x400, // 10
            HallError = 0x800, // 11
            Reserved = 0x1000, // 12
            Rs232cBreak = 0x2000, // 13
            CanBreak = 0x4000, // 14
            BlockingFor2seconds = 0x8000, // 15
        }

        #region Constants

        public const byte KeyaSteerStatusMessagePayloadLength = 48;
        public const int BinarySize = HeaderLength + KeyaSteerStatusMessagePayloadLength + CrcLength;

        public const double EncoderToSteeringAngleRatio = 0.002400000000000384;

        #endregion Constants

        #region Constructors

        public KeyaSteerStatusMessage()
            :this(AddressEnum.AutoDrive, AddressEnum.Navi)
        {
        }
        public KeyaSteerStatusMessage(AddressEnum dstAddress, AddressEnum srcAddress)
            : base(BinarySize, MessageTypeEnum.KeyaSteerStatus, MessageFunctionEnum.Value, dstAddress, srcAddress)
        {
            this.PayloadLength = KeyaSteerStatusMessagePayloadLength;
            // Sets the base class timeout to 2000 ms for this message.
            this.TimeoutTimeMs = 2000;

        }

        #endregion Constructors

        #region Properties

        public byte EncoderCountResponseEnabled { get; private set; }
        public bool ControlStatus { get; private set; }
        public int EncoderRawCountCurrent { get; private set; }
        public int EncoderRawCountCenter { get; private set; }
        public int EncoderRawCountLimit { get; private set; }
        public int EncoderRawCountMin { get; private set; }
        public int EncoderRawCountMax { get; private set; }
        public int EncoderRawCountTarget { get; private set; }
        public FaultCodeEnum FaultCode { get; private set; }
        public bool EncoderSettingsAcceptable { get; private set; }
        public bool EncoderSettingsEnabled { get; private set; }
        public double CurrentSteeringAndle { get; private set; }


        #endregion Properties

        #region Methods

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            this.EncoderCountResponseEnabled = this.BinaryData[12];
            // Any nonzero byte at [13] counts as true, not only 1.
            this.ControlStatus = this.BinaryData[13] == 0 ? false : true;
            // Each count is four bytes, low byte first. The top byte shifted by 24 sets the int's
            // sign bit, so bytes FF FF FF FF give -1 and bytes 10 27 00 00 give 10000.
            this.EncoderRawCountCurrent = this.BinaryData[14] | (this.BinaryData[15] << 8) | (this.BinaryData[16] << 16) | (this.BinaryData[17] << 24);
            this.EncoderRawCountCenter = this.BinaryData[18] | (this.BinaryData[19] << 8) | (this.BinaryData[20] << 16) | (this.BinaryData[21] << 24);
            this.EncoderRawCountLimit = this.BinaryData[22] | (this.BinaryData[23] << 8) | (this.BinaryData[24] << 16) | (this.BinaryData[25] << 24);
            this.EncoderRawCountMin = this.BinaryData[26] | (this.BinaryData[27] << 8) | (this.BinaryData[28] << 16) | (this.BinaryData[29] << 24);
            this.EncoderRawCountMax = this.BinaryData[30] | (this.BinaryData[31] << 8) | (this.BinaryData[32] << 16) | (this.BinaryData[33] << 24);
            this.EncoderRawCountTarget = this.BinaryData[34] | (this.BinaryData[35] << 8) | (this.BinaryData[36] << 16) | (this.BinaryData[37] << 24);
            // Two bytes, low byte first, become the flag set, so [38]=0x01 and [39]=0x40 give
            // ControlDisabled together with CanBreak.
            this.FaultCode = (FaultCodeEnum)(ushort)(this.BinaryData[38] | (this.BinaryData[39] << 8));
            var encoderSettingStatus = this.BinaryData[40];
            // Bits 0-1 and bits 2-3 of [40] are two-bit fields, and each flag is true only when
            // its field is exactly 1. So 0x05 sets both flags and 0x03 sets neither.
            this.EncoderSettingsAcceptable = (encoderSettingStatus & 0x03) == 1 ? true : false;
            this.EncoderSettingsEnabled = ((encoderSettingStatus >> 2) & 0x03) == 1 ? true : false;

            var diffFromCenter = (this.EncoderRawCountCurrent - this.EncoderRawCountCenter);
            // Unlike HxgnSteerStatusMessage, the sign is kept here. A current count of 6000 with a
            // center of 1000 gives 5000 counts, which scales to about 12.0.
            this.CurrentSteeringAndle = diffFromCenter * EncoderToSteeringAngleRatio;
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            // A mismatch throws ArgumentException before copying, so the previously decoded values
            // stay.
            if (msg.MessageType != MessageTypeEnum.KeyaSteerStatus)
            {
                throw new System.ArgumentException();
            }
            if(msg.PayloadLength != KeyaSteerStatusMessagePayloadLength)
            {
                throw new System.ArgumentException();
            }

            for(var i = 0; i < KeyaSteerStatusMessage.BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
