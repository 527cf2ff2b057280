/*
 * A fixed CAN command: extended ID 0x04625101 with 8 data bytes, sent from Navi to Can2.
 * UpdateBinaryData writes the CAN header through the base, then sets the data to 0x31 followed by
 * seven 0xFF at CanDataStartIndex and refreshes the CRC. The constructor encodes once, so a new
 * instance is ready to send.
 */
namespace Aid.AgriBusCore
{
    public class HxgnClearAlarmsMessage : CanDataMessage
    {
        private const int HxgnCanId = 0x0462_5101;
        private const int HxgnCanDataLength = 8;

        public HxgnClearAlarmsMessage()
            : base(HxgnClearAlarmsMessage.HxgnCanId, true, HxgnClearAlarmsMessage.HxgnCanDataLength, MessageFunctionEnum.Command, AddressEnum.Can2, AddressEnum.Navi)
        {
            UpdateBinaryData();
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            BinaryData[CanDataStartIndex + 0] = 0x31;
            BinaryData[CanDataStartIndex + 1] = 0xFF;
            BinaryData[CanDataStartIndex + 2] = 0xFF;
            BinaryData[CanDataStartIndex + 3] = 0xFF;
            BinaryData[CanDataStartIndex + 4] = 0xFF;
            BinaryData[CanDataStartIndex + 5] = 0xFF;
            BinaryData[CanDataStartIndex + 6] = 0xFF;
            BinaryData[CanDataStartIndex + 7] = 0xFF;

            UpdateCrc24();
        }
    }
}
