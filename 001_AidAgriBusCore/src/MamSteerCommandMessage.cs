/*
 * Encodes the steering angle, estimated angle, vehicle speed and indicator bits into one
 * eight-byte CAN command frame. It then recomputes the CRC so that it covers the bytes just
 * written.
 */
namespace Aid.AgriBusCore
{
	/// <summary>
	/// CanIdデータにMAM通信規格に対応させたメッセージ
	/// </summary>
	public class MamSteerCommandMessage : CanDataMessage
	{
        private const int MamCanId = 0xF8F6F5;
        private const int MamCanDataLength = 0x08;

        /// <summary>
        /// MAM通信規格のメッセージクラス
        /// </summary>
        public MamSteerCommandMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(MamCanId, true, MamCanDataLength, messageFunction, dstAddress, srcAddress)
        {
        }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ
        /// </summary>
        public short SteeringAngle { get; set; }
        /// <summary>
        /// This value is sent high byte first in [23] and [24], after VehicleSpeed rather than in
        /// declaration order.
        /// </summary>
        public short SteeringAngleEstimated { get; set; }
        public short VehicleSpeed { get; set; }

        /// <summary>
        /// 自動操舵監視の為のCANIDデータ
        /// </summary>
        public bool RedLed { get; set; }
        public bool GreenLed { get; set; }
        public bool Buzzer { get; set; }

        /// <summary>
        /// バイナリデータをCAN通信の為のCANIDデータに読込
        /// </summary>
        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();

            // Red, green and buzzer map to bits 0, 1 and 2, so red together with buzzer gives
            // 0x05.
            byte multiPurposeSignal = (byte)((this.RedLed ? 0x01 : 0x00) | (this.GreenLed ? 0x02 : 0x00) | (this.Buzzer ? 0x04 : 0x00));
            this.BinaryData[18] = multiPurposeSignal;

            // Each short goes high byte first. The 0xFF mask keeps only one byte of the
            // sign-extended shift, so -300 (0xFED4) gives 0xFE then 0xD4.
            this.BinaryData[19] = (byte)((this.SteeringAngle >> 8) & 0xFF);
            this.BinaryData[20] = (byte)((this.SteeringAngle >> 0) & 0xFF);
            this.BinaryData[21] = (byte)((this.VehicleSpeed >> 8) & 0xFF);
            this.BinaryData[22] = (byte)((this.VehicleSpeed >> 0) & 0xFF);
            this.BinaryData[23] = (byte)((this.SteeringAngleEstimated >> 8) & 0xFF);
            this.BinaryData[24] = (byte)((this.SteeringAngleEstimated >> 0) & 0xFF);
            this.BinaryData[25] = 0xFF;

            this.UpdateCrc24();
        }
    }
}
