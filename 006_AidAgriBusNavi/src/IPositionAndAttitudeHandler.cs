/*
 * The contract for a position and attitude estimator. Update advances it by the elapsed
 * milliseconds. UpdateMobileStatus writes the estimate into a MobileStatus together with a
 * reference offset. EstimatePositionAndAttitude forecasts heading, roll, pitch and a position
 * change. The properties set antenna placement, heading source, IMU source and filter ratios.
 */
using Aid.Geometry;
using Aid.Navigation;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 測位源（端末内蔵 GNSS、外部受信機、デモ）ごとに、受信値から位置・姿勢を推定する機能です。
    /// </summary>
    public interface IPositionAndAttitudeHandler
    {
        GnssProperties CalculatedGnssProperties { get; }
        GnssProperties GnssPropertiesSource { get; }
        /// <summary>
        /// Unlike the two GNSS properties above and Direction, antenna placement, heading options,
        /// IMU source and the filter ratios can be written as well as read.
        /// </summary>
        Vector3 GnssAntennaPosFromRefPoint { get; set; }
        Attitude GnssAntennaAttitudeOffset { get; set; }
        MobileStatus.DirectionEnum Direction { get; }
        bool UseGeoMagHeading { get; set; }
        float MagOffset { get; set; }
        ImuSourceEnum ImuSource { get; set; }
        double SingleAntennaHeadingLowPassFilterRatio { get; set; }
        double ImuAccelLowPassFilterRatio { get; set; }
        double ImuAccelCompressionFilterRatio { get; set; }
        double ImuGyroLowPassFilterRatio { get; set; }

        /// <summary>
        /// 受信値から位置・姿勢を更新します。
        /// </summary>
        /// <param name="elapsedTime">前回からの経過時間 [ms]</param>
        void Update(ulong elapsedTime);

        /// <summary>
        /// 推定した位置・姿勢を移動体の状態に写します。
        /// </summary>
        void UpdateMobileStatus(MobileStatus mobileStatus, Vector3 refPositionOffset);

        /// <summary>
        /// forecastTime 秒後の姿勢と位置の変化を予測します。
        /// </summary>
        void EstimatePositionAndAttitude(double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset);
    }
}
