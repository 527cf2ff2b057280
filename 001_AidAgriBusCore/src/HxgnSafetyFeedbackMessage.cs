/*
 * Decodes an eight-byte CAN feedback frame into a single 64-bit alarm word. OverWriteWith checks
 * the message type and payload length, copies the raw bytes and then calls UpdateFromBinaryData.
 * That method runs the base decode first and then assembles AlarmCode from the data bytes.
 */
using System;
using Aid.Geometry;

namespace Aid.AgriBusCore
{
    public class HxgnSafetyFeedbackMessage : CanDataMessage
    {
        /// <summary>
        /// Apart from None, every value is a single bit, so AlarmCode can carry several alarms at
        /// once and each one is tested by masking.
        /// </summary>
        public enum AlarmCodeEnum : ulong
        {
            None = 0,
            MissingControlMessage = 1,
            ActuatorOverride = 4,
            NotReceivingReferencesForTrajectoryController = 0x20,
            NotGettingReadingFromPwmEncoder = 0x80,
            DriftAlarm = 0x200,
            WithoutExternalPowerSupply = 0x4000,
            ImuNotWorking = 0x8000,
        }

        private const int HxgnCanId = 0xB0151;
        private const int HxgnCanDataLength = 0x08;

        public HxgnSafetyFeedbackMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(HxgnCanId, true, HxgnCanDataLength, messageFunction, dstAddress, srcAddress)
        {
            // Sets the base class timeout to 2000 ms for this message.
            this.TimeoutTimeMs = 2000;
        }
        public ulong AlarmCode { get; private set; }

        #region Methods

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();
            // All eight data bytes, [18] to [25], form the word low byte first. For example,
            // [18]=0x01 and [19]=0x02 give 0x201, which holds the MissingControlMessage and
            // DriftAlarm bits.
            this.AlarmCode = BinaryData[18] |
                            ((ulong)BinaryData[19] << 8) |
                            ((ulong)BinaryData[20] << 16) |
                            ((ulong)BinaryData[21] << 24) |
                            ((ulong)BinaryData[22] << 32) |
                            ((ulong)BinaryData[23] << 40) |
                            ((ulong)BinaryData[24] << 48) |
                            ((ulong)BinaryData[25] << 56);
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.CanData)
            {
                throw new System.ArgumentException();
            }
            if (msg.PayloadLength != CanPayloadLength)
            {
                throw new System.ArgumentException();
            }

            for (var i = 0; i < BinarySize; i++)
            {
                this.BinaryData[i] = msg.BinaryData[i];
            }
            this.UpdateFromBinaryData();
        }

        #endregion Methods
    }
}
