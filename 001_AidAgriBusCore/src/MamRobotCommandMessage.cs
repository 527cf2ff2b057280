namespace Aid.AgriBusCore
{
	/// <summary>
	/// CanIdデータにMAM通信規格に対応させたメッセージ
	/// </summary>
	public class MamRobotCommandMessage : CanDataMessage
	{
        /// <summary>
        /// Eight data bytes at BinaryData[18] to [25]. Bytes [22] to [24] are always 0xFF.
        /// </summary>
        private const int MamCanId = 0xF8F8F7;
        private const int MamCanDataLength = 0x08;

        /// <summary>
        /// RCマイコンGBSバージョン
        /// MAMマニュアル
        /// 表 5.6-4 0x6F0061の制御システムからのコマンド変数リスト 参照
        /// </summary>
        public enum SwitchControlStateEnum
        {
            Off = 0,
            On = 1,
            /// <summary>
            /// The value 2 is not defined. A cast of any other value is still sent as its raw
            /// number.
            /// </summary>
            NoControl = 3,
        }

        /// <summary>
        /// MAMマニュアル
        /// 表 5.6-5 0x6F0061の制御システムからのコマンド変数リスト 参照
        /// </summary>
        public enum DirectionControlStateEnum
        {
            Neutral = 0,
            Forward = 1,
            Backward = 2,
            NoControl = 7,
        }

        /// <summary>
        /// MAMマニュアル
        /// 表 5.6-6 0x6F0061の制御システムからのコマンド変数リスト 参照
        /// </summary>
        public enum RobotControlStatusEnum
        {
            UserMode = 0x00,
            AutoModeUserControl = 0x01,
            AutoModeAutoControl = 0x02,
            AutoModeAlarm = 0x03,
            AutoModeStop = 0x04,
            AutoModeErrorOutOfArea = 0x80,
            AutoModeErrorGnss = 0x81,
            AutoModeErrorComm = 0x82,
            AutoModeErrorOthers = 0x83
        }

        /// <summary>
        /// MAM通信規格のメッセージクラス
        /// </summary>
        public MamRobotCommandMessage(MessageFunctionEnum messageFunction, AddressEnum dstAddress, AddressEnum srcAddress)
            : base(MamCanId, true, MamCanDataLength, messageFunction, dstAddress, srcAddress)
        {
        }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ P6F00610 [18]
        /// value =0:OFF; =1:ON; =3:No control
        /// </summary>
        public SwitchControlStateEnum SteeringControl { get; set; }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ P61002 P6F00610 [19]
        /// value =0:中立; =1:前進; =2:後進; =7:No control
        /// </summary>
        public DirectionControlStateEnum DirectionControl { get; set; }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ P6F00610 [20]
        /// value =0:OFF; =1:ON; =3:No control
        /// </summary>
        public SwitchControlStateEnum ParkingBrakeControl { get; set; }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ P6F00610 [21]
        /// value =0:OFF; =1:ON; =3:No control
        /// </summary>
        public SwitchControlStateEnum ImplementControl { get; set; }

        /// <summary>
        /// 自動操舵コマンドの為のCANIDデータ P6F00610 [25]
        /// </summary>
        public RobotControlStatusEnum RobotControlStatus { get; set; }

        /// <summary>
        /// バイナリデータをCAN通信の為のCANIDデータに読込
        /// </summary>
        public override void UpdateBinaryData()
        {
            // The header comes from the base call, and the payload bytes are written after it.
            base.UpdateBinaryData();
            this.BinaryData[18] = (byte)this.SteeringControl;
            this.BinaryData[19] = (byte)this.DirectionControl;
            this.BinaryData[20] = (byte)this.ParkingBrakeControl;
            this.BinaryData[21] = (byte)this.ImplementControl;
            // Bytes [22] to [24] are filled with 0xFF.
            this.BinaryData[22] = 0xFF;
            this.BinaryData[23] = 0xFF;
            this.BinaryData[24] = 0xFF;
            this.BinaryData[25] = (byte)this.RobotControlStatus;
            // The CRC is computed after every data byte is set.
            this.UpdateCrc24();
        }
    }
}
