/*
 * Builds an outgoing eight-byte CAN command frame that carries a 16-bit threshold, with fixed
 * source and destination addresses. The constructor stores the threshold and encodes it at once.
 * UpdateBinaryData fills every data byte and then refreshes the CRC.
 */
using Aid.Geometry;

namespace Aid.AgriBusCore
{
    public class HxgnOverrideGainMessage : CanDataMessage
    {
        private const int HxgnCanId = 0x4195101;
        private const int HxgnCanDataLength = 0x08;

        public HxgnOverrideGainMessage(ushort threshold)
            : base(HxgnCanId, true, HxgnCanDataLength, MessageFunctionEnum.Command, AddressEnum.Can2, AddressEnum.Navi)
        {
            this.OverrideThreshold = threshold;
            // Changing OverrideThreshold later does not re-encode it, so call UpdateBinaryData
            // again before sending.
            this.UpdateBinaryData();
        }

        public ushort OverrideThreshold { get; set; }

        #region Methods

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            // [18]
            this.BinaryData[18] = 0xff;
            // [19]
            this.BinaryData[19] = 0xff;
            // [20]
            this.BinaryData[20] = (byte)(this.OverrideThreshold & 0xff);
            // [21]
            this.BinaryData[21] = (byte)((this.OverrideThreshold >> 8) & 0xff);
            // [22]
            this.BinaryData[22] = 0xff;
            // [23]
            this.BinaryData[23] = 0xff;
            // [24]
            this.BinaryData[24] = 0xff;
            // [25]
            this.BinaryData[25] = 0xff;

            UpdateCrc24();
        }

        #endregion Methods
    }
}
