/*
 * Holds the values of one task record point in flat settable properties. The base class carries
 * position, working state, heading, work width, index and four section statuses. The subclass adds
 * a CreatedAt string and further readings of height, speed, GNSS, steering and motion sensors.
 * Neither class has logic or a constructor beyond the default.
 */
namespace Aid.GeoInfo
{
    /// <summary>
    /// 作業記録のジオ情報Blobの1点：描画に使う値
    /// </summary>
    public class GeoPointForTaskRecordItem
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// IsWorking is a float, not a bool, like the other values beyond position.
        /// </summary>
        public float IsWorking { get; set; }
        public float Heading { get; set; }
        public float WorkWidth { get; set; }
        public float Index { get; set; }
        /// <summary>
        /// The section statuses are four separate properties rather than a list, so each maps to
        /// its own named value.
        /// </summary>
        public float SectionStatusList0 { get; set; }
        public float SectionStatusList1 { get; set; }
        public float SectionStatusList2 { get; set; }
        public float SectionStatusList3 { get; set; }
    }

    /// <summary>
    /// 保存時だけ書き込む値を加えた作業記録の1点
    /// </summary>
    public class GeoPointForTaskRecordItemSaveOnly : GeoPointForTaskRecordItem
    {
        /// <summary>
        /// CreatedAt is the only string here; its format is not fixed by this class.
        /// </summary>
        public string CreatedAt { get; set; }
        public float Height { get; set; }
        public float Speed { get; set; }
        public float Slant { get; set; }
        public float GuidanceError { get; set; }
        public float GuidanceHeadingError { get; set; }
        public float GnssStatus { get; set; }
        public float GnssNumOfSats { get; set; }
        public float RefLineExists { get; set; }
        public float SingleAntennaHeading { get; set; }
        public float MultiAntennaHeading { get; set; }
        public float Direction { get; set; }
        public float Roll { get; set; }
        public float Pitch { get; set; }
        public float AccelX { get; set; }
        public float AccelY { get; set; }
        public float AccelZ { get; set; }
        public float GyroX { get; set; }
        public float GyroY { get; set; }
        public float GyroZ { get; set; }
        public float AutoSteerMode { get; set; }
        public float AutoSteerCommandValue { get; set; }
        public float AutoSteerMeasuredValue { get; set; }
        public float AutoSteerOffsetIntegral { get; set; }
        public float AutoDriveIndexOnPath { get; set; }
        /// <summary>
        /// The Hxgn values are floats like the rest, flags included.
        /// </summary>
        public float HxgnEncoderPositionFeedbackEnabled { get; set; }
        public float HxgnControlStatus { get; set; }
        public float HxgnEncoderRawPosition { get; set; }
        public float HxgnEncoderCenterPosition { get; set; }
        public float HxgnEncoderPositionLimit { get; set; }
        public float HxgnEncoderPositionMin { get; set; }
        public float HxgnEncoderPositionMax { get; set; }
        public float HxgnEncoderCommandPosition { get; set; }
    }
}
