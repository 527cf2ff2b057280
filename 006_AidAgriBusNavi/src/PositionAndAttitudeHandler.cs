/*
 * Fuses the device's internal IMU readings with GNSS heading, roll, pitch and position into one
 * vehicle attitude and position on each tick. Update remaps the accelerometer and gyro axes for
 * the current screen rotation and derives roll and pitch from low-pass-filtered gravity. It
 * filters the yaw rate, learns its bias while stopped, blends the single-antenna heading, prefers
 * a multi-antenna or magnetic heading when one is present, and sets Direction. It stores the fused
 * attitude and its matrix, optionally pulls GnssPropertiesSource.UtmPoint toward a predicted
 * position, and copies the result into CalculatedGnssProperties. UpdateMobileStatus,
 * CalcPositionOffset and EstimatePositionAndAttitude read that stored state, so they reflect the
 * most recent Update.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Principal;


namespace Aid.AgriBusNavi
{
    using Aid.Geometry;
    using Aid.Navigation;
    using Aid.Utility;
    using System;

    public class PositionAndAttitudeHandler : IPositionAndAttitudeHandler
    {
        /// <summary>
        /// Set from the constructor's context, which must be an AgriBusNaviApplication or the cast
        /// there throws.
        /// </summary>
        private AgriBusNaviApplication NaviApplication { get; set; } = null!;
        private AgriBusNaviService NaviService { get; set; } = null!;

        /// <summary>
        /// Used only to read the display rotation, which decides how the sensor axes are remapped.
        /// </summary>
        private IWindowManager IWindowManager { get; set; } = null!;

        // Heading Particle Filter
        public HeadingParticleFilter HeadingParticleFilter { get; private set; } = null!;

        #region Configurable Properties of Imu

        // Imu Source
        public ImuSourceEnum ImuSource { get; set; } = default!;


        // Imu Mounting Attitude
        private Matrix3 ImuMountingAttitudeMatrix { get; set; } = Matrix3.Identity;

        // Attitude Integration
        private Attitude ImuIntegratedAttitude { get; set; }
        /// <summary>
        /// Rotation built from the fused pitch, roll and heading of the last Update.
        /// CalcPositionOffset and EstimatePositionAndAttitude rotate vehicle-frame vectors with it.
        /// </summary>
        private Matrix3 ImuIntegratedAttitudeMatrix { get; set; }


        // Low Pass Filter
        private Vector3 ImuAccel { get; set; } = Vector3.Zero;
        private Attitude ImuGyro { get; set; } = Attitude.Zero;
        private Attitude ImuGyroDrift { get; set; } = Attitude.Zero;
        /// <summary>
        /// Filtered angular rate in deg/s with the bias learned at standstill removed. Its Z
        /// component is the yaw rate used for the turning radius and for prediction.
        /// </summary>
        private Attitude ImuGyroCalibrated => ImuGyro - ImuGyroDrift;

        private const double DefaultSingleAntennaHeadingLowPassFilterRatio = 0.5d;
        private const double DefaultImuAccelLowPassFilterRatio = 0.25d;
        private const double DefaultImuAccelCompressionFilterRatio = 0.01f;
        private const double DefaultImuGyroLowPassFilterRatio = 0.25d;

        // Single Antenna Heading Low Pass Filter
        public double SingleAntennaHeadingLowPassFilterRatio { get; set; } = 0.5d;

        // Imu Roll and Pitch Low Pass Filter
        public double ImuAccelLowPassFilterRatio { get; set; } = 0.25d;
        public double ImuAccelCompressionFilterRatio { get; set; } = 0.01f;
        /// <summary>
        /// Each ratio times its base time gives that filter's time constant in ms, for example 0.25
        /// × 1000 = 250 ms. Update raises the accel and gyro ratios when the gravity signal
        /// jitters, which slows those filters.
        /// </summary>
        public double ImuGyroLowPassFilterRatio { get; set; } = 0.25d;

        // Velocity Lag Compensator
        private float ImuYaw { get; set; } = 0f;
        /// <summary>
        /// Roll and pitch in degrees, taken from the filtered gravity. Update falls back to them
        /// when GNSS reports no roll or pitch.
        /// </summary>
        private float ImuRoll { get; set; } = 0f;
        private float ImuPitch { get; set; } = 0f;
        #endregion

        #region Configurable Properties
        // Gnss
        public Vector3 GnssAntennaPosFromRefPoint { get; set; } = Vector3.Zero;
        /// <summary>
        /// Added to the GNSS pitch (X), roll (Y) and multi-antenna heading (Z) before they are
        /// used.
        /// </summary>
        public Attitude GnssAntennaAttitudeOffset { get; set; } = Attitude.Zero;

        // NaviStartPos
        public GnssProperties GnssPropertiesSource { get; } = new GnssProperties();

        // NaviPos
        public GnssProperties CalculatedGnssProperties { get; } = new GnssProperties();

        // Heading Low Pass Filter
        private const double HeadingLowPassFilterBaseTime = 2000d;

        private const double AccelLowPassFilterBaseTime = 1000d;

        private const double GyroLowPassFilterBaseTime = 1000d;

        // Layding Flat
        private const double ThresholdLayingFlatAccelRawZ = 0.9d;

        // Direction
        public MobileStatus.DirectionEnum Direction { get; set; } = MobileStatus.DirectionEnum.Forward;

        // GeoMag Direction
        public bool UseGeoMagHeading { get; set; } = false;

        /// <summary>
        /// Degrees added to GeoMagHeading wherever the magnetic heading is used.
        /// </summary>
        public float MagOffset { get; set; } = 0f;
        #endregion

        // MovingStandardDeviation
        private const int ImuAccelRawArrayLength = 50;
        /// <summary>
        /// Ring buffer of the last 50 rotated gravity Z values. It starts as zeros, so the
        /// deviation during the first 50 ticks includes those zeros.
        /// </summary>
        double[] ImuAccelRawArray = new double[ImuAccelRawArrayLength];
        /// <summary>
        /// Next slot to overwrite, wrapping from 49 back to 0.
        /// </summary>
        private int ImuAccelRawArrayIndex { get; set; } = 0;

        // Particle Filter
        private const int num = 100;        // the number of particles
        /// <summary>
        /// Together with the bounds and noise arrays below, passed once to HeadingParticleFilter in
        /// the constructor. Each array holds the heading first and the delta yaw second.
        /// </summary>
        private const int dim = 2;          // the demension of the variables.
        private double[] upper = { 360, 1 };    // the upper bounds of the variables.(heading, delta yaw)
        private double[] lower = { 0, -1 };     // the lower bounds of the variables.
        private double[] noise = { 10, 0.2 };   // the noise of the variables.

        // UI
        private double CurrentAngle { get; set; } = 0;


        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public PositionAndAttitudeHandler ( Context context )
        {
            NaviApplication = (AgriBusNaviApplication)context;

            NaviService = NaviApplication.NaviService;
            
            // JavaCast is needed because GetSystemService returns a plain Java object.
            IWindowManager = NaviApplication.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            HeadingParticleFilter = new HeadingParticleFilter ( num, upper, lower, noise );
        }


        /// <summary>
        /// 1.ジャイロ値から姿勢を推定
        /// 2.推定姿勢とGNSS姿勢から現在姿勢を推定
        /// 3.GNSS位置を補正
        /// </summary>
        public void Update ( ulong elapsedTime ) // elapsedTime[ms]
        {

            if ( elapsedTime < 0UL )
                return;

            /*
             * Rollingで調整
             */

            var currentSurfaceOrientation = IWindowManager.DefaultDisplay!.Rotation; // 端末が傾いたことによる画面に対する座標軸の向き


            #region Gravity
            /*
             * 重力分離
             */

            var isLayingFlat = Math.Abs ( NaviService.InternalImuManager.AccelRaw.Z ) > ThresholdLayingFlatAccelRawZ; // 重力ベクトルがZ軸に平行かどうか

            // In g units from InternalImuManager, still in the device's own axes.
            var originalGravity = NaviService.InternalImuManager.AccelRaw; // 端末がRolling・Pitchしているときの座標を規定の画面に対する座標軸に合わせて調整
            var gravity = Vector3.Zero;

            // When the device lies flat or a saved state is present, gravity stays zero. Roll and
            // pitch below then come out as zero, and zeros go into the deviation buffer.
            if ( !isLayingFlat &&
                NaviApplication.NaviFormActivity?.OutState == null ) // NaviFormActivityに移動したときはNaviServiceが動的に値を設定する
            {
                switch ( currentSurfaceOrientation ) // 現在の端末の向きをRotationに合わせて座標軸を考慮する。次のような回転を行要がある
                {
                    case SurfaceOrientation.Rotation0:
                        // With the screen upright, the device's Y axis becomes Z and its Z axis
                        // becomes -Y. For example, a reading of (0, 1, 0) maps to (0, 0, 1),
                        // giving roll and pitch of 0.
                        gravity = new ( originalGravity.X, -originalGravity.Z, originalGravity.Y );
                        break;
                    case SurfaceOrientation.Rotation90:
                        gravity = new ( -originalGravity.Y, -originalGravity.Z, originalGravity.X );
                        break;
                    case SurfaceOrientation.Rotation180:
                        gravity = new ( -originalGravity.X, -originalGravity.Z, -originalGravity.Y );
                        break;
                    case SurfaceOrientation.Rotation270:
                        gravity = new ( originalGravity.Y, -originalGravity.Z, -originalGravity.X );
                        break;
                }
            }
            #endregion

            #region Roll and Pitch
            /*
             * 内蔵加速度計を利用して端末のRollとPitchを導出
             */

            int yaw = 0;
            // Atan2 returns radians, which are converted to degrees. For example, gravity of (0.1,
            // 0, 0.995) gives a roll of about -5.7° and a pitch of 0.
            float roll = (float)( Math.Atan2 ( -gravity.X, gravity.Z ) * ( 180d / Math.PI ) );
            float pitch = (float)( Math.Atan2 ( gravity.Y, gravity.Z ) * ( 180d / Math.PI ) );
            var rawAngle = new Attitude ( pitch, roll, yaw );
            // Rebuilt every tick from these raw angles with a yaw of 0.
            // EstimatePositionAndAttitude uses it to re-express the gyro rotation.
            ImuMountingAttitudeMatrix = rawAngle.MatrixZyx;

            var transformedGravity = ImuMountingAttitudeMatrix * gravity;

            // Only the Z of the rotated gravity is tracked, and its standard deviation over the
            // buffer serves as the vibration level.
            ImuAccelRawArray[ ImuAccelRawArrayIndex ] = transformedGravity.Z;
            ImuAccelRawArrayIndex = ( ImuAccelRawArrayIndex + 1 ) % ImuAccelRawArrayLength;
            double ImuAccelRawStandardDeviation = StandardDeviation.CalcStandardDeviation ( ImuAccelRawArray );

            // Above 0.01 g, the accel filter ratio grows by ten times the deviation, so a
            // deviation of 0.02 adds 0.2. Calc.TrimValue is then applied with 1 as its last
            // argument.
            if ( ImuAccelRawStandardDeviation > 0.01d )
            {
                ImuAccelLowPassFilterRatio += ImuAccelRawStandardDeviation * 10;
                ImuAccelLowPassFilterRatio = Calc.TrimValue ( ImuAccelLowPassFilterRatio, ImuAccelLowPassFilterRatio, 1d );
            }

            // One first-order low-pass step. With an elapsedTime of 20 ms and a ratio of 0.25, the
            // time constant is 250 ms, so ImuAccel moves 20/250 = 8% toward the new sample. An
            // elapsedTime of 250 ms or more makes the factor 1 and replaces ImuAccel outright.
            var ratioForecastTime = (double)elapsedTime / Math.Max ( ImuAccelLowPassFilterRatio * AccelLowPassFilterBaseTime, elapsedTime );
            ImuAccel += ( transformedGravity - ImuAccel ) * ratioForecastTime; // 単純なLPF

            // Roll and pitch from the smoothed vector, kept as fallbacks for the GNSS attitude.
            ImuRoll = (float)( Math.Atan2 ( -ImuAccel.X, ImuAccel.Z ) * ( 180d / Math.PI ) );
            ImuPitch = (float)( Math.Atan2 ( ImuAccel.Y, ImuAccel.Z ) * ( 180d / Math.PI ) );

            #endregion

            #region Integrate of Axis
            // Degrees per second from InternalImuManager, still in the device's own axes.
            var originalAngularVelocity = NaviService.InternalImuManager.GyroRaw; // 端末がRolling・Pitchしているときの角速度を規定の画面に対する座標軸に合わせて調整
            var originalGyroIntealRaw = NaviService.InternalImuManager.GyroIntegralRaw;

            var angularVelocity = new Attitude ( 0, 0, 0 );
            // Uses the same remapping as gravity. When the device is flat or a saved state exists,
            // the rate stays zero, so the filtered rate decays toward zero.
            if ( !isLayingFlat &&
                 NaviApplication.NaviFormActivity?.OutState == null ) // NaviFormActivityに移動したときはNaviServiceが動的に値を設定する
            {
                switch ( currentSurfaceOrientation ) // 現在の端末の向きをRotationに合わせて座標軸を考慮する。次のような回転を行要がある
                {
                    case SurfaceOrientation.Rotation0:
                        angularVelocity = new ( originalAngularVelocity.X, -originalAngularVelocity.Z, originalAngularVelocity.Y );
                        _ = new Attitude ( originalGyroIntealRaw.X, -originalGyroIntealRaw.Z, originalGyroIntealRaw.Y );
                        break;
                    case SurfaceOrientation.Rotation90:
                        angularVelocity = new ( -originalAngularVelocity.Y, -originalAngularVelocity.Z, originalAngularVelocity.X );
                        _ = new Attitude ( -originalGyroIntealRaw.Y, -originalGyroIntealRaw.Z, originalGyroIntealRaw.X );
                        break;
                    case SurfaceOrientation.Rotation180:
                        angularVelocity = new ( -originalAngularVelocity.X, -originalAngularVelocity.Z, -originalAngularVelocity.Y );
                        _ = new Attitude ( -originalGyroIntealRaw.X, -originalGyroIntealRaw.Z, -originalGyroIntealRaw.Y );
                        break;
                    case SurfaceOrientation.Rotation270:
                        angularVelocity = new ( originalAngularVelocity.Y, -originalAngularVelocity.Z, -originalAngularVelocity.X );
                        _ = new Attitude ( originalGyroIntealRaw.Y, -originalGyroIntealRaw.Z, -originalGyroIntealRaw.X );
                        break;
                }
            }

            #endregion


            #region ImuYaw

            var gyroIntegral = angularVelocity;

            // The gyro filter's ratio grows with the same deviation as the accel filter's.
            if ( ImuAccelRawStandardDeviation > 0.01d )
            {
                ImuGyroLowPassFilterRatio += ImuAccelRawStandardDeviation * 10;
                ImuGyroLowPassFilterRatio = Calc.TrimValue ( ImuGyroLowPassFilterRatio, ImuGyroLowPassFilterRatio, 1d );
            }

            // The same step as the accel filter, with a 1000 ms base time.
            var ratioGyroForecastTime = (double)elapsedTime / Math.Max ( ImuGyroLowPassFilterRatio * GyroLowPassFilterBaseTime, elapsedTime );
            ImuGyro += ( gyroIntegral - ImuGyro ) * ratioGyroForecastTime;

            #endregion

            // While the vehicle stands still the filtered rate is the gyro's bias alone, and the
            // drift moves 10% of the way from the previous drift toward it.
            if ( Math.Abs ( GnssPropertiesSource.SingleAntennaVelocity ) < 0.1d )
            {
                // ImuGyroCalibrated subtracts this value, so a steady rate seen while nearly
                // stationary is removed from later use of the yaw rate.
                ImuGyroDrift += ( ImuGyro - ImuGyroDrift ) * 0.1d;
            }

            #region Heading Weight

            // A missing heading is treated as 0 degrees.
            double singleAntennaHeading = GnssPropertiesSource.SingleAntennaHeading ?? 0d;
            double currentHeading = CalculatedGnssProperties.SingleAntennaHeading ?? 0d;
            var singleAntennaDeltaHeading = ( singleAntennaHeading - currentHeading );
            // Wraps the difference into the shorter turn; for example, a source of 10 and a
            // current of 350 give -340, then 20.
            singleAntennaDeltaHeading = ( singleAntennaDeltaHeading + 360d ) % 360d;
            singleAntennaDeltaHeading = 180d < singleAntennaDeltaHeading ? singleAntennaDeltaHeading - 360 : singleAntennaDeltaHeading;

            // With a ratio of 0.5 the time constant is 1000 ms. An elapsedTime of 100 ms then
            // moves the heading 10% of the way, for example 2 degrees of a 20-degree difference.
            var ratioSingleAntennaHeading = elapsedTime / Math.Max ( SingleAntennaHeadingLowPassFilterRatio * HeadingLowPassFilterBaseTime, elapsedTime );
            var singleAntennaHeadingMobileStatus = currentHeading + singleAntennaDeltaHeading * ratioSingleAntennaHeading;
            // The blended heading is kept in (-180, 180], so 190 becomes -170.
            singleAntennaHeadingMobileStatus = ( singleAntennaHeadingMobileStatus + 360d ) % 360d;
            singleAntennaHeadingMobileStatus = 180d < singleAntennaHeadingMobileStatus ? singleAntennaHeadingMobileStatus - 360 : singleAntennaHeadingMobileStatus;

            double? multiAntennaHeadingMobileStatus = default;
            if ( GnssPropertiesSource.MultiAntennaHeading != null )
            {
                multiAntennaHeadingMobileStatus = GnssPropertiesSource.MultiAntennaHeading!.Value;
                multiAntennaHeadingMobileStatus += (float)GnssAntennaAttitudeOffset.Z;
                // The offset heading is reduced modulo 360 and folded into [-180, 180]. For
                // example, 350 plus an offset of 20 gives 10, and 200 gives -160.
                multiAntennaHeadingMobileStatus %= 360;
                if ( 180 < Math.Abs ( multiAntennaHeadingMobileStatus!.Value ) ) // SubAntennaの角度を後方から前方に変えたとき
                    multiAntennaHeadingMobileStatus += -1 * Math.Sign ( multiAntennaHeadingMobileStatus.Value ) * 360;
            }

            float rollHeadingMobileStatus = ImuRoll;
            // When present, the GNSS roll replaces the IMU roll after the same offset and fold.
            if ( GnssPropertiesSource.Roll != null )
            {
                rollHeadingMobileStatus = GnssPropertiesSource.Roll!.Value;
                rollHeadingMobileStatus += (float)GnssAntennaAttitudeOffset.Y;
                rollHeadingMobileStatus %= 360;
                if ( 180 < Math.Abs ( rollHeadingMobileStatus ) ) // SubAntennaの角度を後方から前方に変えたとき
                    rollHeadingMobileStatus += -1 * Math.Sign ( rollHeadingMobileStatus ) * 360;
            }

            float pitchHeadingMobileStatus = ImuPitch;
            // The GNSS pitch is handled the same way as the roll.
            if ( GnssPropertiesSource.Pitch != null )
            {
                pitchHeadingMobileStatus = GnssPropertiesSource.Pitch!.Value;
                pitchHeadingMobileStatus += (float)GnssAntennaAttitudeOffset.X;
                pitchHeadingMobileStatus %= 360;
                if ( 180 < Math.Abs ( pitchHeadingMobileStatus ) ) // SubAntennaの角度を後方から前方に変えたとき
                    pitchHeadingMobileStatus += -1 * Math.Sign ( pitchHeadingMobileStatus ) * 360;
            }

            #endregion

            #region Direction

            double headingMobileStatus; // 内部座標系で利用

            // IsForward & IsReverse
            if ( multiAntennaHeadingMobileStatus != null )
            {
                // A multi-antenna heading is used directly as the heading, and the single-antenna
                // heading only decides Direction.
                double headingToCompare = (double)multiAntennaHeadingMobileStatus;
                headingMobileStatus = headingToCompare;
                if ( GnssPropertiesSource.SingleAntennaHeading != null )
                {
                    // This difference is wrapped into (-180, 180], so the shorter angle is compared.
                    double headingDeviation = headingToCompare - GnssPropertiesSource.SingleAntennaHeading.Value;
                    // For example, a multi-antenna heading of 5 and a single-antenna heading of
                    // 350 give -345, which wraps to 15, so Direction is Forward.
                    headingDeviation = ( headingDeviation % 360d + 360d ) % 360d;
                    headingDeviation = 180d < headingDeviation ? headingDeviation - 360d : headingDeviation;
                    // Less than 70 degrees apart is Forward, from 70 up to 110 is Right, and 110
                    // or more is Backward.
                    if ( Math.Abs ( headingDeviation ) < 70.0 ) // 前進方向
                    {
                        Direction = MobileStatus.DirectionEnum.Forward;
                    }
                    else if ( Math.Abs ( headingDeviation ) < 110.0 ) // 左・右方向
                    {
                        Direction = MobileStatus.DirectionEnum.Right;
                    }
                    else // 後進方向
                    {
                        Direction = MobileStatus.DirectionEnum.Backward;
                    }
                }
                else
                {
                    // Without a single-antenna heading there is nothing to compare against, so
                    // Forward is assumed.
                    Direction = MobileStatus.DirectionEnum.Forward;
                }
            }
            else
            {
                // Without a multi-antenna heading, the blended single-antenna heading is the
                // starting point. Direction changes only in the magnetic comparison below;
                // otherwise it keeps the previous tick's value.
                headingMobileStatus = singleAntennaHeadingMobileStatus;
                if ( GnssPropertiesSource.GeoMagHeadingEnabled )
                {
                    // UseGeoMagHeading replaces the heading with the magnetic one and leaves
                    // Direction unchanged.
                    if ( UseGeoMagHeading )
                        headingMobileStatus = GnssPropertiesSource.GeoMagHeading + MagOffset;
                    else
                    {
                        // The same shorter-turn wrap as above, applied between the single-antenna
                        // heading and the magnetic heading.
                        double deltaHeadingMobileStatus = ( headingMobileStatus - ( GnssPropertiesSource.GeoMagHeading + MagOffset ) ) % 360d;
                        deltaHeadingMobileStatus = ( deltaHeadingMobileStatus < 0d ) ? deltaHeadingMobileStatus + 360d : deltaHeadingMobileStatus;
                        deltaHeadingMobileStatus = ( deltaHeadingMobileStatus > 180d ) ? deltaHeadingMobileStatus - 360d : deltaHeadingMobileStatus;

                        if ( Math.Abs ( deltaHeadingMobileStatus ) < 70.0 )
                            Direction = MobileStatus.DirectionEnum.Forward;
                        else if ( Math.Abs ( deltaHeadingMobileStatus ) < 110.0 )
                            Direction = MobileStatus.DirectionEnum.Right;
                        else
                        {
                            Direction = MobileStatus.DirectionEnum.Backward;
                            // When the two headings differ by 110 degrees or more, the heading is
                            // turned by 180 degrees, so 100 becomes 280.
                            headingMobileStatus = ( headingMobileStatus + 180d ) % 360d;
                        }
                    }

                    /*
                     * 相対角度を基準にDirectionを決め、実際の角度に反映させる。
                     */
                }
            }
            #endregion

            #region Calculate IMU Rotation Attitude
            // Attitude takes pitch, roll and heading in X, Y, Z order, matching the other Attitude
            // values in this class.
            var imuIntegratedAttitude = new Attitude ( pitchHeadingMobileStatus, rollHeadingMobileStatus, headingMobileStatus );
            var imuIntegratedAttitudeMatrix = imuIntegratedAttitude.MatrixZyx;

            // Stored for UpdateMobileStatus, CalcPositionOffset and EstimatePositionAndAttitude.
            ImuIntegratedAttitude = imuIntegratedAttitude;
            ImuIntegratedAttitudeMatrix = imuIntegratedAttitudeMatrix;
            #endregion

            // Speed is placed on the Y axis, which this class treats as the vehicle's forward
            // axis.
            float velocity = GnssPropertiesSource.SingleAntennaVelocity;
            var singleAntennaVelocity = new Vector3 ( 0, velocity, 0 );

            // 5.前後現在位置補完と次の位置の予測
            if ( NaviService.NaviSettings.CurrentImuSetting.PositionInterpolate)
            {
                var wheelBase = NaviService.NaviSettings.CurrentVehicleSetting.WheelBase;

                // elapsedTime is converted to seconds, and only the predicted position offset is
                // kept.
                this.EstimatePositionAndAttitude ( elapsedTime / 1000d, out float _, out float _, out float _, out var _, out var estimatedPositionOffset );


                // r is the turning radius, from speed over the yaw rate in rad/s. CurrentAngle is
                // the steering angle of a vehicle with this wheel base turning on r. For example,
                // a speed of 2 at 5.73°/s (0.1 rad/s) gives r = 20, and a wheel base of 2.5 then
                // gives atan(0.125) ≈ 7.1 degrees. With a nonzero speed and a zero yaw rate, r is
                // infinite and the angle is 0.
                var r = singleAntennaVelocity.L / ( ImuGyroCalibrated.Z * (Math.PI /180d));
                CurrentAngle = (180/Math.PI) * Math.Atan ( wheelBase / r );

                // Below a speed of 1, no convergence is applied. Otherwise the fraction is 0.25
                // per degree of steering, so 2 degrees gives 0.5.
                var ratioPositionInterpolation = singleAntennaVelocity.L < 1d 
                    ? 0 : Math.Abs ( CurrentAngle ) * 0.25;
 
                ratioPositionInterpolation = Calc.TrimValue ( ratioPositionInterpolation, 0, 1 );

                // Moves the source point that fraction of the way toward the last calculated
                // point.
                var estimatedPositionErrorInConvergence = ( CalculatedGnssProperties.UtmPoint - GnssPropertiesSource.UtmPoint ) * ratioPositionInterpolation; // 滑らかな収束
                GnssPropertiesSource.UtmPoint += estimatedPositionErrorInConvergence;


                // Then advances it by the motion predicted over this tick.
                GnssPropertiesSource.UtmPoint += estimatedPositionOffset;

                GnssPropertiesSource.PositionStatus.Update ( );
            }
            #region 計算済み各種プロパティーの更新
            // Passes the blended single-antenna heading, the multi-antenna heading (null when
            // absent), and the chosen roll and pitch.
            CalculatedGnssProperties.UpdateWith ( GnssPropertiesSource, (float)singleAntennaHeadingMobileStatus, velocity, (float?)multiAntennaHeadingMobileStatus, rollHeadingMobileStatus, pitchHeadingMobileStatus );
            #endregion
        }

        /// <summary>
        /// Update Mobile Status
        /// </summary>
        public void UpdateMobileStatus ( MobileStatus mobileStatus, Vector3 refPositionOffset )
        {
            // Reads the attitude stored by the last Update, so it should be called after Update.
            float yaw = (float)ImuIntegratedAttitude.Z;
            float roll = (float)ImuIntegratedAttitude.Y;
            float pitch = (float)ImuIntegratedAttitude.X;

            // MobileStatus
            mobileStatus.Heading = yaw;
            mobileStatus.Angle = new Attitude ( pitch, roll, yaw );
            // The antenna offset is negated and rotated by the fused attitude, giving the
            // reference point's position from the antenna's position.
            mobileStatus.Position = CalculatedGnssProperties.UtmPoint + CalcPositionOffset ( -1 * GnssAntennaPosFromRefPoint ); // UtmPointは基準XYZ_RPYで位置とアンテナオフセットから直接計算する値。このオフセットは基準XYZが基準XYZ_RPYに対する位置を表す
            // The forward speed on Y, rotated into the world frame by the same attitude.
            mobileStatus.Velocity = mobileStatus.Angle.MatrixZyx * new Vector3 ( 0, CalculatedGnssProperties.SingleAntennaVelocity, 0 ); // UtmPointと同様に直接計算する
            mobileStatus.IsActive = CalculatedGnssProperties.PositionStatus.IsActive;
            // Any exception while reading GnssStatus reports Invalid instead.
            try
            {
                mobileStatus.GnssStatus = CalculatedGnssProperties.GnssStatus; 
            }
            catch
            {
                mobileStatus.GnssStatus = GnssProperties.GnssStatusEnum.Invalid;
            }
            mobileStatus.Direction = Direction;
        }

        /// <summary>
        /// Interface version that runs the full prediction and discards the attitude matrix.
        /// </summary>
        void IPositionAndAttitudeHandler.EstimatePositionAndAttitude ( double forecastTime, out float heading, out float roll, out float pitch, out Vector3 positionOffset )
        {
            this.EstimatePositionAndAttitude ( forecastTime, out heading, out roll, out pitch, out Matrix3 _, out positionOffset );
        }

        /// <summary>
        /// Rotates a vehicle-frame offset into the world frame using the attitude from the last
        /// Update.
        /// </summary>
        public Vector3 CalcPositionOffset ( Vector3 basePositionOffset )
        {
            return ImuIntegratedAttitudeMatrix * basePositionOffset;
        }

        /// <summary>
        /// Predicts the heading, roll, pitch and position change forecastTime seconds ahead. It
        /// uses the calibrated gyro rate and starts from the last Update's fused attitude.
        /// </summary>
        public void EstimatePositionAndAttitude ( double forecastTime, out float heading, out float roll, out float pitch, out Matrix3 estimatedAttitudeMatrix, out Vector3 estimatedPositionOffset )
        {
            // Deg/s times seconds gives degrees, so 10 deg/s over 0.1 s is 1 degree.
            var gyroVariationAttitude = forecastTime * ImuGyroCalibrated;

            var gyroVariationAttitudeMatrix = gyroVariationAttitude.MatrixZyx;

            // Conjugating by the mounting matrix re-expresses the gyro rotation in the frame that
            // matrix defines. Only the yaw of the result, taken from M21 and M11, changes the
            // heading.
            var rotatedGyroVariationAttitudeMatrix = ImuMountingAttitudeMatrix * gyroVariationAttitudeMatrix * ImuMountingAttitudeMatrix.Inverse;
            float ySideVariationAttitude = (float)( Math.Atan2 ( rotatedGyroVariationAttitudeMatrix.M21, rotatedGyroVariationAttitudeMatrix.M11 ) * ( 180d / Math.PI ) );
            double yTempX = Math.Asin ( -rotatedGyroVariationAttitudeMatrix.M31 );
            double yTempY = Math.Atan2 ( rotatedGyroVariationAttitudeMatrix.M32, rotatedGyroVariationAttitudeMatrix.M33 );

            heading = (float)ImuIntegratedAttitude.Z;
            roll = (float)ImuIntegratedAttitude.Y;
            pitch = (float)ImuIntegratedAttitude.X;

            // The heading gains the predicted yaw change and is folded into [-180, 180], so 179
            // plus 3 gives -178.
            heading += ySideVariationAttitude;
            heading %= 360;
            if ( 180 < Math.Abs ( heading ) ) // 前後方向
                heading += -1 * Math.Sign ( heading ) * 360;

            // Roll and pitch are only folded; the gyro change is not applied to them.
            roll %= 360;
            if ( 180 < Math.Abs ( roll ) ) // 前後方向
                roll += -1 * Math.Sign ( roll ) * 360;

            pitch %= 360;
            if ( 180 < Math.Abs ( pitch ) ) // 前後方向
                pitch += -1 * Math.Sign ( pitch ) * 360;

            var estimatedAttitude = new Attitude ( pitch, roll, heading );
            var rotationAttitudeYzx = estimatedAttitude.MatrixZyx;

            float velocity = CalculatedGnssProperties.SingleAntennaVelocity;
            Vector3 velocityInVehicleCordSystem;
            // Backward negates the speed, while Right and any other value move forward.
            switch ( Direction )
            {
                case MobileStatus.DirectionEnum.Backward:
                    velocityInVehicleCordSystem = new ( 0, -1 * velocity, 0 );
                    break;
                case MobileStatus.DirectionEnum.Forward:
                    velocityInVehicleCordSystem = new ( 0, velocity, 0 );
                    break;
                case MobileStatus.DirectionEnum.Right:
                    velocityInVehicleCordSystem = new ( 0, velocity, 0 );
                    break;
                default:
                    velocityInVehicleCordSystem = new ( 0, velocity, 0 );
                    break;
            }

            var originalGravity = NaviService.InternalImuManager.AccelRaw;  // 端末がRolling・Pitchしているときの座標を規定の画面に対する座標軸に合わせて調整
            // When the device lies flat, the predicted offset is zero.
            bool isLayingFlat = Math.Abs ( originalGravity.Z ) > ThresholdLayingFlatAccelRawZ; // 重力ベクトルがZ軸に平行かどうか

            // The velocity is rotated by the current attitude at 34% weight and by the predicted
            // one at 66%. curveAdjust shrinks the result to 70% once |CurrentAngle| reaches 1
            // degree.
            double forecastRatio = 0.66;
            double curveAdjust = ( Math.Abs ( CurrentAngle ) < 1 ) ? 1 : 0.7;
            // When both attitudes match, the two terms sum to the velocity rotated once. The
            // offset is then that vector times forecastTime, and times 0.7 in a curve.
            var estimatedPositionOffset2 = isLayingFlat ? Vector3.Zero : ( this.ImuIntegratedAttitudeMatrix * velocityInVehicleCordSystem * ( 1 - forecastRatio ) + rotationAttitudeYzx * velocityInVehicleCordSystem * forecastRatio ) * forecastTime * curveAdjust;

            estimatedPositionOffset = estimatedPositionOffset2;
            estimatedAttitudeMatrix = rotationAttitudeYzx;
        }
        #endregion

        #region GnssPropertyHolder

        /// <summary>
        /// Holds a raw and a filtered GNSS value together with a validity flag and two timer
        /// counters.
        /// </summary>
        class GnssPropertyHolder<T>
        {
            /// <summary>
            /// True:No lose false:Lost, Empty
            /// </summary>
            public bool IsValid { get; set; } = false;

            public ulong UpdatedTimerCount { get; set; } = 0;

            public ulong ElapsedTime { get; set; } = 0;

            public T? Property { get; set; } = default;

            public T? FilteredProperty { get; set; } = default;
        }
        #endregion
    }
}
