/*
 * Decodes a fixed-layout status message into machine values and four process data records.
 * OverWriteWith validates the type and payload length, copies all 96 bytes and calls
 * UpdateFromBinaryData. UpdateBinaryData is overridden with an empty body, so assigning the public
 * fields never changes BinaryData.
 */
using System;

namespace Aid.AgriBusCore
{
  public class SarInfoMessage : AgriBusMessage
  {
        public const byte SarMessagePayloadLength = 81;
        public const int BinarySize = 96;

        /// <summary>
        /// Holds one decoded process data record; the struct is stored by value in ProcessDataArray
        /// and updated in place through the array index.
        /// </summary>
        public struct ProcessData
        {
            public byte Command { get; set; }
            public ushort ElementNumber { get; set; }
            public ushort DDIdentifier { get; set; }
            public uint Value { get; set; }
        }
        public ulong TecuNameRaw;
        public ushort WheelBasedSpeed;
        public uint WheelBasedDistance;
        public byte ImplOperatingState;
        public byte KeySwState { get; set; }
        public byte MachineDir;
        public ushort EngineSpeed;
        public byte HitchPosition;
        public ushort PtoSpeed;
        public byte PtoEngagement;
        public ushort MachineSelectedSpeed;
        public ulong ImplNameRaw;
        public ProcessData[] ProcessDataArray = new ProcessData[4];

        public SarInfoMessage() : this(MessageFunctionEnum.Value, AddressEnum.Navi, AddressEnum.Sar) { }
        public SarInfoMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress) : base(BinarySize,
      MessageTypeEnum.SarInfo, messageFunction, dstAddress, srcAddress)
    {
      PayloadLength = SarMessagePayloadLength;
    }

    public override void UpdateBinaryData()
    {
    }


    public override void UpdateFromBinaryData()
    {
      base.UpdateFromBinaryData();

      // Multi-byte values are read with BitConverter, so they follow the host byte order; the
      // fields run contiguously from byte 12 to byte 44.
      TecuNameRaw = BitConverter.ToUInt64(BinaryData, 12);
      WheelBasedSpeed = BitConverter.ToUInt16(BinaryData, 20);
      WheelBasedDistance = BitConverter.ToUInt32(BinaryData, 22);
      ImplOperatingState = BinaryData[26];
      KeySwState = BinaryData[27];
      MachineDir = BinaryData[28];
      EngineSpeed = BitConverter.ToUInt16(BinaryData, 29);
      HitchPosition = BinaryData[31];
      PtoSpeed = BitConverter.ToUInt16(BinaryData, 32);
      PtoEngagement = BinaryData[34];
      MachineSelectedSpeed = BitConverter.ToUInt16(BinaryData, 35);
      ImplNameRaw = BitConverter.ToUInt64(BinaryData, 37);

      // Four 12-byte records start at 45, 57, 69 and 81. Within each, Command is at +0,
      // ElementNumber at +2, DDIdentifier at +4 and Value at +8, so the last record ends at byte
      // 92, inside the 96-byte buffer.
      int index = 45;
      for (int i = 0; i < 4; i++)
      {
        ProcessDataArray[i].Command = BinaryData[index];
        ProcessDataArray[i].ElementNumber = BitConverter.ToUInt16(BinaryData, index + 2);
        ProcessDataArray[i].DDIdentifier = BitConverter.ToUInt16(BinaryData, index + 4);
        ProcessDataArray[i].Value = BitConverter.ToUInt32(BinaryData, index + 8);
        index += 12;
      }
    }

        public override void OverWriteWith(AgriBusMessage msg)
        {
            if (msg.MessageType != MessageTypeEnum.SarInfo) throw new ArgumentException();
            if (msg.PayloadLength != SarMessagePayloadLength) throw new ArgumentException();

            for (int i = 0; i < BinarySize; i++)
            {
                BinaryData[i] = msg.BinaryData[i];
            }

            UpdateFromBinaryData();
        }

    }
}
