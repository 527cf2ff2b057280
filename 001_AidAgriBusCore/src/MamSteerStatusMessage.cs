/*
 * Decodes a steering status frame carried as CAN data into typed fields. OverWriteWith checks the
 * incoming message, copies its first 29 bytes into this buffer and then calls
 * UpdateFromBinaryData, which reads bytes 18 to 24. The button edge values depend on the state
 * left by the previous decode, so an instance must be fed frames in arrival order for the edges to
 * mean anything.
 */
using System;

using Aid.Utility;

namespace Aid.AgriBusCore
{
    public class MamSteerStatusMessage : CanDataMessage
    {
        public const byte MinControlType = 0;
        public const byte MaxControlType = 6;
        public const byte MinSensitivity = 1;
        public const byte MaxSensitivity = 5;

        private const int MamCanId = 0xF8F5F6;
        private const int MamCanDataLength = 8;
        private byte _ControlType;
        private byte _Sensitivity;

        #region Properties
        public bool ResetSW { get; private set; }

        public bool Activated { get; private set; }

        public byte ControlType
        {
            get => _ControlType;
            private set
            {
                // The raw byte goes through Calc.TrimValue with the MinControlType and
                // MaxControlType bounds before it is stored; Sensitivity below does the same with
                // its own bounds.
                _ControlType = Calc.TrimValue(value, MinControlType, MaxControlType);
            }
        }

        public byte Sensitivity
        {
            get => _Sensitivity;
            private set
            {
                _Sensitivity = Calc.TrimValue(value, MinSensitivity, MaxSensitivity);
            }
        }

        public short SteerAngle { get; private set; }

        public byte ButtonState { get; private set; }

        public byte LastButtonState { get; private set; }

        public byte ButtonStatePushEdge { get; private set; }

        public byte ButtonStateReleaseEdge { get; private set; }
        #endregion Properties

        public MamSteerStatusMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) 
            : base(MamCanId, true, MamCanDataLength, messageFunction, dstAddress, srcAddress)
        {
            TimeoutTimeMs = 2000;
        }

        public override void UpdateFromBinaryData()
        {
            base.UpdateFromBinaryData();

            ResetSW = BinaryData[18] == 0x01;
            Activated = BinaryData[19] == 0x00;
            ControlType = BinaryData[20];
            Sensitivity = BinaryData[21];
            // Big-endian signed pair: bytes 0xFF and 0x38 give 0xFF38, which the short cast reads
            // as -200.
            SteerAngle = (short)((BinaryData[22] << 8) | BinaryData[23]);
            // The previous state has to be saved before ButtonState is overwritten; if these two
            // lines were swapped, both edge masks would always come out zero.
            LastButtonState = ButtonState;
            ButtonState = BinaryData[24];
            // The push edge keeps bits that changed and are now set, and the release edge keeps
            // bits that changed and are now clear: last 0101 and new 0110 give a change of 0011, a
            // push of 0010 and a release of 0001.
            ButtonStatePushEdge = (byte)((LastButtonState ^ ButtonState) & (ButtonState));
            ButtonStateReleaseEdge = (byte)((LastButtonState ^ ButtonState) & ~(ButtonState));
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.CanData) throw new ArgumentException();

            const int MamPayloadLength = 14;
            const int MamBinarySize = 29;
            if (msg.PayloadLength != MamPayloadLength) throw new ArgumentException();

            for (int i = 0; i < MamBinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }

    }
}
