/*
 * Builds the motor steering command. The payload holds the steering wheel angle and its offset as
 * 16-bit values in the 0.1 degree units given in their comments, plus an on/off control byte.
 * SteerAngle and SteerAngleOffset convert from steer angle by a fixed factor. UpdateBinaryData
 * writes the header, then the payload, then the CRC.
 */
using System;
using System.Text;
using Aid.Utility;

namespace Aid.AgriBusCore
{
    public class AutoSteerMotorCommandMessage : AgriBusMessage
    {
        public const byte AutoSteerMotorCommandMessagePayloadLength = 16;
        public const int BinarySize = 31;

        // ステアリングホイールの回転角を指定: min -32768[0.1deg] - max 32767[0.1deg]
        public short SteeringWheelAngle { get; set; } // Posは右転、Negは左転
        /// <summary>
        /// Steer angle times this factor gives the wheel angle; the status message divides by the
        /// same constant.
        /// </summary>
        public const double SteerAngle2SteerWheelAngle = 14.9976;
        // ステアリングホイール角のオフセットを指定マニュアルステア時も前進方向（直進）を「0」地点とする。min -32768[0.1deg] - max 32767[0.1deg]
        public short SteeringWheelOffsetAngle { get; set; }
        // モーター制御オンオフ
        // 0:制御を終了しマニュアルステア状態に移行（すみやかにモータが停止すること。急なハンドル操作により制御器を破壊しないこと。）
        // 1:制御ON（制御器がオフのときに制御指令を受けて直接制御動作に入らないこと。必ず制御指令を送る前に本コマンドにて制御オン設定を指令すること。）
        public bool Control { get; set; }

        public AutoSteerMotorCommandMessage()
            : base(
                BinarySize,
                MessageTypeEnum.AutoSteerMotorCommand,
                MessageFunctionEnum.Command,
                AddressEnum.AutoDrive,
                AddressEnum.Navi
            )
        {
            PayloadLength = AutoSteerMotorCommandMessagePayloadLength;
        }

        public override void UpdateBinaryData()
        {
            base.UpdateBinaryData();
            Array.Copy(BitConverter.GetBytes(SteeringWheelAngle), 0, BinaryData, 12, 2);
            Array.Copy(BitConverter.GetBytes(SteeringWheelOffsetAngle), 0, BinaryData, 14, 2);
            // Control goes as 1 or 0 in byte 16. Payload bytes 17 to 27 are never written and stay
            // zero.
            BinaryData[16] = (byte)(Control ? 1 : 0);

            UpdateCrc24();
        }

        public float SteerAngle
        {
            get => (float)(SteeringWheelAngle / SteerAngle2SteerWheelAngle);
            // The cast truncates: 10 becomes 149, which reads back as about 9.935.
            set => SteeringWheelAngle = (short)(value * SteerAngle2SteerWheelAngle);
        }

        public float SteerAngleOffset
        {
            get => (float)(SteeringWheelOffsetAngle / SteerAngle2SteerWheelAngle);
            set => SteeringWheelOffsetAngle = (short)(value * SteerAngle2SteerWheelAngle);
        }
    }
}
