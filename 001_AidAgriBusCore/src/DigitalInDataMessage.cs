/*
 * Decodes digital-input readings. Payload byte 0 gives the channel count, capped at 8. Each
 * channel then takes a 6-byte slot, starting at payload offset 2, with its state and two 16-bit
 * total times. Data holds eight element objects created in the constructor and overwritten on each
 * decode; UpdateBinaryData leaves BinaryData untouched.
 */
using System;

namespace Aid.AgriBusCore
{
	public class DigitalInDataMessage : AgriBusMessage
	{
		public const byte DigitalInMessageMaxPayloadLength = 50;
		public const int BinarySize = HeaderLength + DigitalInMessageMaxPayloadLength + CrcLength;
		public const int MaxDigitalInChannels = 8;

		#region ---------- Properties -----------
		public int NumOfChannels { get; set; }
		public DigitalInDataElement[] Data { get; } = new DigitalInDataElement[MaxDigitalInChannels];
		#endregion
		#region ----------- Methods -------------
		public DigitalInDataMessage()
			: this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.DigitalIn)
		{
		}

		public DigitalInDataMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
			: base(DigitalInDataMessage.BinarySize, MessageTypeEnum.DigitalInData, messageFunction, dstAddress, srcAddress)
		{
			PayloadLength = DigitalInMessageMaxPayloadLength;
			TimeoutTimeMs = 2000;

			for (int i = 0; i < MaxDigitalInChannels; i++)
			{
				Data[i] = new DigitalInDataElement();
			}
		}

		public override void UpdateBinaryData()
		{
		}

		public override void UpdateFromBinaryData()
		{
			base.UpdateFromBinaryData();
			int num = BinaryData[PayloadStartIndex + 0];
			// A count of 12 is capped to 8. Elements past NumOfChannels keep whatever they held
			// from an earlier decode.
			num = (MaxDigitalInChannels < num) ? MaxDigitalInChannels : num;
			NumOfChannels = num;
			for (int i = 0; i < NumOfChannels; i++)
			{
				// Channel i starts at payload offset 2 + 6i. The last channel (i = 7) starts at
				// 44, and its high time ends at offset 49, the final byte of the 50-byte payload.
				// BitConverter reads both times in the platform's byte order.
				Data[i].State = BinaryData[PayloadStartIndex + 2 + (i * 6)];
				Data[i].LowTotalTime = BitConverter.ToUInt16(BinaryData, PayloadStartIndex + 2 + (i * 6) + 2);
				Data[i].HighTotalTime = BitConverter.ToUInt16(BinaryData, PayloadStartIndex + 2 + (i * 6) + 4);
			}
		}

		public override void OverWriteWith(AgriBusMessage msg)
		{
			if (msg.MessageType != MessageTypeEnum.DigitalInData)
			{
				throw new ArgumentException();
			}

			// Only the type is checked, not the payload length, before BinarySize bytes are
			// copied.
			for (int i = 0; i < DigitalInDataMessage.BinarySize; i++)
			{
				BinaryData[i] = msg.BinaryData[i];
			}
			UpdateFromBinaryData();
		}
        #endregion

        public class DigitalInDataElement
        {
            public Byte State { get; set; }
            public UInt16 LowTotalTime { get; set; }
            public UInt16 HighTotalTime { get; set; }
        }
	}
}
