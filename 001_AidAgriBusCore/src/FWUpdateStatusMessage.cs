/*
 * Decodes the one-byte firmware-update status that a device reports. UpdateFromBinaryData decodes
 * the base fields, then casts payload byte 0 to StatusEnum. OverWriteWith checks the type and the
 * one-byte length before copying and decoding. Encoding writes nothing.
 */
using System;

namespace Aid.AgriBusCore
{
    public class FWUpdateStatusMessage : AgriBusMessage
    {
        /// <summary>
        /// Members are numbered from 0 in order, so a status byte of 4 decodes as Abort and 8 as
        /// ModeError.
        /// </summary>
        public enum StatusEnum
        {
            WaitReady,
            WaitRequest,
            DataTransfer,
            DataTransferFinished,
            Abort,
            BootloaderDeploy,
            Complete,
            WaitReboot,
            ModeError
        }
        #region -- constant --
        public const int FWUpdateStatusPayloadLength = 1;
        public const int BinarySize = HeaderLength + FWUpdateStatusPayloadLength + CrcLength;
        #endregion

        #region ---------- Properties -----------
        public StatusEnum Status { get; set; }
        #endregion

		#region ----------- Methods -------------
        public FWUpdateStatusMessage() : this(MessageFunctionEnum.Command, AddressEnum.FirmwareUpdate, AddressEnum.Navi)
        {
        }

		public FWUpdateStatusMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
			: base(FWUpdateStatusMessage.BinarySize, MessageTypeEnum.FWUpdateStatus, messageFunction, dstAddress, srcAddress)
		{
			PayloadLength = FWUpdateStatusPayloadLength;
		}

		public override void UpdateBinaryData()
		{
			// NOP
		}

		public override void UpdateFromBinaryData()
		{
			base.UpdateFromBinaryData();
            try
            {
                // Casting a byte to an enum does not throw in C#. A byte above 8 leaves Status
                // holding a value with no named member, so compare it against named members rather
                // than assuming one matches.
                Status = (StatusEnum)BinaryData[PayloadStartIndex + 0];
            }
            catch
            {
            }
        }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.FWUpdateStatus)
            {
                throw new ArgumentException();
            }

            if (msg.PayloadLength != FWUpdateStatusPayloadLength)
            {
                throw new ArgumentException();
            }

            for (int i = 0; i < FWUpdateStatusMessage.BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }
            UpdateFromBinaryData();
        }
        #endregion
    }
}
